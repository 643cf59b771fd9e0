/*
 * Tracks the arcade-mode score, tier points and countdown. On Awake it builds a chain of score
 * algorithms from ScoreAlgorithms.xml, and from arcade_descr.xml it builds a list of bonus rewards
 * and the two timers; it then subscribes to AI death and wave-change messages. Each AIDied message
 * is sorted by enemy type and health into a score id and a reward id. The score id runs through
 * the algorithm chain and is scaled by the crate multiplier into _totalScore, while the reward id
 * adds timer seconds and tier points. Update advances both timers once gameplay has started; the
 * main timer's end sends ArcadeFinishTime, and the multiplier timer's end resets the multiplier to
 * 1.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using System;

/// <summary>
/// медали за бонусы, звезды
/// </summary>
public class ArcadeScore : MonoBehaviour
{
	/// <summary>
	/// Calculator info
	/// </summary>
	private CalculatorInfo _calcInfo;

	/// <summary>
	/// Информация об источнике события
	/// </summary>
	private SourceInfo _sourceInfo;

	/// <summary>
	/// Алгоритмы набора очков
	/// </summary>
	private List<IScoreAlgorithm> _algorithms;

	/// <summary>
	/// Номер волны
	/// </summary>
	private int _waveCount;

	/// <summary>
	/// Заработанное количество очков
	/// </summary>
	private int _totalScore;

	/// <summary>
	/// Количество очков для звезд
	/// </summary>
	private int _tiersPoint;

	/// <summary>
	/// Multiplier applied to each kill score; ScoreCrate pickups multiply it by their Param1, so
	/// two x2 crates give x4, and it returns to 1 whenever _timerCoefficient runs out.
	/// </summary>
	private int _mulCoefficient = 1;

	/// <summary>
	/// Arcade countdown shown on the HUD; it and _timerCoefficient stay null unless
	/// arcade_descr.xml has a startTimeBonus entry, and while _timer is null OnAIDied grants no
	/// time or tier rewards.
	/// </summary>
	private ArcadeTimer _timer;
	/// <summary>
	/// Counts down how long the crate multiplier lasts; it starts at zero.
	/// </summary>
	private ArcadeTimer _timerCoefficient;

	/// <summary>
	/// One entry per other child of arcadeMode/bonuses, matched by element name against the reward
	/// ids chosen in OnAIDied.
	/// </summary>
	private List<ArcadeModeBonusRewards> _bonusRewards;
	#region private fields

	/// <summary>
	/// Gameplay time of the last death, used to decide whether the next death continues the
	/// multikill streak.
	/// </summary>
	private float _lastTime;

	private int _countDeath;

	/// <summary>
	/// Time and point values stay 0 when their attribute is absent.
	/// </summary>
	private class ArcadeModeBonusRewards
	{
		public float TimeBonus;
		public int ScorePoints;
		public string NameBonus = string.Empty;
	}

	#endregion

	#region MonoBehaviour

	private void Awake()
	{
		_waveCount = 0;
		_totalScore = 0;
		// Tier points start at 1, not 0.
		_tiersPoint = 1;

		_algorithms = new List<IScoreAlgorithm>();
		_bonusRewards = new List<ArcadeModeBonusRewards>();

		// Config loads before subscribing, so the algorithm chain and reward list are filled
		// before any death message is handled.
		Init();

		GameMessenger.Subscribe(GameMessenger.Messages.AIDied, this);
		GameMessenger.Subscribe(GameMessenger.Messages.WaveCountChange, this);
	}

	#endregion

	#region private methods

	private void Init()
	{
		// настройки алгоритмов набора очков
		XmlDocument xDoc = Utils.LoadXMLConfig(@"Assets/Configs/XML/ScoreAlgorithms.xml");
		XmlNode rootNode = xDoc["ScoreAlgorithms"];
		XmlNodeList algorithms = rootNode.SelectNodes("ScoreAlgorithm");

		IScoreAlgorithm algorithm;

		foreach (XmlNode algorithmNode in algorithms)
		{
			// определяем тип алгоритма и создаем его
			algorithm = null;
			// Unknown ids leave algorithm null and are skipped; the chain keeps the XML order.
			if (algorithmNode.Attributes["id"].Value == "KillFactor")
			{
				algorithm = new KillScoreAlgorithm();
			}
			else if (algorithmNode.Attributes["id"].Value == "WaveFactor")
			{
				algorithm = new WaveScoreAlgorithm();
			}
			else if (algorithmNode.Attributes["id"].Value == "MultiKillFactor")
			{
                algorithm = new MultiKillScoreAlgorithm();
			}
			else if (algorithmNode.Attributes["id"].Value == "MaxDistKillFactor")
			{
				algorithm = new MaxDistKillScoreAlgorithm();
			}
			else if (algorithmNode.Attributes["id"].Value == "MinDistKillFactor")
			{
                algorithm = new MinDistKillScoreAlgorithm();
			}

			if (algorithm != null)
			{
				algorithm.Init(algorithmNode);
				_algorithms.Add(algorithm);
			}
		}
		// бонусы, действующие на режим аркады 
		XmlDocument xDocBonusArcade = Utils.LoadXMLConfig(@"Assets/Configs/XML/arcade_descr.xml");
		XmlNode rootNodeBonusArcade = xDocBonusArcade.SelectSingleNode("arcadeMode/bonuses");
		if (rootNodeBonusArcade != null)
		{
			foreach (XmlNode bonus in rootNodeBonusArcade.ChildNodes)
			{
				if (bonus.LocalName == "startTimeBonus")
				{
					float startTime = float.Parse(bonus.Attributes["value"].Value);
					_timer = new ArcadeTimer(startTime);

					_timer.SetDelegate((string time) =>
					{
						HUD_Controller.SetArcadeTimerText(time);
					});

					_timer.SetDelegateEndTime(() =>
					{
						GameMessenger.Send(GameMessenger.Messages.ArcadeFinishTime);
					});

					// Starts at zero, so its end callback keeps the multiplier at 1 until a
					// ScoreCrate adds time.
					_timerCoefficient = new ArcadeTimer(0);
					// An empty display callback is still needed, since ArcadeTimer.Update does
					// nothing while no display delegate is set.
					_timerCoefficient.SetDelegate((string time) => {});
					_timerCoefficient.SetDelegateEndTime(() =>
					{
						_mulCoefficient = 1;
					});
				}
				else
				{
					ArcadeModeBonusRewards bonusReward = new ArcadeModeBonusRewards();
					bonusReward.NameBonus = bonus.LocalName;
					if (bonus.Attributes["timeBonus"] != null)
						bonusReward.TimeBonus = float.Parse(bonus.Attributes["timeBonus"].Value);

					if (bonus.Attributes["rewardPoints"] != null)
						bonusReward.ScorePoints = int.Parse(bonus.Attributes["rewardPoints"].Value);

					_bonusRewards.Add(bonusReward);
				}
			}
		}
	}

	/// <summary>
	/// Обработка события уничтожения юнита
	/// </summary>
	private void OnAIDied(AIBehaviour destroyed)
	{
		// id picks the score algorithms (empty means no score) and baseRewardId picks the time and
		// tier reward (empty means none).
		string id = string.Empty;
		string baseRewardId = string.Empty;
		AIParatroopSpawner cn = destroyed.GetComponent<AIParatroopSpawner>();
		BonusCrate bc = null;
		// Exact type comparison, so subclasses of these AI types match no branch.
		if (destroyed.GetType() == typeof(AIAirPlaneBomber))
		{
			AIAirPlaneBomber enemy = destroyed as AIAirPlaneBomber;
			if (enemy)
			{
				if (enemy.Health <= 0)
				{
					id = "Bomber";
					// A bomber carrying an AIParatroopSpawner counts as a carrier, whose reward
					// scales with the troops it has not dropped yet.
					if (cn != null)
					{
						baseRewardId = "killCarrierCoefficient";	
					}
					else
					{
						baseRewardId = "killBomber";
					}
				}
				else
				{
					// A bomber reported with health above zero scores nothing but still looks up
					// the skippedAirplane reward, whose values may be negative.
					baseRewardId = "skippedAirplane";
				}
			}
		}
		else if (destroyed.GetType() == typeof(AIAirPlaneFighter))
		{
			AIAirPlaneFighter enemy = destroyed as AIAirPlaneFighter;
			if (enemy && enemy.Health <= 0)
			{
				id = "Fighter";
				baseRewardId = "killFighter";
			}
		}
		else if (destroyed.GetType() == typeof(AIParatroop))
		{
			AIParatroop enemy = destroyed as AIParatroop;
			if (enemy)
			{
				if (enemy.EnemyID == "EnemyParatroop")
				{
					if (enemy.Health <= 0)
					{
						id = "Paratrooper";
						baseRewardId = "killParatrooper";
					}
					else
					{
						baseRewardId = "skippedParatrooper";
					}
				}
				else if (enemy.EnemyID == "EnemyParaBomb")
				{
					// A destroyed para-bomb scores nothing; its crate is handled in the reward
					// step below.
					if (enemy.Health <= 0)
					{
						baseRewardId = "bonus";
						bc = enemy.bonus;
					}
				}
			}
		}

		if (id != string.Empty)
		{
			// подсчет очков
			_calcInfo.Set(transform.position, _waveCount);
			_sourceInfo.Set(destroyed.transform.position, id, destroyed.Health);

			// The score starts at 1 and passes through every algorithm in order; a Fighter with
			// kill factor 10 and wave factors 1 and 0.5 at index 2 becomes 10, then 20.
			float score = 1;
			foreach (IScoreAlgorithm algorithm in _algorithms)
			{
				score = algorithm.Calculate(score, _sourceInfo, _calcInfo);
			}

			// Truncated after the multiplier: a score of 2.7 with multiplier 2 adds 5.
			_totalScore += (int)(score * _mulCoefficient);
			GameMessenger.Send(GameMessenger.Messages.ScoreSurvivleChange, new SurvivalHudInfo(_totalScore, 0f));

			// The popup tests the unmultiplied score, so a unit with no KillFactor entry (score 0)
			// shows no label.
			if ((int)score != 0)
			{
				Vector3 screenPosition = CameraRoot.UnityCamera.WorldToScreenPoint(destroyed.transform.position);
				float x = screenPosition.x / CameraRoot.UnityCamera.pixelWidth;
				// Normalized screen coordinates; y is raised by 20 divided by the pixel width.
				float y = screenPosition.y / CameraRoot.UnityCamera.pixelHeight + 20.0f / CameraRoot.UnityCamera.pixelWidth;

				HUD_Controller.SetSurvivalArcadeText(string.Format("+{0}", (int)(score * _mulCoefficient)), x, y, Color.white, UnityEngine.Random.Range(1.0f, 3.0f), true);
			}
		}

        // The streak counts every death with health at or below zero, whatever its id, including
        // para-bombs.
        if (destroyed.Health <= 0)
		{
            // With a period of 2 and a last death at 10.0, a death at 11.5 extends the streak
            // while one at 12.5 restarts it at 1.
            if (GameplayRoot.GameplayTime - _lastTime > Singleton.PlayerData.MultikillPeriod)
            {
                _countDeath = 0;
            }
            _countDeath++;
            if (_countDeath >= Singleton.PlayerData.MultikillMinEnemies)
            {
				
				// Only a label: the killStreakCoefficient TimeBonus (or 1 if missing) times the
				// streak length is shown, but no time is added here.
				ArcadeModeBonusRewards amb = _bonusRewards.Find((ArcadeModeBonusRewards bonus) => {return bonus.NameBonus == "killStreakCoefficient";});
                HUD_Controller.SetSurvivalArcadeText(
					string.Format("+{0:F1}", _countDeath * (amb != null ? amb.TimeBonus : 1)),
					0.5f, 0.5f, Color.green, UnityEngine.Random.Range(1.0f, 3.0f), true);
            }
            _lastTime = GameplayRoot.GameplayTime;
        }


		if (_timer != null && baseRewardId != string.Empty)
        {
			ArcadeModeBonusRewards abr = _bonusRewards.Find((ArcadeModeBonusRewards bonus) => {return bonus.NameBonus == baseRewardId;});
			// A matching reward entry takes precedence, so a config element named bonus would keep
			// crates from being applied.
			if (abr != null)
			{
				if (baseRewardId == "killCarrierCoefficient")
                {
                    // Reward per undropped troop: max 5, current 2 and TimeBonus 1.5 add 4.5
                    // seconds; ScorePoints 10 add 30 tier points.
                    _timer.AddTime(abr.TimeBonus * (cn.MaxSpawnCount - cn.CurSpawnCount));

                    if (abr.TimeBonus * (cn.MaxSpawnCount - cn.CurSpawnCount) > 0)
                    {
                        float xTime = CameraRoot.UnityCamera.WorldToScreenPoint(destroyed.transform.position).x / CameraRoot.UnityCamera.pixelWidth + UnityEngine.Random.Range(-100f, 0f) / CameraRoot.UnityCamera.pixelWidth;
                        float yTime = CameraRoot.UnityCamera.WorldToScreenPoint(destroyed.transform.position).y / CameraRoot.UnityCamera.pixelHeight - 20.0f / CameraRoot.UnityCamera.pixelWidth;
                        HUD_Controller.SetSurvivalArcadeText(
                            string.Format("+{0:F1}", abr.TimeBonus * (cn.MaxSpawnCount - cn.CurSpawnCount)),
                            xTime, yTime, Color.green, UnityEngine.Random.Range(1.0f, 3.0f), true);
                    }

					_tiersPoint += abr.ScorePoints * (cn.MaxSpawnCount - cn.CurSpawnCount);

					if (abr.ScorePoints * (cn.MaxSpawnCount - cn.CurSpawnCount) > 0)
					{
						float xScore = CameraRoot.UnityCamera.WorldToScreenPoint(destroyed.transform.position).x / CameraRoot.UnityCamera.pixelWidth + UnityEngine.Random.Range(0f, 100f) / CameraRoot.UnityCamera.pixelWidth;
						float yScore = CameraRoot.UnityCamera.WorldToScreenPoint(destroyed.transform.position).y / CameraRoot.UnityCamera.pixelHeight - 20.0f / CameraRoot.UnityCamera.pixelWidth;
						HUD_Controller.SetSurvivalArcadeText(
							string.Format("+{0}", abr.ScorePoints * (cn.MaxSpawnCount - cn.CurSpawnCount)), xScore, yScore,
							Color.yellow, UnityEngine.Random.Range(1.0f, 3.0f), true);
					}
				}
				else
				{
					_timer.AddTime(abr.TimeBonus);
                    // Time labels appear up to 100 pixels left of the unit, point labels up to 100
                    // pixels right.
                    float timeX = CameraRoot.UnityCamera.WorldToScreenPoint(destroyed.transform.position).x / CameraRoot.UnityCamera.pixelWidth + UnityEngine.Random.Range(-100f, 0f) / CameraRoot.UnityCamera.pixelWidth;
                    float timeY = CameraRoot.UnityCamera.WorldToScreenPoint(destroyed.transform.position).y / CameraRoot.UnityCamera.pixelHeight - 20.0f / CameraRoot.UnityCamera.pixelWidth;
					if (abr.TimeBonus > 0)
					{
                        HUD_Controller.SetSurvivalArcadeText(string.Format("+{0:F1}", abr.TimeBonus),
                            timeX, timeY, Color.green, UnityEngine.Random.Range(1.0f, 3.0f), true);
					}
					else
					{
                        HUD_Controller.SetSurvivalArcadeText(string.Format("{0:F1}", abr.TimeBonus),
                            timeX, timeY, Color.green, UnityEngine.Random.Range(1.0f, 3.0f), true);
					}

					// Reward points feed tier points, not the displayed score; zero values show no
					// label.
					_tiersPoint += abr.ScorePoints;
					float xS = CameraRoot.UnityCamera.WorldToScreenPoint(destroyed.transform.position).x / CameraRoot.UnityCamera.pixelWidth + UnityEngine.Random.Range(0f, 100f) / CameraRoot.UnityCamera.pixelWidth;
					float yS = CameraRoot.UnityCamera.WorldToScreenPoint(destroyed.transform.position).y / CameraRoot.UnityCamera.pixelHeight - 20.0f / CameraRoot.UnityCamera.pixelWidth;
					if (abr.ScorePoints > 0)
					{
						HUD_Controller.SetSurvivalArcadeText(string.Format("+{0}", abr.ScorePoints),
							xS, yS, Color.yellow, UnityEngine.Random.Range(1.0f, 3.0f), true);
					}
					else if (abr.ScorePoints != 0)
					{
						HUD_Controller.SetSurvivalArcadeText(string.Format("{0}", abr.ScorePoints),
							xS, yS, Color.yellow, UnityEngine.Random.Range(1.0f, 3.0f), true);
					}
				}
			}
            else if (baseRewardId == "bonus" && bc != null)
            {
				// TimeCrate adds Param1 seconds; ScoreCrate multiplies the multiplier by Param1
				// truncated to an int and extends its duration by Param2 seconds.
				switch (bc.Type)
				{
					case BonusCrateType.TimeCrate:
					{
						_timer.AddTime(bc.Param1);
                        float xTime = CameraRoot.UnityCamera.WorldToScreenPoint(destroyed.transform.position).x / CameraRoot.UnityCamera.pixelWidth + UnityEngine.Random.Range(0f, 100f) / CameraRoot.UnityCamera.pixelWidth;
                        float yTime = CameraRoot.UnityCamera.WorldToScreenPoint(destroyed.transform.position).y / CameraRoot.UnityCamera.pixelHeight - 20.0f / CameraRoot.UnityCamera.pixelWidth;
                        HUD_Controller.SetSurvivalArcadeText(string.Format("+{0}", bc.Param1),
                            xTime, yTime, Color.green, UnityEngine.Random.Range(1.0f, 3.0f), true);
						break;
					}
					case BonusCrateType.ScoreCrate:
					{
						_mulCoefficient *= (int)bc.Param1;
						_timerCoefficient.AddTime(bc.Param2);

						float xTime = CameraRoot.UnityCamera.WorldToScreenPoint(destroyed.transform.position).x / CameraRoot.UnityCamera.pixelWidth + UnityEngine.Random.Range(0f, 100f) / CameraRoot.UnityCamera.pixelWidth;
						float yTime = CameraRoot.UnityCamera.WorldToScreenPoint(destroyed.transform.position).y / CameraRoot.UnityCamera.pixelHeight - 20.0f / CameraRoot.UnityCamera.pixelWidth;
						HUD_Controller.SetSurvivalArcadeText(string.Format("x{0}", _mulCoefficient),
							xTime, yTime, Color.gray, UnityEngine.Random.Range(1.0f, 3.0f), true);
						break;
					}
				}
            }
        }
	}

	/// <summary>
	/// Обработчик изменения волны
    /// waveCount - индекс волны (а не номер)
	/// </summary>
	private void OnWaveCountChange(int waveCount)
	{
		// Kept as the zero-based index and passed on to the algorithms as
		// CalculatorInfo.waveIndex.
		_waveCount = waveCount;
	}

    #endregion

    #region public methods

	public int GetArcadeScore()
	{
		return _totalScore;
	}

	public int GetTiersPoints()
	{
		return _tiersPoint;
	}

    #endregion

    #region Update

	private void Update()
	{
		if (!GameplayRoot.IsGameplayStarted)
		{
			return;
		}
		// Timers also stand still in the HUD level or when no Singleton exists.
		if (Application.loadedLevelName.Equals("HUD") || !Singleton.Exists)
		{
			return;
		}
		if (_timer != null)
		{
			_timer.Update();
		}
		if (_timerCoefficient != null)
		{
			_timerCoefficient.Update();
		}
	}
    #endregion
}
