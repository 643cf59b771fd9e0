/*
 * Empty subclass of AIHumanBehaviour; Unity adds an AIHumanParameters component alongside it.
 */
using Syleren.AIHuman;
using UnityEngine;

[RequireComponent(typeof(AIHumanParameters))]
public class AIHumanBehaviour_Wrapper : AIHumanBehaviour
{
}
