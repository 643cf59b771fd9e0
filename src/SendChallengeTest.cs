/*
 * Runs an immediate-mode GUI test screen for sending score challenges to friends. After login it
 * loads the friend list sorted by name, lets the player build a random test score and cycle
 * through leaderboard ids, and sends a challenge to a chosen friend. Login and the LOAD FRIENDS
 * button raise _startGameCenterCommunication, and LoadedFriendsComplete clears it and turns on the
 * friend rows. Send results come in through the static OnChallengeReport, which updates the static
 * _startSendChallenge and _isChallengeReported fields that OnGUI reads. Because these fields are
 * static, the last result is still shown after the screen is reopened.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Collections.Generic;
using System.Linq;
using Zenmetor;

public class SendChallengeTest : MonoBehaviour
{
    private const float MIN_DELAY_TIME = 2f;
    private const float MAX_DELAY_TIME = 3f;
    
    /// <summary>
    /// Written each pass into the default skin's button and box styles, so other GUI drawn with
    /// that skin also uses this font size.
    /// </summary>
    private const int FONT_SIZE = 17;
    
    private readonly float BUTTON_HEIGHT = 50f;
    private readonly float VERTICAL_SCROLL_BAR_WIDTH = 50f;
    
    private Rect _guiRect;
    private Vector3 _scrollPosition = Vector2.zero;
    
    private GUIStyle _horizontalScrollbar = new GUIStyle();
    private GUIStyle _verticalScrollbar = new GUIStyle();
    private GUIStyle _verticalScrollThumb = new GUIStyle();

    private bool _isFriendsListLoaded;
    
    private bool _startGameCenterCommunication;
    
    private bool _wasError = false;
    private string _errorText = string.Empty;
    
    /// <summary>
    /// The order in which the leaderboard button steps through ids. After the last entry it goes
    /// back to index 0.
    /// </summary>
    private List<string> _leaderboardList = new List<string>() { "FLCN_BOARD_XP", "FLCN_LAB_DEFENCE", "FLCN_BOARD_CHALLENGES", "FLCN_BOARD_LAB_GROUP_1", "FLCN_BOARD_LAB_GROUP_1", "FLCN_BOARD_LAB_GROUP_2", "FLCN_BOARD_LAB_GROUP_3", "FLCN_BOARD_LAB_GROUP_4", "FLCN_BOARD_LAB_GROUP_5", "FLCN_BOARD_LAB_GROUP_6", "FLCN_BOARD_LAB_GROUP_7", "FLCN_BOARD_LAB_GROUP_8" };
    
    private string _leaderboard = string.Empty;
    private int _leaderboardIndex = 0;
    
    /// <summary>
    /// Null until the first result arrives, so no status row is drawn before any challenge has been
    /// sent.
    /// </summary>
    private static bool? _isChallengeReported;
    
    private List<IUserProfile> _friendsList = new List<IUserProfile>();
    
    private int _survivalScore = 0;

    private void Start()
    {
        Random.seed = Mathf.RoundToInt(Time.time);

        _leaderboard = _leaderboardList[_leaderboardIndex];
        
        _guiRect = new Rect(Screen.width/5, 0, Screen.width*0.75f, Screen.height);
        
        _startGameCenterCommunication = false;
        
        // When SocialHelper reports friends, the screen is marked loaded without a fetch. The rows
        // still come from _friendsList, which stays empty until LoadedFriendsComplete runs.
        _isFriendsListLoaded = SocialHelper.IsFriendsExist;
    }
    
    /// <summary>
    /// The busy flag raised by LoginToSocialPlatform stays set through this fetch and is cleared in
    /// LoadedFriendsComplete.
    /// </summary>
    private void LoginToSocialSuccess()
    {
        SocialHelper.LoadAllFriendsList(LoadedFriendsComplete);
    }
    
    private void LoginToSocialFail()
    {
        _startGameCenterCommunication = false;
        
        _wasError = true;
        _errorText = "Login to social network fail";
    }
    
    private void LoadedFriendsComplete(IEnumerable<IUserProfile> friends)
    {
        _startGameCenterCommunication = false;
        _isFriendsListLoaded = true;
        
        foreach (IUserProfile friend in friends)
        {
            if (friend.image != null)
            {
            }
        }
        
        _friendsList = friends.ToList();
        // Sorted by userName with the default string comparer, so the order of the rows is
        // alphabetical.
        _friendsList = _friendsList.OrderBy(f => f.userName).ToList();
    }
    
    private void LoginToSocialPlatform()
    {
        _startGameCenterCommunication = true;
        SocialHelper.Login(() => LoginToSocialSuccess(), () => LoginToSocialFail());
    }
	
    /// <summary>
    /// Raised when a CHALLENGE button is pressed and cleared by OnChallengeReport. While it is
    /// true, the status row is hidden.
    /// </summary>
    private static bool _startSendChallenge = false;
    private int _count = 0;
	
    private void OnGUI()
    {
        if (Loading.Exist)
        {
            return;
        }
        
        GUI.skin.button.fontSize = FONT_SIZE;
        GUI.skin.box.fontSize = FONT_SIZE;
        
        GUILayout.BeginArea(_guiRect);
        
        if (GUILayout.Button("\nEXIT TO MAIN MENU\n", GUILayout.Height(BUTTON_HEIGHT)))
        {
            MapFlowScript.StartView = MapFlowScript.TypeView.MainMenu;
            Loading.LoadScene("maps", false);
        }

        GUILayout.Box("\nSENDING CHALLENGES TO THE FRIENDS\n", GUILayout.Height(BUTTON_HEIGHT));
        
        if (SocialHelper.IsPlayerAuthenticated())
        {
            if (GUILayout.Button("\nLOAD FRIENDS\n", GUILayout.Height(BUTTON_HEIGHT)))
            {
                _startGameCenterCommunication = true;
                SocialHelper.LoadAllFriendsList(LoadedFriendsComplete);
            }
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
            // Same dot cycle as above: 0–100 shows one dot, 101–200 two and 201–299 three.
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
            
            string loadingText = "\nLOADING" + loadingPostText + "\n";
            GUILayout.Box(loadingText, GUILayout.Height(BUTTON_HEIGHT));
        }
        
        if (_wasError)
        {
            GUILayout.Space(BUTTON_HEIGHT / 2f);
            GUILayout.Box(_errorText, GUILayout.Height(BUTTON_HEIGHT));
        }
        
        // This panel is drawn even while a request is pending; only authentication decides.
        if (SocialHelper.IsPlayerAuthenticated())
        {
            GUILayout.BeginHorizontal();
            GUILayout.Box(SocialHelper.LocalUser.image, GUILayout.Width(_guiRect.width*0.2f), GUILayout.Height(2*BUTTON_HEIGHT));
            GUILayout.Box("\nYOU LOGGED AS " + SocialHelper.LocalUser.userName + "\n", GUILayout.Width(_guiRect.width*0.7f), GUILayout.Height(2*BUTTON_HEIGHT));
            GUILayout.EndHorizontal();
            
            GUILayout.BeginHorizontal();
            if (GUILayout.Button("\nADD (FROM 50 TO 100) TO SURVIVAL\n", GUILayout.Width(_guiRect.width * 0.33f), GUILayout.Height(BUTTON_HEIGHT)))
            {
                _survivalScore += Random.Range(50, 100);
            }
            
            // Reports the test score without changing PlayerData.
            if (GUILayout.Button("\nREPORT SURVIVAL SCORE\n", GUILayout.Width(_guiRect.width * 0.33f), GUILayout.Height(BUTTON_HEIGHT)))
            {
                SocialHelper.ReportLeaderboard("FLCN_LAB_DEFENCE", _survivalScore, Utils.CreatePlayerLeaderboardContext());
            }
            
            if (GUILayout.Button("\nRESET SURVIVAL SCORE\n", GUILayout.Width(_guiRect.width * 0.33f), GUILayout.Height(BUTTON_HEIGHT)))
            {
                _survivalScore = 0;
            }
            GUILayout.EndHorizontal();
            
            
            GUILayout.Box("\nSURVIVAL SCORE = " + _survivalScore.ToString() + "\n", GUILayout.Height(BUTTON_HEIGHT));
            
            
            // Refreshed from the index on every pass. A click advances the index after the label
            // is drawn, so the new name appears on the next pass.
            _leaderboard = _leaderboardList[_leaderboardIndex];
            if (GUILayout.Button("\n" + _leaderboard + "\n", GUILayout.Height(BUTTON_HEIGHT)))
            {
                ++_leaderboardIndex;
                if (_leaderboardIndex >= _leaderboardList.Count)
                {
                    _leaderboardIndex = 0;
                }
            }
            
            _horizontalScrollbar = GUI.skin.horizontalScrollbar;
            _verticalScrollbar = GUI.skin.verticalScrollbar;
            _verticalScrollbar.fixedWidth = VERTICAL_SCROLL_BAR_WIDTH;
            _verticalScrollThumb = GUI.skin.verticalScrollbarThumb;
            _verticalScrollThumb.fixedWidth = VERTICAL_SCROLL_BAR_WIDTH;

            _scrollPosition = GUILayout.BeginScrollView(_scrollPosition, _horizontalScrollbar, _verticalScrollbar);
            
            // When challenges are supported but no friends are loaded yet, the scroll view stays
            // empty.
            if (ScoreChallengeHelper.IsChallengesSupported())
            {
                if (_isFriendsListLoaded)
                {
                    GUILayout.Space(BUTTON_HEIGHT / 2f);
                    // The status row shows only once a result exists and no send is pending. The
                    // user id comes from TestChallenge.ChallengedFriend, not from this screen's
                    // friend list.
                    if (!_startSendChallenge && _isChallengeReported.HasValue)
                    {
                        string reportText = "Challenge reported " + (_isChallengeReported.Value ? "successfully" : "failed") + " to the UserID = " + TestChallenge.ChallengedFriend.id;
                        GUILayout.Box(reportText, GUILayout.Height(BUTTON_HEIGHT));                    
                    }
                    
                    if (_friendsList != null && _friendsList.Count > 0)
                    {
                        foreach (var friend in _friendsList)
                        {
                            GUILayout.BeginHorizontal();
                            GUILayout.Box(friend.image, GUILayout.Width(_guiRect.width*0.2f), GUILayout.Height(2*BUTTON_HEIGHT));
                            GUILayout.Box(friend.userName, GUILayout.Width(_guiRect.width*0.5f), GUILayout.Height(2*BUTTON_HEIGHT));
                            
                            if (GUILayout.Button("CHALLENGE", GUILayout.Width(_guiRect.width*0.2f), GUILayout.Height(2*BUTTON_HEIGHT)))
                            {
                                _startSendChallenge = true;
                                
                                // Challenges this single friend with the current test score on the
                                // selected leaderboard. The 0 and null arguments are passed as
                                // shown.
                                string description = "Beat my score: " + _survivalScore;
                                string[] players = new string[] { friend.id };
                                GameCenterExtensions.IssueChallengeToPlayersAndReportScore(players, _survivalScore, 0, _leaderboard, description, null);
                            }
                            GUILayout.EndHorizontal();
                        }
                    }
                    else
                    {
                        GUILayout.Box("Can't found any friends", GUILayout.Height(BUTTON_HEIGHT));
                    }
                }
            }
            else
            {
                GUILayout.Box("Challenges don't supported on this device", GUILayout.Height(BUTTON_HEIGHT));
            }
            
            GUILayout.EndScrollView();
        }
        
        GUILayout.EndArea();
    }
    
    /// <summary>
    /// Static, so the result can be delivered without a reference to this component. It clears the
    /// pending flag and records whether the send succeeded.
    /// </summary>
    public static void OnChallengeReport(bool success)
    {
        _startSendChallenge = false;
        _isChallengeReported = success;
    }
    
    private void OnApplicationPause(bool pause)
    {
        if (!pause && SocialHelper.IsPlayerAuthenticated())
        {
        }
    }
}
