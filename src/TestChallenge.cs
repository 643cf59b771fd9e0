using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Friend picker screen: signs in to the game network, lists friends and starts the survival test
/// level against the chosen one.
/// </summary>
public class TestChallenge : MonoBehaviour 
{
	//константа позволяет получше сделать задержку во время меню
	private const float MIN_DELAY_TIME = 2.0f;
	//константа позволяет получше сделать задержку во время меню
	private const float MAX_DELAY_TIME = 3.0f;

	//размер и позиция окна
	private Rect _guiRect;

	//завершены ли первые стадии залогина в социальную сеть
	private bool _isFriendsListLoaded;

	//запущен ли логин еше, для того, чтоб вывести сообщение юзеру подождать
	private bool _startLoginToSocial;

	//флаг ошибки если превышено время ожидания или нет ответа
	private bool _wasError;

	private int _count;

	//различные данные для отрисовки и работы системы
	private readonly float BUTTON_HEIGHT = 50.0f;
	private readonly float VERTICAL_SCROLL_BAR_WIDTH = 50.0f;
	private Vector3 _scrollPosition = Vector2.zero; //Vector3, Vector2
	private GUIStyle _horizontalScrollbar = new GUIStyle();
	private GUIStyle _verticalScrollbar = new GUIStyle();
	private GUIStyle _verticalScrollThumb = new GUIStyle();

	//текст ошибки 
	private string _errorText = string.Empty;

	//челендж-пользователь, то есть человек из списка друзей, на которого челенджнули
	public static IUserProfile ChallengedFriend { get; private set; }

	//коллекция уровней которые пройдены
	private List<LevelBuilderUtility.LevelDescription> _passedLevels = new List<LevelBuilderUtility.LevelDescription>();

	/// <summary>
	/// Ведение
	/// </summary>
	private void Awake()
	{
		// Static, so a selection from an earlier visit would survive into this scene; cleared on
		// every load so SurvialScript reads only a fresh choice.
		ChallengedFriend = null;

		//выставляем генератор в начальную позицию
		UnityEngine.Random.seed = Mathf.RoundToInt(Time.time);
	}

	/// <summary>
	/// Старт
	/// </summary>
	private void Start()
	{
		//задаем позиции и размер окна
		_guiRect = new Rect(Screen.width / 4, 0,
			Screen.width * 0.7f,
			Screen.height - BUTTON_HEIGHT);

		// If friends were loaded in an earlier session, the list shows at once without signing in
		// again.
		_isFriendsListLoaded = SocialHelper.IsFriendsExist;

		//читаем сохраненные уровни где пройдены пройдены в обыном режиме без бистурок 0 и грену 0
		var listOfStoredLevels = StorageHelper.ReadXml("Level.Passed",
			new List<LevelProgressionInformation>());

		//перебираем полученные уровни
		foreach (var levelInformation in listOfStoredLevels)
		{
			// Copy into a local so the Find lambda captures this iteration's value.
			var storedLevel = levelInformation;

			//добавляем подходящие уровни в видимый список
			LevelBuilderUtility.LevelDescription currLevelDesc = MapFlowScript.LevelDescriptions.Find(l => l.levelName == storedLevel.SceneName
				 && l.gamePlayDescription.type == EGamePlayType.GAMEPLAY_NORMAL
				 && !l.gamePlayDescription.ackackMode && l.levelInfo.MinBazookas == 0
				 && l.levelInfo.MinGrenades == 0 && l.kontagentMissionID > 0 && l.kontagentMissionID < 255);

			// Levels with no matching description, or failing any filter (normal mode only, no
			// required bazookas or grenades, mission ID from 1 to 254), are left out.
			if (currLevelDesc != null)
				_passedLevels.Add(currLevelDesc);
		}
	}

	/// <summary>
	/// Logins the success.
	/// </summary>
	private void LoginToSocialSuccess()
	{
		// Friends load only after a successful login; the loading indicator stays on until
		// LoadedFriendsComplete clears it.
		SocialHelper.LoadAllFriendsList(LoadedFriendsComplete);
	}
	
	/// <summary>
	/// Logins to social fail.
	/// </summary>
	private void LoginToSocialFail()
	{
		//пры неудачном логине отменяем загрузку
		_startLoginToSocial = false;
		
		// Set together with the text so the error box never shows an empty message.
		_wasError = true;
		_errorText = "Login to social network fail";
	}

	/// <summary>
	/// Loadeds the friends complete.
	/// </summary>
	/// <param name="friends">Friends.</param>
	private void LoadedFriendsComplete(IEnumerable<IUserProfile> friends)
	{
		//пры удачной загрузке отменяем загрузку
		_startLoginToSocial = false;
		// Marks loading done even when the enumeration is empty; the "no friends" message then
		// comes from SocialHelper.IsFriendsExist.
		_isFriendsListLoaded = true;

		foreach (var f in friends)
		{
			if (f.image != null)
			{
			}
		}
	}


	/// <summary>
	/// Перемещает в социальную сеть
	/// </summary>
	private void LoginToSocialPlatform()
	{
		_startLoginToSocial = true;
		
		// Clears an earlier failure so a retry does not keep showing the old error.
		_wasError = false;
		
		SocialHelper.Login(LoginToSocialSuccess, LoginToSocialFail);
	}


