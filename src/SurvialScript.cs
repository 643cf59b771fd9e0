using UnityEngine;

/// <summary>
/// Debug screen for a survival round against a chosen friend: points are added by hand and a
/// challenge send is started from here.
/// </summary>
public class SurvialScript : MonoBehaviour
{
	//размер и позиция окна
	private Rect _guiRect;

	//базово задаем кол-во очков
	private int _survialScore;
	
	//чекаем не быдл ли завершен шаллендж
	private static bool? _isChallengeReported;

	//показываем окошко о завершении чала с указанием сколько буллов выигранно и 
	//доступные действия отправить заново, отправить и дпругие
	private bool _showChallengeWinWindow;

	//датчик запущен ли челендж
	private static bool _startSendChallenge = false;
	
	//различные данные для отрисовки и работы системы
	private readonly float BUTTON_HEIGHT = 50.0f;
	private readonly float VERTICAL_SCROLL_BAR_WIDTH = 30.0f;
	/// <summary>
	/// Stored as Vector3 but BeginScrollView takes and returns Vector2; the implicit conversions
	/// drop and zero the z component each frame.
	/// </summary>
	private Vector3 _scrollPosition = Vector2.zero; //Vector3, Vector2
	private GUIStyle _horizontalScrollbar = new GUIStyle();
	private GUIStyle _verticalScrollbar = new GUIStyle();
	private GUIStyle _verticalScrollThumb = new GUIStyle();

	/// <summary>
	/// Start this instance.
	/// </summary>
	private void Start()
	{
		//задаем позиции и размер окна
		_guiRect = new Rect(Screen.width / 4, 0,
			Screen.width * 0.7f,
			Screen.height - BUTTON_HEIGHT);

		//челендж не запущен
		_startSendChallenge = false;
		//и ни на что не отослан
		_isChallengeReported = null;
	}


	/// <summary>
	/// Only raises the flag; the win window branch in OnGUI draws nothing yet.
	/// </summary>
	private void PlayerWinsChallenge()
	{
		//показываем окно победы в челендже
		_showChallengeWinWindow = true;
	}

	private void PlayerLosesChallenge()
	{
	}

	/// <summary>
	/// Raises the GU event.
	/// </summary>
	private void OnGUI()
	{
		// Nothing is drawn while a Loading object exists, so buttons cannot be pressed during a
		// scene change.
		if (!Loading.Exist)
		{
			GUILayout.BeginArea(_guiRect);
			GUILayout.Space(BUTTON_HEIGHT * 2.0f);
			
			//Стиль скролов
			_horizontalScrollbar = GUI.skin.horizontalScrollbar;
			_verticalScrollbar = GUI.skin.verticalScrollbar;
			// This writes into the shared skin style itself, so every other scroll view drawn with
			// GUI.skin gets this width too.
			_verticalScrollbar.fixedWidth = VERTICAL_SCROLL_BAR_WIDTH;
			_verticalScrollThumb = GUI.skin.verticalScrollbarThumb;
			_verticalScrollThumb.fixedWidth = VERTICAL_SCROLL_BAR_WIDTH;

			//устанавливаем позицию области
			_scrollPosition = GUILayout.BeginScrollView(_scrollPosition, _horizontalScrollbar, _verticalScrollbar);

			//показываем информацию о выйгранных очках за алгоритм челенджа
			GUILayout.Box("\n" + "SURVIAL SCORE" + "  POINTS = " + _survialScore.ToString() + "\n",
				GUILayout.Height(BUTTON_HEIGHT));

			// Spacing of one button height between rows keeps the layout a fixed grid of
			// BUTTON_HEIGHT steps inside the scroll view.
			GUILayout.Space(BUTTON_HEIGHT);

			//определяем кнопку добаленения очков за челендж
			if (GUILayout.Button("ADD 100 SURVIAL SCORE POINTS", GUILayout.Height(BUTTON_HEIGHT)))
			{
				//при нажатии добавляем 100 очков в общий счет очков
				_survialScore += 100;
			}

			GUILayout.Space(BUTTON_HEIGHT);

			//определяем кнопку запуска отправки челенджа
			if (GUILayout.Button("SEND CHALLENGE", GUILayout.Height(BUTTON_HEIGHT)))
			{
				//если залогинились
				if (SocialHelper.IsPlayerAuthenticated())
				{
					//проверяем поддержку челенджей
					if (ScoreChallengeHelper.IsChallengesSupported())
					{
						//запускаем процес отправки сообщения
						_startSendChallenge = true;
					}
				}
			}

			GUILayout.Space(BUTTON_HEIGHT);

			//определяем кнопку выхода из текущего состояния
			if (GUILayout.Button("BACK TO MENU", GUILayout.Height(BUTTON_HEIGHT)))
			{
				//загрузаем
				Application.LoadLevel("challenge");
			}

			//определяем пространство между кнопками
			GUILayout.Space(BUTTON_HEIGHT);

			//изначально показывать пустую строку для сообщения о результате отправки челенджа
			string challengeReport = string.Empty;

			//если отправка челенджа завершена и известен её результат
			if (!_startSendChallenge &&
			    _isChallengeReported != null)
			{
				//показываем результат отправки челенджа
				challengeReport = "Challenge reported " + 
								((bool)_isChallengeReported ? "successfully" : "failed") + " to the UserID = " + 
								TestChallenge.ChallengedFriend.id;
			}

			// The box is drawn even when the text is empty so the layout keeps the same height
			// before and after a report arrives.
			GUILayout.Box(challengeReport, GUILayout.Height(BUTTON_HEIGHT));
			
			GUILayout.EndScrollView();
			GUILayout.EndArea();
			
			//если победили в чалендже
			if (_showChallengeWinWindow)
			{    
			}
		}
	}

	/// <summary>
	/// Результат отправки челенджа
	/// </summary>
	private static void OnChallengeReport(bool success)
	{
		// Clearing the send flag before storing the result is what lets OnGUI show the report;
		// while the flag is set the report line stays empty.
		_startSendChallenge = false;
		_isChallengeReported = success;
		
		//если успешно отправлен
		if (success)
		{
		}
	}
}
