/*
 * Base for timed status effects on an AI human: Start and StopAffector toggle a play flag that
 * subclasses read in Tick, and show or hide that human's enemy health bar.
 */
using UnityEngine;
using Syleren.AIHuman;

public abstract class BaseAffector 
{
	bool _isAffectorPlay;
	protected Syleren.AIHuman.AIHumanBehaviour HumanBehaviour {get; private set;}
	
	public abstract void Tick();
	
	public BaseAffector (Syleren.AIHuman.AIHumanBehaviour aiHumanBehaviour)	
	{
		HumanBehaviour = aiHumanBehaviour;
		_isAffectorPlay = false;
	}
	
	public void StopAffector()
	{
		_isAffectorPlay = false;
		HUD_Controller.HideEnemyHealthBar(HumanBehaviour);
	}
	
	public void StartAffector()
	{
		_isAffectorPlay = true;
		HUD_Controller.ShowEnemyHealthBar(HumanBehaviour);
	}
	
	public bool IsAffectorPlay()
	{
		return _isAffectorPlay;	
	}
}
