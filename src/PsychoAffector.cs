/*
 * Keeps an AI human in a timed psycho state, calling the model's psycho reaction every frame until
 * the time set by Fire runs out.
 */
using UnityEngine;

public class PsychoAffector : BaseAffector
{
	private float _currentPsychoTime;
	
	private AIAnimatedModel_Human _aiHumanModel;
	
	public PsychoAffector (Syleren.AIHuman.AIHumanBehaviour aiHumanBehaviour) : base (aiHumanBehaviour)
	{
		_aiHumanModel = HumanBehaviour.Model;
	}
	
	public void Fire(float psychoTime)
	{
		StartAffector();
		_currentPsychoTime = psychoTime;
	}
	
	public void Stop()
	{
		StopAffector();
	}
	
	public override void Tick ()
	{	
		if (Time.deltaTime <= 0)
			return;
		
		if (IsAffectorPlay())
		{
			HUD_Controller.ShowEnemyHealthBar(HumanBehaviour);
			_currentPsychoTime -= Time.deltaTime;
			// Fire with zero time ends on the first tick without showing a reaction.
			if (_currentPsychoTime <= 0)
			{
				StopAffector();	
			}
			else
			{
				_aiHumanModel.ShowPsychoReaction();	
			}
		}
	}
}
