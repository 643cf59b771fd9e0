/*Wrapper for Syleren.AITank namespaces in Unity*/
public class AITankStateMachine_Wrapper : Syleren.AITank.AITankStateMachine
{
	
}
