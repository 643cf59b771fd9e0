/*Wrapper for Syleren.AIHuman namespaces in Unity*/
public class AIHumanStateMachine_Wrapper : Syleren.AIHuman.AIHumanStateMachine
{
	
}