	/// <summary>
	/// Ons the GU.
	/// </summary>
	private void OnGUI()
	{
		if (!Loading.Exist)
		{
			GUILayout.BeginArea(_guiRect);

			//определяем кнопку выхода (назад)
			if (GUILayout.Button("\n" + "EXIT TO MAIN MENU" + "\n", GUILayout.Height(BUTTON_HEIGHT)))
			{
				//устанавливаем в значение, что нужно обычное окно меню
				MapFlowScript.StartView = MapFlowScript.TypeView.MainMenu;
				Loading.LoadScene("maps", false);
			}

			//определяем Box о том, что мы в мнолитоп[ом режиме
			GUILayout.Box("\n" + "MULTIPLAYER MODE" + "\n", GUILayout.Height(BUTTON_HEIGHT));

			//определяем кноку для решения логина в социльную сеть
			if (GUILayout.Button("\n" + "LOGIN TO GAMECENTER AND LOAD FRIENDS" + "\n", 
					GUILayout.Height(BUTTON_HEIGHT)))
			{
				//решаем перейти в социальную сеть
				LoginToSocialPlatform();
			}

			//если запущен таймер для того, чтоб перемтить в соц. сеть
			if (_startLoginToSocial)
			{
				GUILayout.Space(BUTTON_HEIGHT / 2.0f);
				// OnGUI runs several times per frame, so this counter moves per GUI event, not per
				// frame. Range 0..299: 0-100 shows one dot, 101-200 two, 201-299 three.
				_count = (_count + 1) % 300;
				string temp = ".";
				
				if (_count > 100 && _count <= 200)
				{
					temp = "..";
				}
				else if (_count > 200)
				{
					temp = "...";
				}
				
				string label = "\n" + "LOADING" + temp + "\n";
				GUILayout.Box(label, GUILayout.Height(BUTTON_HEIGHT));
			}

			//если была ошибка
			if (_wasError)
			{
				GUILayout.Space(BUTTON_HEIGHT / 2.0f);
				GUILayout.Box(_errorText, GUILayout.Height(BUTTON_HEIGHT));
			}

			//Стиль скролов
			_horizontalScrollbar = GUI.skin.horizontalScrollbar;
			// Same shared-skin write as in SurvialScript, here with a width of 50.
			_verticalScrollbar = GUI.skin.verticalScrollbar;
			_verticalScrollbar.fixedWidth = VERTICAL_SCROLL_BAR_WIDTH;
			_verticalScrollThumb = GUI.skin.verticalScrollbarThumb;
			_verticalScrollThumb.fixedWidth = VERTICAL_SCROLL_BAR_WIDTH;

			//устанавливаем позицию области
			_scrollPosition = GUILayout.BeginScrollView(_scrollPosition, _horizontalScrollbar, _verticalScrollbar);

			//если залогинелись в сеть то аватар с ником
			if (SocialHelper.IsPlayerAuthenticated())
			{
				GUILayout.BeginHorizontal();
				GUILayout.Box(SocialHelper.LocalUser.image, GUILayout.Width(_guiRect.width * 0.2f),
					GUILayout.Height(BUTTON_HEIGHT * 2.0f));
				
				GUILayout.Box("\n" + "YOU LOGGED AS " + SocialHelper.LocalUser.userName + "\n",
					GUILayout.Width(_guiRect.width * 0.7f), GUILayout.Height(BUTTON_HEIGHT * 2.0f));
				GUILayout.EndHorizontal();
			}
			
			//если челенджи поддерживаются
			if (ScoreChallengeHelper.IsChallengesSupported())
			{
				//если загрузка друзей конннчена
				if (_isFriendsListLoaded)
				{
					//c проверяем наличие друзей
					if (SocialHelper.IsFriendsExist)
					{
						//перебираем наличествующих друзей
						foreach (var friend in SocialHelper.Friends)
						{
							//создаем области
							GUILayout.BeginHorizontal();
							// Each row has boxes of 0.2 + 0.5 + 0.2 of the area width, leaving 0.1
							// for spacing and the scroll bar.
							GUILayout.Box(friend.image, GUILayout.Width(_guiRect.width * 0.2f),
								GUILayout.Height(BUTTON_HEIGHT * 2.0f));

							string title = friend.userName;
							GUILayout.Box(title, GUILayout.Width(_guiRect.width * 0.5f),
								GUILayout.Height(BUTTON_HEIGHT * 2.0f));

							//если нажата кнопка
							if (GUILayout.Button("PLAY", GUILayout.Width(_guiRect.width * 0.2f),
								GUILayout.Height(BUTTON_HEIGHT * 2.0f)))
							{
								// Must be set before the level loads; SurvialScript reads it to
								// name the user in the report.
								ChallengedFriend = friend;
								
								//загружаем уровень
								Application.LoadLevel("survial_test");
							}
							GUILayout.EndHorizontal();
						}
					}
					//если нет друзей
					else
					{
						//сообщаем, что не нашли друзей
						GUILayout.Box("Can't found any friends", GUILayout.Height(BUTTON_HEIGHT));
					}
				}
			}
			//если челенджи не поддерживаются
			else
			{
				//сообщаем об этом
				GUILayout.Box("Challenges don't supported on this device", GUILayout.Height(BUTTON_HEIGHT));
			}

			GUILayout.EndScrollView();
			GUILayout.EndArea();
		}
	}
	
	/// <summary>
	/// Raises the application pause event.
	/// </summary>
	/// <param name="pause">If set to <c>true</c> pause.</param>
	private void OnApplicationPause(bool pause)
	{
		if (!pause && SocialHelper.IsPlayerAuthenticated())
		{
		}
	}
}
