/*
 * Subclasses the AITank behaviour base class and adds no members.
 */
using UnityEngine;

public class AITankBehaviour_Wrapper : Syleren.AITank.AITankBehaviour
{ }
