/*
 * Runs an immediate-mode GUI screen for the endless mode. It logs the player into the social
 * platform, fetches friends' scores on one leaderboard for a chosen time scope, or fetches
 * received score challenges, and lists either one in a scroll view. LoadFriendsForEndless and
 * LoadChallenges start the requests. Their callbacks clear _startGameCenterCommunication and raise
 * a loaded flag, and OnGUI reads these flags each pass to choose between a loading box, challenge
 * rows and a ranked score list. A fetched all-time list can also raise the stored survival best,
 * and a random test score can be built up and reported to the same leaderboard.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Collections.Generic;
using System.Linq;

public class EndlessViewTemp : MonoBehaviour
{
    /// <summary>
    /// Base unit of the layout: challenge rows use twice this height and spacers use half of it.
    /// </summary>
    private const float BUTTON_HEIGHT = 50f;
    /// <summary>
    /// Set each pass as fixedWidth on the skin's vertical scrollbar and its thumb, so both are 50
    /// px wide inside the scroll view.
    /// </summary>
    private const float VERTICAL_SCROLL_BAR_WIDTH = 50f;
    
    private const float MIN_DELAY_TIME = 2f;
    private const float MAX_DELAY_TIME = 3f;
    
    /// <summary>
    /// Set once in Start, so a later change of resolution does not move it. On a 1000 px wide
    /// screen it starts at x = 200 and is 750 px wide, over the full height.
    /// </summary>
    private Rect _guiRect;
    /// <summary>
    /// Declared as Vector3 but fed from BeginScrollView's Vector2 result through implicit
    /// conversion, so z always stays 0.
    /// </summary>
    private Vector3 _scrollPosition = Vector2.zero;
    
    private GUIStyle _horizontalScrollbar = new GUIStyle();
	private GUIStyle _verticalScrollbar = new GUIStyle();
    private GUIStyle _verticalScrollThumb = new GUIStyle();
    
    /// <summary>
    /// OnGUI tests _isChallengesLoaded before this flag, so when both are true the challenge list
    /// is the one drawn.
    /// </summary>
    private bool _isFriendsScoresLoaded;
    
    private bool _isChallengesLoaded;
    
    /// <summary>
    /// True while a login or a score fetch is pending. It hides the whole signed-in panel and shows
    /// the animated loading box instead.
    /// </summary>
    private bool _startGameCenterCommunication;
    
    /// <summary>
    /// Once set, the error box stays up until LoginToSocialPlatform clears it at the next login
    /// attempt.
    /// </summary>
    private bool _wasError = false;
    private string _errorText = string.Empty;
    
    /// <summary>
    /// Test score that lives only in this component. The add, reset and report buttons change or
    /// send it.
    /// </summary>
    private int _survivalScore = 0;
    
    private	List<IUserProfile> _challengeFriends = new List<IUserProfile>();
	
    private List<SocialHelper.ScoreInfo> _friendsScoresToday = new List<SocialHelper.ScoreInfo>();
    private List<SocialHelper.ScoreInfo> _friendsScoresWeek = new List<SocialHelper.ScoreInfo>();
    /// <summary>
    /// Static, so the last all-time list outlives this component and can be read through
    /// FriendsScoresAllTime without an instance. It keeps the order the callback delivered, not the
    /// sorted display order.
    /// </summary>
    private static List<SocialHelper.ScoreInfo> _friendsScoresAllTime = new List<SocialHelper.ScoreInfo>();
    /// <summary>
    /// The list the score view draws. OnFriendsForEndlessLoaded replaces it with a copy sorted by
    /// descending score.
    /// </summary>
    private List<SocialHelper.ScoreInfo> _friendsScores = new List<SocialHelper.ScoreInfo>();
    
    public static List<SocialHelper.ScoreInfo> FriendsScoresAllTime
    {
        get { return _friendsScoresAllTime; }
    }
	
    /// <summary>
    /// Scope of the latest request. The score callback reads it to choose which cached list
    /// receives the result.
    /// </summary>
    private	TimeScope _timeScope = TimeScope.AllTime;

    private List<ScoreChallengeHelper.ScoreChallengeInfo> _challengeList = new List<ScoreChallengeHelper.ScoreChallengeInfo>();
    
    /// <summary>
    /// Frame counter that drives the loading dots.
    /// </summary>
    private int _count = 0;
    
    private void Start()
    {
        // Seeds Unity's generator from whole seconds since startup. The random score increments
        // follow this seed.
        Random.seed = Mathf.RoundToInt(Time.time);
        
        _guiRect = new Rect(Screen.width/5, 0, Screen.width*0.75f, Screen.height);
        
        _startGameCenterCommunication = false;
        
        // An already authenticated player gets the all-time scores at once. Otherwise nothing
        // loads until the login button is used.
        if (SocialHelper.IsPlayerAuthenticated())
        {
            LoadFriendsForEndless(TimeScope.AllTime);
        }
    }
	
    private void LoginToSocialPlatform()
    {
        // The error is cleared and the busy flag raised before Login is called, so the next GUI
        // pass shows the loading box instead of the old error.
        _wasError = false;
        _startGameCenterCommunication = true;
        SocialHelper.Login(() => LoginToSocialSuccess(), () => LoginToSocialFail());
    }
    
    /// <summary>
    /// A successful login goes straight on to the all-time friend scores. LoadFriendsForEndless
    /// raises the busy flag again.
    /// </summary>
    private void LoginToSocialSuccess()
    {
        _startGameCenterCommunication = false;
        LoadFriendsForEndless(TimeScope.AllTime);
    }
	
    private void LoginToSocialFail()
    {
        _startGameCenterCommunication = false;
        _isChallengesLoaded = false;
        
        _wasError = true;
        _errorText = "Login to social network fail";
    }
    
    /// <summary>
    /// The profiles are kept as a list so that OnGUI can find each challenge's issuer by id. Only
    /// at this point is the challenge view turned on.
    /// </summary>
    private void OnChallengesUsersLoaded(IEnumerable<IUserProfile> users)
    {
        _challengeFriends = users.ToList();
        _startGameCenterCommunication = false;
        _isChallengesLoaded = true;
    }
    
    /// <summary>
    /// Gathers the FriendID of every received challenge and resolves the ids to profiles through
    /// OnChallengesUsersLoaded. A null result skips that lookup and marks challenges loaded
    /// straight away.
    /// </summary>
    private void OnChallengesLoaded(List<ScoreChallengeHelper.ScoreChallengeInfo> challenges)
    {
        _challengeList = challenges;
        
        if (_challengeList != null)
        {
            // Duplicates are kept: a friend who sent two challenges is listed twice in the array
            // passed on.
            List<string> users = new List<string>();
            foreach (var challengeItem in _challengeList)
            {
                users.Add(challengeItem.FriendID);
            }
            
            SocialHelper.LoadFriendsList(users.ToArray(), OnChallengesUsersLoaded);
        }
        else
        {
            _startGameCenterCommunication = false;
            _isChallengesLoaded = true;
        }
    }
    
    private void LoadChallenges()
    {
        // The result is delivered to OnChallengesLoaded. This call does not raise the busy flag
        // itself.
        Singleton.EndlessChallengeHelper.LoadReceivedChallenges(OnChallengesLoaded);
    }
	
    /// <summary>
    /// Clears the busy flag, caches the delivered list under the current scope, then sorts the
    /// display list. For example, values 120, 300 and 80 are shown as ranks 1, 2 and 3 with scores
    /// 300, 120 and 80.
    /// </summary>
    private void OnFriendsForEndlessLoaded(IEnumerable<SocialHelper.ScoreInfo> scores)
    {
        _startGameCenterCommunication = false;
        _isFriendsScoresLoaded = true;
        
        // Until the sort below replaces _friendsScores with a new list, the cache and the display
        // field refer to the same list.
        _friendsScores = scores.ToList();
        if (_timeScope == TimeScope.AllTime)
        {
            _friendsScoresAllTime = _friendsScores;
        }
        else if (_timeScope == TimeScope.Week)
        {
            _friendsScoresWeek = _friendsScores;
        }
        else if (_timeScope == TimeScope.Today)
        {
            _friendsScoresToday = _friendsScores;
        }
        
        if (_friendsScores.Count > 0)
        {
            _friendsScores = _friendsScores.OrderByDescending(s => s.Score.value).ToList();

            if (_timeScope == TimeScope.AllTime)
            {
                // Looks up the local player's own entry by user id. The stored best is only
                // raised, never lowered: a leaderboard value of 450 against a stored 300 sets it
                // to 450. The long value is cast to int.
                SocialHelper.ScoreInfo currentScore = _friendsScoresAllTime.Find(s => s.User.id == SocialHelper.LocalUser.id);

                if (currentScore != null)
                {
                    if (currentScore.Score.value > Singleton.PlayerData.SurvivalScore)
                    {
                        Singleton.PlayerData.SurvivalScore = (int)currentScore.Score.value;
                    }
                }
                else
                {
                }
            }
        }
        else
        {
        }
    }
    
    /// <summary>
    /// Clears both loaded flags, so the list pane stays empty until the callback arrives, then asks
    /// for friends' scores on this leaderboard for the given scope.
    /// </summary>
    private void LoadFriendsForEndless(TimeScope timeScope)
    {
        _timeScope = timeScope;

        _startGameCenterCommunication = true;
        
        _isFriendsScoresLoaded = false;
        _isChallengesLoaded = false;
        
        SocialHelper.LoadFriendsScores("FLCN_LAB_DEFENCE", timeScope, OnFriendsForEndlessLoaded);
    }
	
    private void OnGUI()
    {
        // While a scene load is in progress, the screen draws nothing at all.
        if (Loading.Exist)
        {
            return;
        }
        
        GUILayout.BeginArea(_guiRect);

        // This changes the box style of the shared skin, so every other box drawn with that skin
        // also gets white text.
        GUI.skin.box.normal.textColor = Color.white;
        if (GUILayout.Button("\nEXIT TO MAIN MENU\n", GUILayout.Height(BUTTON_HEIGHT)))
        {
            // StartView is set before the load of the "maps" scene is requested.
            MapFlowScript.StartView = MapFlowScript.TypeView.MainMenu;
            Loading.LoadScene("maps", false);
        }

        GUILayout.Box("\nLAB DEFENSE\n", GUILayout.Height(BUTTON_HEIGHT));
        
        if (SocialHelper.IsPlayerAuthenticated())
        {
        }
        else
        {
            if (GUILayout.Button("\nLOGIN TO GAMECENTER\n", GUILayout.Height(BUTTON_HEIGHT)))
            {
                LoginToSocialPlatform();
            }
        }
        
        if (_startGameCenterCommunication)
        {
            // Counts 1 to 299 and then 0, one step per OnGUI call. 0–100 shows one dot, 101–200
            // two dots and 201–299 three.
            _count = (++_count) % 300;
            string loadingPostText = ".";
            if (_count > 100 && _count <= 200)
            {
                loadingPostText = "..";
            }
            else if (_count > 200)
            {
                loadingPostText = "...";
            }
            
            string loadingText = "\nLOADING" + loadingPostText;
            GUILayout.Box(loadingText, GUILayout.Height(BUTTON_HEIGHT));
        }
        
        if (_wasError)
        {
            GUILayout.Space(BUTTON_HEIGHT / 2f);
            GUILayout.Box(_errorText, GUILayout.Height(BUTTON_HEIGHT));
        }
        
        // The panel is drawn only when the player is signed in and no request is pending. The
        // score and scope buttons inside it therefore vanish during a fetch.
        if (SocialHelper.IsPlayerAuthenticated() && !_startGameCenterCommunication)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Box("\nYOU LOGGED AS: " + SocialHelper.LocalUser.userName + "\n", GUILayout.Width(_guiRect.width), GUILayout.Height(BUTTON_HEIGHT));
            GUILayout.EndHorizontal();
            
            GUILayout.BeginHorizontal();
            if (GUILayout.Button("\nADD (FROM 50 TO 100) TO SURVIVAL\n", GUILayout.Width(_guiRect.width * 0.33f), GUILayout.Height(BUTTON_HEIGHT)))
            {
                // Random.Range with int arguments excludes the maximum, so each press adds 50 to
                // 99.
                _survivalScore += Random.Range(50, 100);
            }
            
            if (GUILayout.Button("\nREPORT SURVIVAL SCORE\n", GUILayout.Width(_guiRect.width * 0.33f), GUILayout.Height(BUTTON_HEIGHT)))
            {
                // Sends the test score, then raises the stored best at once without waiting for
                // the report to finish.
                SocialHelper.ReportLeaderboard("FLCN_LAB_DEFENCE", _survivalScore, Utils.CreatePlayerLeaderboardContext());
                
                if (_survivalScore > Singleton.PlayerData.SurvivalScore)
                {
                    Singleton.PlayerData.SurvivalScore = _survivalScore;
                }
            }
            
            if (GUILayout.Button("\nRESET SURVIVAL SCORE\n", GUILayout.Width(_guiRect.width * 0.33f), GUILayout.Height(BUTTON_HEIGHT)))
            {
                _survivalScore = 0;
            }
            GUILayout.EndHorizontal();
            
            GUILayout.Box("\nSURVIVAL SCORE = " + _survivalScore.ToString() + "\n", GUILayout.Height(BUTTON_HEIGHT));
            
            GUILayout.BeginHorizontal();
            
            // Four buttons at 20% width each fill 80% of the row.
            if (GUILayout.Button("\nCHALLENGES\n", GUILayout.Width(_guiRect.width * 0.2f), GUILayout.Height(BUTTON_HEIGHT)))
            {
                // Both views are cleared first. On an unsupported device only the error text is
                // set, so the pane stays empty.
                _isChallengesLoaded = false;
                _isFriendsScoresLoaded = false;
                
                if (ScoreChallengeHelper.IsChallengesSupported())
                {
                    if (SocialHelper.IsPlayerAuthenticated())
                    {
                        LoadChallenges();
                    }
                    else
                    {
                        LoginToSocialPlatform();
                    }
                }
                else
                {
                    _wasError = true;
                    _errorText = "Challenge doesn't supported on this device";
                }
            }
            
            if (GUILayout.Button("\nTODAY\n", GUILayout.Width(_guiRect.width * 0.2f), GUILayout.Height(BUTTON_HEIGHT)))
            {
                if (SocialHelper.IsPlayerAuthenticated())
                {
                    LoadFriendsForEndless(TimeScope.Today);
                }
                else
                {
                    LoginToSocialPlatform();
                }
            }

            if (GUILayout.Button("\nTHIS WEEK\n", GUILayout.Width(_guiRect.width * 0.2f), GUILayout.Height(BUTTON_HEIGHT)))
            {
                if (SocialHelper.IsPlayerAuthenticated())
                {
                    LoadFriendsForEndless(TimeScope.Week);
                }
                else
                {
                    LoginToSocialPlatform();
                }
            }
            
            if (GUILayout.Button("\nALL TIME\n", GUILayout.Width(_guiRect.width * 0.2f), GUILayout.Height(BUTTON_HEIGHT)))
            {
                if (SocialHelper.IsPlayerAuthenticated())
                {
                    LoadFriendsForEndless(TimeScope.AllTime);
                }
                else
                {
                    LoginToSocialPlatform();
                }
            }
            
            GUILayout.EndHorizontal();
            
            // The skin's own scrollbar styles are assigned by reference and then changed. The 50
            // px width therefore applies to every later scroll view that uses this skin, and it is
            // set again on each pass.
            _horizontalScrollbar = GUI.skin.horizontalScrollbar;
			_verticalScrollbar = GUI.skin.verticalScrollbar;
            _verticalScrollbar.fixedWidth = VERTICAL_SCROLL_BAR_WIDTH;
            _verticalScrollThumb = GUI.skin.verticalScrollbarThumb;
            _verticalScrollThumb.fixedWidth = VERTICAL_SCROLL_BAR_WIDTH;

            _scrollPosition = GUILayout.BeginScrollView(_scrollPosition, _horizontalScrollbar, _verticalScrollbar);
		    
            // If both loaded flags are true, challenges take precedence over scores.
            if (_isChallengesLoaded)
            {
                if (Singleton.EndlessChallengeHelper.IsPlayerHasChallenges())
                {
                    foreach (var item in _challengeList)
                    {
                        var challenge = item;
                        
                        // A challenge with no ScoreChallenge, or whose issuer is not among the
                        // resolved profiles, gets no row.
                        if (challenge.ScoreChallenge != null)
                        {
                            IUserProfile friend = _challengeFriends.Find(f => f.id == challenge.ScoreChallenge.issuingPlayerID);
                            if (friend != null)
                            {
                                GUILayout.BeginHorizontal();
                                GUILayout.Box(friend.image, GUILayout.Width(_guiRect.width*0.2f), GUILayout.Height(2*BUTTON_HEIGHT));
                                
                                string challengeText = "\n" + friend.userName + "\t   Score = " + challenge.ScoreChallenge.score.value + "\n";
                                GUILayout.Box(challengeText, GUILayout.Width(_guiRect.width*0.5f), GUILayout.Height(2*BUTTON_HEIGHT));
                                
                                if (GUILayout.Button("\nDECLINE\n", GUILayout.Width(_guiRect.width * 0.2f), GUILayout.Height(2*BUTTON_HEIGHT)))
                                {
                                    // Declining does not reload _challengeList, so the row stays
                                    // visible until the next load.
                                    Singleton.EndlessChallengeHelper.DeclineChallenge(friend.id, challenge.ScoreChallenge);
                                }
                                
                                GUILayout.EndHorizontal();
                            }
                        }
                    }
                }
                else
                {
                    GUILayout.Box("\nThere are nothing challenges issuing by other players\n", GUILayout.Height(BUTTON_HEIGHT));
                }
            }
            else if (_isFriendsScoresLoaded)
            {
                // Ranks start at 1 and follow the sorted order.
                string text = string.Empty;
                int i = 0;
                // Only a null list shows the message. An empty list draws no rows, just the spacer
                // below.
                if (_friendsScores != null)
                {
                    foreach (var friendScore in _friendsScores)
                    {
                        i++;
                        text = "\n" + i.ToString() + "\t" + friendScore.User.userName + "\t" + friendScore.Score.value + "\n";
                        GUILayout.Box(text, GUILayout.Height(BUTTON_HEIGHT));
                    }
                }
                else
                {
                    text = "Can't found friends scores for " + _timeScope.ToString();
                    GUILayout.Box(text, GUILayout.Height(BUTTON_HEIGHT));
                }
                GUILayout.Space(BUTTON_HEIGHT / 2f);
            }
            
            GUILayout.EndScrollView();
        }

        // PLAY sits outside the signed-in block, so it is offered whether or not the player is
        // authenticated.
        if (GUILayout.Button("\nPLAY\n", GUILayout.Height(BUTTON_HEIGHT)))
        {
            LevelBuilderUtility.LevelDescription level = LevelBuilderUtility.GetLevelDescriptionByName("mapEndless");
            Loading.LoadMission(level, "LoadingScreenBrief", true, HintMessageType.Factoid);
        }
        
        GUILayout.EndArea();
    }
    
    private void OnApplicationPause(bool pause)
    {
        if (!pause && SocialHelper.IsPlayerAuthenticated())
        {
        }
    }
}
