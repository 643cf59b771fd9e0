/*
 * Two plain data holders: a win/lose result condition type, and popup settings defaulting to an
 * empty title and a one-second show delay.
 */
using UnityEngine;

public class WinLoseConditionDescriptor
{
  public ResultConditionType type;
}

public class PopupDescriptor
{
  public PopupType type;
  public string title = string.Empty;
  public float showDelay = 1f;
  public bool showButtonRestart;
  public bool showButtonRevive;
  public bool playerWin;
  public bool playerLose;
}
