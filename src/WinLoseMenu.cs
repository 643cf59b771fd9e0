/*
 * Builds and fills the popup shown when a mission ends. It picks one of two layouts. The campaign
 * layout has the mission title, three objective stars with per-star rewards, an optional spy
 * result section and a total-reward row. The survival layout has the score, high score and wave
 * statistics. Init does all the work in one pass: it caches child transforms, destroys the branch
 * that does not apply, lays out reward rows left to right and then centres them, and schedules
 * star fly-ins and IncrementTime counters on one shared timeline. The two button handlers remove
 * star effects, resume the game and load the next scene, and they close the popup only from the
 * loader's pre-loading end callback.
 */
using UnityEngine;
using System.Collections;
using Gameplay;
using System.Collections.Generic;
using Zenmetor.Localization;

/// <summary>
/// Every lookup in Init is by child name or path under this component's transform, so renaming
/// objects in the popup prefab changes which sections are found.
/// </summary>
public class WinLoseMenu : MonoBehaviour
{
    #region FIELDS(PRIVATE)
    
    /// <summary>
    /// Asset paths passed to Utils.LoadAndInstantiateAssetByPath. The grenade prefab is used for
    /// each star earned in this run and for the total row. The medkit prefab is used only in the
    /// total row, and the cash prefab only in the survival reward box.
    /// </summary>
    private const string REWARDGRENADES = "Assets/Resources/Inventory/Consumables/Grenades/Prefabs/GrenadesStore.prefab";
    private const string REWARDMEDKITS = "Assets/Resources/Inventory/Consumables/MedKits2/Prefabs/MedKits2Store.prefab";
    private const string REWARDCASH = "Assets/Resources/Inventory/Currency/Cash1/Prefabs/Cash1Full.prefab";
    
    /// <summary>
    /// Instantiated once for each star newly earned in this run, to play that star's fly-in.
    /// </summary>
    private const string STARFLY = "Assets/Resources/GUI/Prefabs/Popups/Parts/StarFly.prefab";
    /// <summary>
    /// Horizontal gap in the popup's local units, added between neighbouring icons and texts in
    /// every row layout below. It also enters the spy reward width total, so changing it shifts
    /// every computed row centre.
    /// </summary>
    private const float SPACING = 2f;
    
    /// <summary>
    /// Color for make title with alpha.
    /// </summary>
    public Color TrueGray;
    /// <summary>
    /// FalseGray marks objective labels whose star was missed. TrueGray marks stars held before
    /// this run or earned in it.
    /// </summary>
    public Color FalseGray;

    /// <summary>
    /// Popup wrapper created in Init with this GameObject as its content. It is later used to
    /// remove the close button and currency display, darken the background for spy results, receive
    /// controller elements, and close once the next scene's loading reaches its pre-loading end.
    /// </summary>
    private PopupWindow _mainPopup;

    /// <summary>
    /// Different window for different result mission end.
    /// </summary>
    private Transform _offsetTransform;
    /// <summary>
    /// Parent for survival window.
    /// </summary>
    private Transform _survival;
    /// <summary>
    /// Parent for default window.
    /// </summary>
    private Transform _default;
  
    
    /// <summary>
    /// Parent for star.
    /// </summary>
    private Transform _starsOffset;
    /// <summary>
    /// Holds the per-star reward rows named Info1 to Info3. IncrementTime writes into Info2/Text
    /// and Info3/Text under it.
    /// </summary>
    private Transform _reward;
    /// <summary>
    /// Title for survival campaign.
    /// </summary>
    private Transform _titleOffsetSurvival;
    /// <summary>
    /// Title for default campaign.
    /// </summary>
    private Transform _titleOffsetDefault;
    /// <summary>
    /// Row listing the summed rewards of a win. It is moved left by half its accumulated width to
    /// centre it, and destroyed on a loss.
    /// </summary>
    private Transform _totalReward;

    /// <summary>
    /// Spy result title. Its parent holds the whole spy section, which is destroyed when no spy was
    /// found.
    /// </summary>
    private Transform _spyOffset;
    
    /// <summary>
    /// Settings of the loaded level: reward per star, second-star type and threshold, and
    /// third-star time limit.
    /// </summary>
    private LevelBuilderUtility.LevelInfo _levelInfo;
    /// <summary>
    /// Progression stored for this level after the run. It stays null outside campaign mode, so it
    /// is read only on the campaign path or behind a null check.
    /// </summary>
    private LevelProgressionInformation _progress;
    /// <summary>
    /// Progression from before this run, supplied by WinLoseProcessor. A star set here counts as
    /// already received. A star set in _progress but not here counts as newly earned and gets a
    /// fly-in.
    /// </summary>
    private LevelProgressionInformation _lastLevelProgression;
    /// <summary>
    /// Kept from Init. Its playerWin flag picks the win or loss texts and sections, and its type
    /// picks the optional statistics block.
    /// </summary>
    private PopupDescriptor _popupDescriptor;
    
    /// <summary>
    /// Controller mappings: the A button goes to the element named ContinueButton and the X button
    /// to the one named RestartButton. Init adds the restart button to the element list only
    /// outside campaign mode.
    /// </summary>
    private readonly List<ControllerManager.MappingInfo> _mappingInfo = new List<ControllerManager.MappingInfo>() {
        new ControllerManager.MappingInfo(ControlledActions.ActionType.A, 
                                          ControlledActions.ActionState.Down, 
                                          "ContinueButton", 
                                          "ContinueButton"),
        new ControllerManager.MappingInfo(ControlledActions.ActionType.X, 
                                          ControlledActions.ActionState.Down, 
                                          "RestartButton", 
                                          "RestartButton")
    };

    #endregion
     
    #region Init  
    /// <summary>
    /// Fills the whole popup for the ended mission in a single call. Most of the work depends on
    /// two switches: gameplay type (campaign or not) and, in campaign, whether a spy was found.
    /// Some WinLoseProcessor totals are read here and cleared near the end.
    /// </summary>
    public void Init(PopupDescriptor descriptor)
    {       
        _popupDescriptor = descriptor;
       
        // Layout assumed: Offset holds Survival and Default. Stars, reward rows, titles, total row
        // and spy title all hang under Default and are used only on the campaign path, which keeps
        // Default.
        _offsetTransform = transform.FindChild("Offset");
        _survival = _offsetTransform.FindChild("Survival");
        _default = _offsetTransform.FindChild("Default");        
        _starsOffset = _default.FindChild("Objectives/Stars");
        _reward = _default.FindChild("Rewards/Stars");
        _titleOffsetSurvival = _survival.FindChild("TitleMainSurvival");
        _titleOffsetDefault = _default.FindChild("TitleMainDefault");   
        _totalReward = _default.FindChild("TotalReward");
        _spyOffset = _default.FindChild("Spy/TitleReward");
		
		// Set only by the survival score checks. Read later by the air-plane statistics block to
		// choose the leaderboard place text.
		bool isNewHighScore = false;
        
        // Read from the level description currently loaded, not from the descriptor.
        _levelInfo = LevelRoot.LoadedLevelDescription.levelInfo;
        _progress = null;
        _lastLevelProgression = WinLoseProcessor.LastLevelProgression;

        // Controller navigation list. Each element is keyed by its button's GameObject name, which
        // has to match a name in _mappingInfo.
        List<StringControlledElement> elements = new List<StringControlledElement>(); 
        
        // The continue button is always hooked and registered. The restart button is hooked in
        // every mode but registered for controller input only in the survival branch.
        var continueButton = Utils.FindComponent<UIButton>(transform, "ContinueButton");
        GUIUtils.HookButton(continueButton, ContinueButtonClick);
        elements.Add(new StringControlledElement(continueButton.name, continueButton));
        
        UIButton restartButton = Utils.FindComponent<UIButton>(transform, "RestartButton");
        GUIUtils.HookButton(restartButton, RestartButtonClick);
        
        
        // Campaign mode gets the Default layout. Every other gameplay type goes to the survival
        // layout in the else branch.
        if (GameplayRoot.GameplayType == EGamePlayType.GAMEPLAY_CAMPAIGN)
        {
            _mainPopup = PopupManager.CreatePopupWindow(string.Empty, gameObject, true);
            // Reading progression again by level name gives the state after this run. It is
            // compared with _lastLevelProgression to find the stars newly earned.
            _progress = Singleton.LevelProgression.RetrieveLevelProgression(LevelRoot.LoadedLevelDescription.levelName);           
            
            // The survival layout is removed so only the Default layout shows in campaign mode.
            if (_survival != null) Destroy(_survival.gameObject);
            
            //---------------------------MAIN TITLE MISSION COMPLETE----------------------------
            if (_titleOffsetDefault != null)
            {
                // playerWin alone picks the headline. The star and reward sections below branch on
                // it again.
                if (_popupDescriptor.playerWin)
                {
                    Utils.InitSpriteText(_titleOffsetDefault, "Text", Strings.GetString("MISSION COMPLETE"));
                }
                else
                {
                    Utils.InitSpriteText(_titleOffsetDefault, "Text", Strings.GetString("MISSION FAILED"));
                }
            }
            
            // The tutorial flags are checked in order, so at most one completion step is sent.
            // Both analytics classes receive the same step name.
            if (TutorialHelper.IsFirstMission)
            {
                GameAnalytics.TutorialStepT("First_Mission_Completed");
                GameAnalyticsKontagent.ToutorialStepCompleted("First_Mission_Completed");
            }
            else if (TutorialHelper.IsSecondMission)
            {
                GameAnalytics.TutorialStepT("Second_Mission_Completed");
                GameAnalyticsKontagent.ToutorialStepCompleted("Second_Mission_Completed");
            }
            else if (TutorialHelper.IsNextMission)
            {
                GameAnalytics.TutorialStepT("Next_Mission_Completed_NN");
                GameAnalyticsKontagent.ToutorialStepCompleted("Next_Mission_Completed_NN");
            }
            
            // FindSpy switches the middle of the popup. With no spy, the three objective stars are
            // built and the spy section removed. With a spy, the objectives block and the per-star
            // reward rows are removed and the spy section filled later.
            if (!WinLoseProcessor.FindSpy)
            {
				
				
                // ---------------------------START CREATE FIRST STAR------------------------------
                if (_starsOffset != null)
                {
                    // Each child of Objectives/Stars that carries a UIButton is one objective.
                    // Children without one are skipped.
                    for (int i = 0; i < _starsOffset.childCount; i++)
                    {              
                        var star = _starsOffset.GetChild(i).GetComponent<UIButton>();
                        if (star != null)
                        {
                            // The index comes from the object name. TrimStart strips any leading
                            // S, t, a or r characters, so "Star2" gives 2. int.Parse throws if
                            // what remains is not an integer. The index selects both the case
                            // below and the Info row.
                            int indexStar = int.Parse(star.name.TrimStart("Star".ToCharArray()));
                        
                            SpriteText sprText = null;
                            SpriteText plus = null;
                            PackedSprite scImg = null;
                            // Row Info{index} under Rewards/Stars holds this star's reward text,
                            // currency image, plus sign and grenade holder. If the row is missing,
                            // all four stay null.
                            var offsetStar = Utils.FindTransform(_reward, string.Format("Info{0}", indexStar));
                            Transform grenades = null;
                            if (offsetStar != null)
                            {
                                sprText = Utils.FindTransform(offsetStar, "Text").GetComponent<SpriteText>();
                                scImg = Utils.FindTransform(offsetStar, "ScImage").GetComponent<PackedSprite>();                            				
                                plus = Utils.FindTransform(offsetStar, "Plus").GetComponent<SpriteText>();
                                grenades = Utils.FindTransform(offsetStar, "Grenades");
                            }
                        
                            // Each case follows the same order. A star held before this run shows
                            // RECIEVED and loses its reward icons. A loss shows FAILED in red. A
                            // win that earns the star lays out the reward row. For the second and
                            // third star, a win that misses it shows a start value that
                            // IncrementTime later animates.
                            switch (indexStar)
                            {
                                case 1:
                                    Utils.InitSpriteText(star.transform, "info", Strings.GetString("VICTORY"));
                                    // A star held before this run is shown in normal state
                                    // whatever the result of this run.
                                    if (_lastLevelProgression != null && _lastLevelProgression.FstStar)
                                    {
                                        star.SetControlState(UIButton.CONTROL_STATE.NORMAL);
                                        Utils.InitSpriteTextColor(star.transform, "info", TrueGray);
                                        sprText.Text = Strings.GetString("RECIEVED");
                                        sprText.SetColor(TrueGray);

                                        Destroy(plus.gameObject);
                                        Destroy(scImg.gameObject);
                                    }
                                    else
                                    {
                                        // Stars not held before this run start disabled.
                                        // ContinueButtonClick sets the final state of all three
                                        // star buttons.
                                        star.SetControlState(UIButton.CONTROL_STATE.DISABLED);
                                        if ((descriptor.playerWin == false))
                                        {
                                            sprText.Text = Strings.GetString("FAILED");
                                            sprText.SetColor(Color.red);
                                            Utils.InitSpriteTextColor(star.transform, "info", FalseGray);
                                            
                                            Destroy(plus.gameObject);
                                            Destroy(scImg.gameObject);
                                        }
                                        else
                                        {
                                            // Earned in this run. The reward row shows one grenade
                                            // icon, a plus sign, the currency image and
                                            // XPSCPerStar formatted as money.
                                            if (_progress.FstStar)
                                            {
                                                Utils.InitSpriteTextColor(star.transform, "info", TrueGray);
                                                
                                                // XPSCPerStar is truncated to int before formatting.
                                                var reward = (int)_levelInfo.XPSCPerStar;
                                                var amountGrenades = 1;
                                                
                                                sprText.Text = string.Format("{0}", Utils.GetMoneyString(reward));
                                                
                                                // Icons are scaled so the sprite's height equals
                                                // this text's character size, matching the icons to
                                                // the text line.
                                                float globalScale = sprText.characterSize;
                                                float amt = 0.0f;
                                                
                                                if (amountGrenades != 0)
                                                {
                                                    for (int j = 0; j < amountGrenades; j++)
                                                    {
                                                        var gamObj = Utils.LoadAndInstantiateAssetByPath(REWARDGRENADES);
                                                        gamObj.transform.parent = grenades;
                                                        var rifle = gamObj.GetComponentInChildren<SimpleSpriteAutoSized>();
                                                        // Example: sprite height 40, width 80, character
                                                        // size 20 give a divisor of 2, so scale 0.5 and a
                                                        // scaled width of 40. amt is width over twice the
                                                        // divisor, 20, half the scaled width. Icon j is
                                                        // placed at amt/2 + j*amt.
                                                        gamObj.transform.localScale = new Vector3(1f, 1f, 1f) / (rifle.height / globalScale);
                                                        amt = rifle.width / ((rifle.height / globalScale) * 2);
                                                        gamObj.transform.localPosition = Vector3.right * ((amt / 2) + (j * amt));
                                                        
                                                        rifle.gameObject.layer = Const.GUILayer;
                                                    }
                                                }
                                                
                                                // temp walks left to right and places each part at
                                                // its centre. Example with amt 20, plus width 4,
                                                // image width 20, text width 30: grenades at 0, temp
                                                // 20, plus at 20+4+2+2 = 28, temp 36, image at 46,
                                                // text at 46+10+2+15 = 73.
                                                var temp = 0f;
                                                if (amountGrenades != 0)
                                                {
                                                    grenades.transform.localPosition = Vector3.right * temp;
                                                    temp += (amountGrenades * amt);
                                                    temp += 4 + SPACING + (plus.TotalWidth / 2.0f);
                                                    plus.transform.localPosition = Vector3.right * temp;                                    
                                                    temp += 4 + SPACING + (plus.TotalWidth / 2.0f);
                                                }
                                                else
                                                {
                                                    Destroy(plus.gameObject);
                                                }
                                                
                                                temp += scImg.width / 2.0f;
                                                scImg.transform.localPosition = Vector3.right * temp;
                                                                                    
                                                temp += (scImg.width / 2.0f) + SPACING + (sprText.TotalWidth / 2.0f);
                                                sprText.transform.localPosition = Vector3.right * temp;

                                                // Moving the row left by half its final offset
                                                // centres it. With the numbers above, the row moves
                                                // to x = -36.5.
                                                offsetStar.localPosition = new Vector3(-temp / 2, offsetStar.localPosition.y, offsetStar.localPosition.z);                                         
                                            }                                                                                
                                        }           
                                    }
                                break;

                                case 2:
                                    // The label depends on the second-star type. Fake uses
                                    // ValueForSndStar itself as the string key. The count and
                                    // health types format the value into their string. A type with
                                    // no case leaves the label empty.
                                    string medalText = string.Empty;
                                    switch (_levelInfo.SndStar)
                                    {
                                        case SecondStar.Fake:
                                            medalText = Strings.GetString(_levelInfo.ValueForSndStar);
                                            break;
                                        case SecondStar.Headshot:
                                            medalText = Strings.GetStringFormat("HEADSHOTS", _levelInfo.ValueForSndStar);
                                            break;
                                        case SecondStar.Health:
                                            medalText = Strings.GetStringFormat("HEALTH", _levelInfo.ValueForSndStar);
                                            break;
                                        case SecondStar.Multikill:
                                            medalText = Strings.GetString("DO MULTIKILL");
                                            break;
                                        case SecondStar.Rifle:
                                            medalText = Strings.GetString("RIFLE ONLY");
                                            break;
                                        case SecondStar.Machinegun:
                                            medalText = Strings.GetString("MACHINEGUN ONLY");
                                            break;
                                        case SecondStar.Mine:
                                            medalText = Strings.GetString("AVOID ALL MINES");
                                            break;
                                        case SecondStar.Grenade:
                                            medalText = Strings.GetStringFormat("X BY GRENADES", _levelInfo.ValueForSndStar);
                                            break;
                                        case SecondStar.Bazooka:
                                            medalText = Strings.GetStringFormat("X BY BAZOOKA", _levelInfo.ValueForSndStar);
                                            break;
                                    }
                                    Utils.InitSpriteText(star.transform, "info", medalText);
                                    // Same already-received check as the first star, against the
                                    // second-star flag of the pre-run progression.
                                    if (_lastLevelProgression != null && _lastLevelProgression.SndStar)
                                    {
                                        star.SetControlState(UIButton.CONTROL_STATE.NORMAL);
                                        Utils.InitSpriteTextColor(star.transform, "info", TrueGray);
                                        sprText.Text = Strings.GetString("RECIEVED");
                                        sprText.SetColor(TrueGray);

                                        Destroy(plus.gameObject);
                                        Destroy(scImg.gameObject);
                                    }
                                    else
                                    {
                                        star.SetControlState(UIButton.CONTROL_STATE.DISABLED);
                                        if ((descriptor.playerWin == false))
                                        {   
                                            sprText.Text = Strings.GetString("FAILED");
                                            sprText.SetColor(Color.red);
                                            Utils.InitSpriteTextColor(star.transform, "info", FalseGray);
                                            
                                            Destroy(plus.gameObject);
                                            Destroy(scImg.gameObject);
                                        }
                                        else
                                        {
                                            // Same reward layout as the first star. The three
                                            // copies in cases 1, 2 and 3 have to be changed
                                            // together to keep the rows alike.
                                            if (_progress.SndStar)
                                            {
                                                Utils.InitSpriteTextColor(star.transform, "info", TrueGray);
                                                
                                                var reward = (int)_levelInfo.XPSCPerStar;
                                                var amountGrenades = 1;
                                                
                                                sprText.Text = string.Format("{0}", Utils.GetMoneyString(reward));
                                                
                                                var globalScale = sprText.characterSize;
                                                var amt = 0.0f;
                                                
                                                if (amountGrenades != 0)
                                                {
                                                    for (int j = 0; j < amountGrenades; j++)
                                                    {
                                                        var gamObj = Utils.LoadAndInstantiateAssetByPath(REWARDGRENADES);
                                                        gamObj.transform.parent = grenades;
                                                        var rifle = gamObj.GetComponentInChildren<SimpleSpriteAutoSized>();
                                                        gamObj.transform.localScale = new Vector3(1f, 1f, 1f) / (rifle.height / globalScale);
                                                        amt = rifle.width / ((rifle.height / globalScale) * 2);
                                                        gamObj.transform.localPosition = Vector3.right * ((amt / 2) + (j * amt));
                                                        
                                                        rifle.gameObject.layer = Const.GUILayer;
                                                    }
                                                }
                                                
                                                var temp = 0f;
                                                if (amountGrenades != 0)
                                                {
                                                    grenades.transform.localPosition = Vector3.right * temp;
                                                    temp += (amountGrenades * amt);
                                                    temp += 4 + SPACING + (plus.TotalWidth / 2.0f);
                                                    plus.transform.localPosition = Vector3.right * temp;                                    
                                                    temp += 4 + SPACING + (plus.TotalWidth / 2.0f);
                                                }
                                                else
                                                {
                                                    Destroy(plus.gameObject);
                                                }
                                                
                                                temp += scImg.width / 2.0f;
                                                scImg.transform.localPosition = Vector3.right * temp;
                                                                                    
                                                temp += (scImg.width / 2.0f) + SPACING + (sprText.TotalWidth / 2.0f);
                                                sprText.transform.localPosition = Vector3.right * temp;

                                                offsetStar.localPosition = new Vector3(-temp / 2, offsetStar.localPosition.y, offsetStar.localPosition.z);                                         
                                            }
                                            else
                                            {
                                                // Missed on a win. Headshot, grenade and bazooka
                                                // counts start at 0 in red, health starts at 100 in
                                                // white, and the remaining types just show FAILED.
                                                // For the count and health types, the block after
                                                // the row setup may overwrite this text with an
                                                // animated value.
                                                switch (_levelInfo.SndStar)
                                                {
                                                    case SecondStar.Headshot:
                                                        sprText.Text = Strings.GetStringFormat("HEADSHOTS", 0);
                                                        sprText.SetColor(Color.red);
                                                        break;
                                                    case SecondStar.Health:
                                                        sprText.Text = Strings.GetStringFormat("HEALTH", 100);
                                                        sprText.SetColor(Color.white);
                                                        break;
                                                    case SecondStar.Multikill:
                                                        sprText.Text = Strings.GetString("FAILED");
                                                        sprText.SetColor(Color.red);
                                                        break;
                                                    case SecondStar.Rifle:
                                                        sprText.Text = Strings.GetString("FAILED");
                                                        sprText.SetColor(Color.red);
                                                        break;
                                                    case SecondStar.Machinegun:
                                                        sprText.Text = Strings.GetString("FAILED");
                                                        sprText.SetColor(Color.red);
                                                        break;
                                                    case SecondStar.Mine:
                                                        sprText.Text = Strings.GetString("FAILED");
                                                        sprText.SetColor(Color.red);
                                                        break;
                                                    case SecondStar.Grenade:
                                                        sprText.Text = Strings.GetStringFormat("X BY GRENADES", 0);
                                                        sprText.SetColor(Color.red);
                                                        break;
                                                    case SecondStar.Bazooka:
                                                        sprText.Text = Strings.GetStringFormat("X BY BAZOOKA", 0);
                                                        sprText.SetColor(Color.red);
                                                        break;
                                                }
                                                Utils.InitSpriteTextColor(star.transform, "info", FalseGray);
                                                
                                                Destroy(plus.gameObject);
                                                Destroy(scImg.gameObject);    
                                            }
                                        }
                                    }
                                break;

                                case 3:
                                    // Example: MaxTimeForThirdStar 125 gives 2 minutes and 5
                                    // seconds, shown as TARGET TIME 02:05. Parts above 9 get no
                                    // leading zero, so 600 shows 10:00. Seconds use the int cast
                                    // before %, and minutes truncate the float division.
                                    var seconds = ((int)_levelInfo.MaxTimeForThirdStar % 60);
                                    var minutes = ((int)(_levelInfo.MaxTimeForThirdStar / 60.0f));
                                    var missionTime = string.Format("{0} {1}:{2}", 
                                                                    Strings.GetString("TARGET TIME"), 
                                                                    (minutes > 9) ? string.Empty + minutes : "0" + minutes, 
                                                                    (seconds > 9) ? string.Empty + seconds : "0" + seconds);
                                    Utils.InitSpriteText(star.transform, "info", missionTime);
                                    if (_lastLevelProgression != null && _lastLevelProgression.TrdStar)
                                    {
                                        star.SetControlState(UIButton.CONTROL_STATE.NORMAL);
                                        Utils.InitSpriteTextColor(star.transform, "info", TrueGray);
                                        sprText.Text = Strings.GetString("RECIEVED");
                                        sprText.SetColor(TrueGray);
                                        Destroy(plus.gameObject);
                                        Destroy(scImg.gameObject);
                                    }
                                    else
                                    {
                                        star.SetControlState(UIButton.CONTROL_STATE.DISABLED);
                                        if ((descriptor.playerWin == false))
                                        {
                                            sprText.Text = Strings.GetString("FAILED");
                                            sprText.SetColor(Color.red);
                                            Utils.InitSpriteTextColor(star.transform, "info", FalseGray);
                                            Destroy(plus.gameObject);
                                            Destroy(scImg.gameObject);
                                        }
                                        else
                                        {
                                            // Earned in this run: the same reward layout as the
                                            // other two stars.
                                            if (_progress.TrdStar)
                                            {
                                                Utils.InitSpriteTextColor(star.transform, "info", TrueGray);
                                                                                                
                                                var reward = (int)_levelInfo.XPSCPerStar;
                                                var amountGrenades = 1;
                                                
                                                sprText.Text = string.Format("{0}", Utils.GetMoneyString(reward));
                                                
                                                var globalScale = sprText.characterSize;
                                                var amt = 0.0f;
                                                
                                                if (amountGrenades != 0)
                                                {
                                                    for (int j = 0; j < amountGrenades; j++)
                                                    {
                                                        var gamObj = Utils.LoadAndInstantiateAssetByPath(REWARDGRENADES);
                                                        gamObj.transform.parent = grenades;
                                                        var rifle = gamObj.GetComponentInChildren<SimpleSpriteAutoSized>();
                                                        gamObj.transform.localScale = new Vector3(1f, 1f, 1f) / (rifle.height / globalScale);
                                                        amt = rifle.width / ((rifle.height / globalScale) * 2);
                                                        gamObj.transform.localPosition = Vector3.right * ((amt / 2) + (j * amt));
                                                        
                                                        rifle.gameObject.layer = Const.GUILayer;
                                                    }
                                                }
                                                
                                                var temp = 0f;
                                                if (amountGrenades != 0)
                                                {
                                                    grenades.transform.localPosition = Vector3.right * temp;
                                                    temp += (amountGrenades * amt);
                                                    temp += 4 + SPACING + (plus.TotalWidth / 2.0f);
                                                    plus.transform.localPosition = Vector3.right * temp;                                    
                                                    temp += 4 + SPACING + (plus.TotalWidth / 2.0f);
                                                }
                                                else
                                                {
                                                    Destroy(plus.gameObject);
                                                }
                                                
                                                temp += scImg.width / 2.0f;
                                                scImg.transform.localPosition = Vector3.right * temp;
                                                                                    
                                                temp += (scImg.width / 2.0f) + SPACING + (sprText.TotalWidth / 2.0f);
                                                sprText.transform.localPosition = Vector3.right * temp;

                                                offsetStar.localPosition = new Vector3(-temp / 2, offsetStar.localPosition.y, offsetStar.localPosition.z);
                                            }
                                            else
                                            {
                                                // Missed on a win. The row starts at MISSION TIME
                                                // 00:00, and IncrementTime counts it up to the real
                                                // gameplay time later.
                                                Utils.InitSpriteTextColor(star.transform, "info", FalseGray);
                                                missionTime = string.Format("{0} 00:00", Strings.GetString("MISSION TIME"));
                                                sprText.Text = missionTime;
                                                sprText.SetColor(FalseGray);
                                                
                                                Destroy(plus.gameObject);
                                                Destroy(scImg.gameObject);
                                            }
                                        }
                                    }
                                break;
                            }   
                        }
                    }
               	}                
                // -------------------------END CREATE STARS-------------------------
                if (_spyOffset != null)
                {
                    // Destroying the title's parent removes the whole spy section, not only its
                    // title.
                    Destroy(_spyOffset.transform.parent.gameObject);
                }
            }
            else
            {
                if (_starsOffset != null)
                {
                    // With a spy, the whole Objectives block (the parent of Stars) and the
                    // per-star reward rows are removed.
                    Destroy(_starsOffset.parent.gameObject);
                }
                if (_reward != null)
                {
                    Destroy(_reward.gameObject);
                }                
            }         
            
            // The spy and total-reward sections are filled only on a win. A loss removes the
            // victory line and total row instead.
            if (_popupDescriptor.playerWin)
            {
                if (WinLoseProcessor.FindSpy)
                {
                    // Shown only when the upsell setting is on. One of the two child icons,
                    // Icon/Spy or Icon/SuperSpy, is hidden so the kind of spy found stays visible,
                    // and the popup background is darkened.
                    if (SylerenQualityRenderSettings.UpsellEnabled)
                    {
                        GameObject objSpy = Utils.LoadAndInstantiateAssetByPath("Assets/Resources/GUI/Prefabs/Icons/SpyIcons.prefab");
                        objSpy.transform.parent = _spyOffset.parent;
                        objSpy.transform.localPosition = Vector3.zero;
                                            
                        if (!WinLoseProcessor.FindSuperSpy)
                        {
                            var supSpy = objSpy.transform.FindChild("Icon/SuperSpy");
                            supSpy.gameObject.SetActive(false);
                        }
                        else
                        {
                            var spy = objSpy.transform.FindChild("Icon/Spy");
                            spy.gameObject.SetActive(false);
                        }
                        _mainPopup.DoBlackColorForBacground();
                    }
                    
                    // The message text depends only on whether the super spy was found.
                    var sprText = Utils.FindComponent<SpriteText>(_spyOffset.parent, "SpyText");
                    if (sprText != null)
                    {
                        if (WinLoseProcessor.FindSuperSpy)
                        {
                            sprText.Text = Strings.GetString("Axis Super Spy Is Down! Good Work Solider!");                            
                        }
                        else
                        {
                            sprText.Text = Strings.GetString("Axis SPY Is Down! Next time find that SUPER SPY!");
                        }
                    }
                    
                    var offsetSpyReward = _spyOffset.transform.parent.
                        FindChild(string.Format("Rewards"));
                    var amountText = Utils.FindComponent<SpriteText>(offsetSpyReward, "AxText");
                    var coin = Utils.FindComponent<PackedSprite>(offsetSpyReward, "AxIcon");
                    // The spy reward line is kept only when both its icon and text exist and the
                    // spy reward is positive. Otherwise the Rewards child is destroyed.
                    if (coin != null && amountText != null && WinLoseProcessor.RewardSpyAxis > 0)
                    {   
                        amountText.Text = string.Format("{0}", WinLoseProcessor.RewardSpyAxis);
                        
                        // Centring example: coin width 20 and text width 30 give a total of 52.
                        // The coin centre is 10-26 = -16 and the text centre is 10+10+2+15-26 =
                        // 11. The pair spans -26 to 26 with a gap of SPACING between them.
                        var widthTotal = coin.width + amountText.TotalWidth + SPACING;
                        
                        float tempPosX = 0;
                        tempPosX += coin.width / 2.0f;
                        coin.transform.localPosition = Vector3.right * (tempPosX - widthTotal / 2.0f);
                                            
                        tempPosX += coin.width / 2.0f +  SPACING;
                        tempPosX += amountText.TotalWidth / 2.0f;
                        amountText.transform.localPosition = Vector3.right * (tempPosX - widthTotal / 2.0f);
                    }
                    else
                    {
                        if (offsetSpyReward != null) Destroy(offsetSpyReward.gameObject);
                    }
                    
                    var offsetSuperText = _spyOffset.transform.parent.FindChild("SuperSpyText");
                    // The super-spy text is kept only when the super spy was found.
                    if (offsetSuperText != null && !WinLoseProcessor.FindSuperSpy)
                    {
                        Destroy(offsetSuperText.gameObject);
                    }
                    
                    SpriteText textScale = _spyOffset.GetComponent<SpriteText>();
                    if (textScale != null)
                    {
                        string text = string.Empty;
                        // The wait message depends on whether this was the last spy mission of the
                        // day. TextScale is then asked to refit the title to the new text.
                        if (SpyMissionHelper.LastSpyMissionToday())
                        {
                            text = Strings.GetString("WE EXPECT TO HAVE MORE INTEL TOMORROW, COME BACK THEN.");
                        }
                        else
                        {
                            text = Strings.GetString("WE EXPECT TO HAVE MORE INTEL IN AN HOUR, COME BACK THEN.");
                        }
                        textScale.Text = text;
                        textScale.GetComponent<TextScale>().Scale();
                    }
                }
                
                //--------------------------MAIN REWARD------------------------------
                
                var grenadesOffset = Utils.FindTransform(_totalReward, "Grenades");                                
                // The total row uses fixed children of TotalReward: slots total1 to total10 and
                // three currency images. Each lookup calls GetComponent on the result directly, so
                // every one of these children is expected to exist.
                var medkitsOffoet = Utils.FindTransform(_totalReward, "Medkits");
                var totalSpriteText = Utils.FindTransform(_totalReward, "total1").GetComponent<SpriteText>();
                var sprText1 = Utils.FindTransform(_totalReward, "total2").GetComponent<SpriteText>();  
                var sprText2 = Utils.FindTransform(_totalReward, "total3").GetComponent<SpriteText>();  
                var sprText3 = Utils.FindTransform(_totalReward, "total4").GetComponent<SpriteText>();  
                var sprText4 = Utils.FindTransform(_totalReward, "total5").GetComponent<SpriteText>();  
                var sprText5 = Utils.FindTransform(_totalReward, "total6").GetComponent<SpriteText>();  
                var sprText6 = Utils.FindTransform(_totalReward, "total7").GetComponent<SpriteText>();  
                var sprText7 = Utils.FindTransform(_totalReward, "total8").GetComponent<SpriteText>();  
                var sprText8 = Utils.FindTransform(_totalReward, "total9").GetComponent<SpriteText>();  
                var sprText9 = Utils.FindTransform(_totalReward, "total10").GetComponent<SpriteText>(); 
                var scImg1 = Utils.FindTransform(_totalReward, "ScImage").GetComponent<PackedSprite>();
                var scImg2 = Utils.FindTransform(_totalReward, "HcImage").GetComponent<PackedSprite>();
                var scImg3 = Utils.FindTransform(_totalReward, "AxImage").GetComponent<PackedSprite>();
                
                var textTotal = string.Empty;
                var textAmount1 = string.Empty;
                var textPlus1 = string.Empty;
                var textAmount2 = string.Empty;
                var textPlus2 = string.Empty;
                var textAmount3 = string.Empty;
                var textPlus3 = string.Empty;
                var textXp = string.Empty;
                var textCountGrenades = string.Empty;                
                var textCountMedkits = string.Empty;

                textTotal = Strings.GetString("TOTAL REWARD");
                totalSpriteText.Text = textTotal;
                
                // Each currency group appears only when its amount is positive. Otherwise its
                // amount, plus sign and image are destroyed, and the image variable is nulled so
                // the layout below skips that image.
                if (WinLoseProcessor.RewardSoftCurrency > 0)
                {
                    textAmount1 = string.Format("{0}", Utils.GetMoneyString(WinLoseProcessor.RewardSoftCurrency));
                    textPlus1 = "+";
                    sprText1.Text = textAmount1;
                    sprText2.Text = textPlus1;
                }
                else
                {
                    Destroy(sprText1.gameObject);
                    Destroy(sprText2.gameObject);
                    Destroy(scImg1.gameObject);
                    scImg1 = null;
                }
                
                if (WinLoseProcessor.RewardHardCurrency > 0)
                {
                    textAmount2 = string.Format("{0}", Utils.GetMoneyString(WinLoseProcessor.RewardHardCurrency));
                    textPlus2 = "+";                    
                    sprText3.Text = textAmount2;
                    sprText4.Text = textPlus2;
                }
                else
                {
                    Destroy(sprText3.gameObject);
                    Destroy(sprText4.gameObject);
                    Destroy(scImg2.gameObject);
                    scImg2 = null;
                }

                // The third currency group shows the spy reward and the axis currency reward added
                // together.
                if (WinLoseProcessor.RewardSpyAxis + WinLoseProcessor.RewardAxisCurrency > 0)
                {
                    textAmount3 = string.Format("{0}", Utils.GetMoneyString(WinLoseProcessor.RewardSpyAxis + WinLoseProcessor.RewardAxisCurrency));
                    textPlus3 = "+";
                    sprText5.Text = textAmount3;
                    sprText6.Text = textPlus3;
                }
                else
                {
                    Destroy(sprText5.gameObject);
                    Destroy(sprText6.gameObject);
                    Destroy(scImg3.gameObject);
                    scImg3 = null;
                }
                
                // RewardXP is truncated to int before the check and the formatting, so an XP
                // reward of 0.9 removes the XP text.
                if ((int)WinLoseProcessor.RewardXP > 0)
                {
                    textXp = string.Format("{0} {1}", 
                                           Utils.GetMoneyString((int)WinLoseProcessor.RewardXP), 
                                           Strings.GetString("XP"));   
                    sprText7.Text = textXp;
                }
                else
                {
                    Destroy(sprText7.gameObject);
                }
                
                // Grenade and medkit counts use != 0 rather than > 0, and are written as counts
                // such as "+3x".
                if (WinLoseProcessor.RewardGrenades != 0)
                {
                    textCountGrenades = string.Format("+{0}x", WinLoseProcessor.RewardGrenades);   
                    sprText8.Text = textCountGrenades;
                }
                else
                {
                    Destroy(sprText8.gameObject);
                }
                
                if (WinLoseProcessor.RewardMedkits != 0)
                {
                    textCountMedkits = string.Format("+{0}x", WinLoseProcessor.RewardMedkits);
                    sprText9.Text = textCountMedkits;
                }
                else
                {
                    Destroy(sprText9.gameObject);
                }

                // Every icon in the total row is scaled to the character size of total2, the
                // soft-currency amount text.
                var globalScale = sprText1.characterSize;                                                
                var amountOne = 0.0f;
                const float onePixelOffset = 1f;
                if (WinLoseProcessor.RewardGrenades != 0)
                {
                    var gamObj = Utils.LoadAndInstantiateAssetByPath(REWARDGRENADES);
                    gamObj.transform.parent = grenadesOffset;
                    var sprite = gamObj.GetComponentInChildren<SimpleSpriteAutoSized>();
					gamObj.transform.localScale = new Vector3(onePixelOffset, onePixelOffset, onePixelOffset) / (sprite.height / globalScale);
                    // As in the star rows, amountOne is half of the grenade's scaled width. The
                    // medkit's amountTwo below is its full scaled width.
                    amountOne = sprite.width / ((sprite.height / globalScale) * 2);
                    gamObj.transform.localPosition = Vector3.right * (amountOne / 2);
                    
                    sprite.gameObject.layer = Const.GUILayer;
                }
                var amountTwo = 0.0f;
                if (WinLoseProcessor.RewardMedkits != 0)
                {
                    var gamObj = Utils.LoadAndInstantiateAssetByPath(REWARDMEDKITS);
                    gamObj.transform.parent = medkitsOffoet;
                    var sprite = gamObj.GetComponentInChildren<SimpleSpriteAutoSized>();
					gamObj.transform.localScale = new Vector3(onePixelOffset, onePixelOffset, onePixelOffset) / (sprite.height / globalScale);
                    amountTwo = sprite.width / ((sprite.height / globalScale));
                    gamObj.transform.localPosition = Vector3.right * (amountTwo / 2);
                    
                    sprite.gameObject.layer = Const.GUILayer;
                }
                // The title sits at 0, and temp then advances by its width plus 6. Images advance
                // temp by half their width before placement and half plus SPACING after it. Texts
                // advance it by their full TotalWidth. Example: title width 100 gives temp 106. A
                // 20-wide soft-currency image is placed at 106+10+2 = 118, leaving temp at 130.
                var temp = 0f;                                
                
                totalSpriteText.transform.localPosition = Vector3.right * temp;
                temp += totalSpriteText.TotalWidth + 6f;
                
                if (scImg1 != null)
                {
                    temp += scImg1.width / 2.0f + SPACING;                                
                    scImg1.transform.localPosition = Vector3.right * temp;
                    temp += (scImg1.width / 2.0f) + SPACING;
                }  
                
                if (sprText1 != null)
                {
                    sprText1.transform.localPosition = Vector3.right * temp;
                    temp += sprText1.TotalWidth;
                }
                
                if (sprText2 != null)
                {
                    sprText2.transform.localPosition = Vector3.right * temp;
                    temp += sprText2.TotalWidth;
                }
                
                if (scImg2 != null)
                {
                    temp += scImg2.width / 2.0f;
                    scImg2.transform.localPosition = Vector3.right * temp;                                
                    temp += scImg2.width / 2.0f + SPACING;
                }            
                
                if (sprText3 != null)
                {
                    sprText3.transform.localPosition = Vector3.right * temp;
                    temp += sprText3.TotalWidth;
                }
                
                if (sprText4 != null)
                {
                    sprText4.transform.localPosition = Vector3.right * temp;
                    temp += sprText4.TotalWidth;
                }
                
                if (scImg3 != null)
                {
                    temp += scImg3.width / 2.0f;
                    scImg3.transform.localPosition = Vector3.right * temp;                                
                    temp += scImg3.width / 2.0f + SPACING;
                }
                
                if (sprText5 != null)
                {
                    sprText5.transform.localPosition = Vector3.right * temp;
                    temp += sprText5.TotalWidth;
                }
                
                if (sprText6 != null)
                {
                    sprText6.transform.localPosition = Vector3.right * temp;
                    temp += sprText6.TotalWidth;
                }
                
                if (sprText7 != null)
                {
                    sprText7.transform.localPosition = Vector3.right * temp;
                    temp += sprText7.TotalWidth;
                }
                
                if (sprText8 != null)
                {
                    sprText8.transform.localPosition = Vector3.right * temp;
                    temp += sprText8.TotalWidth;
                }
                
                if (WinLoseProcessor.RewardGrenades != 0)
                {
                    temp += SPACING;
                    // The grenade icon starts SPACING after the grenade count and advances temp by
                    // amountOne.
                    grenadesOffset.transform.localPosition = Vector3.right * temp;
                    temp += amountOne;
                }
                
                if (sprText9 != null)
                {
                    sprText9.transform.localPosition = Vector3.right * temp;    
                    temp += sprText9.TotalWidth;
                }
                
                if (WinLoseProcessor.RewardMedkits != 0)
                {
                    // The medkit icon is placed SPACING to the left of where the medkit count
                    // ends, then temp advances by its full width.
                    temp -= SPACING;
                    medkitsOffoet.transform.localPosition = Vector3.right * temp;
                    temp += amountTwo;
                }
                
                // Centring: the row moves left by half the final offset, as with the star rows.
                _totalReward.localPosition = 
                    new Vector3(-temp / 2, _totalReward.localPosition.y, _totalReward.localPosition.z);
            }
            else
            {
                // On a loss there is no total row, and the line above it is removed too.
                Destroy(Utils.FindTransform(_default, "VictoryLine").gameObject);
                Destroy(_totalReward.gameObject);
            }
            
            
            // The section headings are set on both win and loss. With a spy, the Objectives block
            // has already been destroyed.
            Utils.InitSpriteText(_default.FindChild("Objectives"), "TitleReward", Strings.GetString("OBJECTIVES:"));
            Utils.InitSpriteText(_default.FindChild("Rewards"), "TitleReward", Strings.GetString("REWARDS:"));
        }
        else
        {
            // Outside campaign mode the restart button joins controller navigation, and the
            // campaign layout is removed.
            elements.Add(new StringControlledElement(restartButton.name, restartButton));
            _mainPopup = PopupManager.CreatePopupWindow(string.Empty, gameObject, true);
            
            Destroy(_default.gameObject);
                        
            // The survival reward box shows the cash prefab at IconOffset, moved to the GUI layer
            // so it renders with the popup, and the soft-currency reward as money.
            var box = Utils.FindTransform(_survival, "Rewards");
            if (box != null)
            {
                GameObject cash = Utils.LoadAndInstantiateAssetByPath(REWARDCASH);
                cash.transform.parent = Utils.FindTransform(box, "IconOffset");
                cash.transform.localPosition = Vector3.zero;
                Utils.SetLayerToRenderers(cash.gameObject, Const.GUILayer);
                
                var credType = Utils.FindTransform(box, "AmountCount").GetComponent<SpriteText>();
                credType.Text = Utils.GetMoneyString(WinLoseProcessor.RewardSoftCurrency);
            }
            
            if (_titleOffsetSurvival != null)
            {
                var arcadeScore = PlayerRoot.Instance.gameObject.GetComponent<ArcadeScore>();
                if (arcadeScore != null)
                {
                    var score = arcadeScore.GetArcadeScore();
                    // Only a strictly higher score is a new best. With a stored best of 5000, a
                    // score of 5000 shows YOUR SCORE and removes the arrow, while 5001 shows NEW
                    // HIGH SCORE and is stored in PlayerData at once.
                    if (score <= Singleton.PlayerData.ArcadeScore)
                    {
                        Utils.InitSpriteText(_titleOffsetSurvival, "Text", Strings.GetString("YOUR SCORE"));
                        var highScoreArrowImageOffset = Utils.FindTransform(_titleOffsetSurvival, "HighScoreArrowImage");
                        if (highScoreArrowImageOffset != null)
                        {
                            Destroy(highScoreArrowImageOffset.gameObject);
                        }
                        isNewHighScore = false;
                    }
                    else
                    {
                        Utils.InitSpriteText(_titleOffsetSurvival, "Text", Strings.GetString("NEW HIGH SCORE"));
                        Singleton.PlayerData.ArcadeScore = score;
                        isNewHighScore = true;
                    }
                    Utils.InitSpriteText(_titleOffsetSurvival, "Value", Utils.GetMoneyString(score));
                    var tierPoints = arcadeScore.GetTiersPoints();
                    // The tier points line is filled only when tier points are positive. Otherwise
                    // it keeps its prefab text.
                    if (tierPoints > 0)
                    {
                        Utils.InitSpriteText(_survival, "TiersPoints/Text", Strings.GetString("POINTS"));
                        Utils.InitSpriteText(_survival, "TiersPoints/Value", Utils.GetMoneyString(tierPoints));
                    }
                    
                    GameAnalytics.EndlessMissionEnded(score, GameStatistic.GetValueInt("wave_count"), isNewHighScore);
                }
                
                // If the player object carries both score components, this block runs second. Its
                // title text, value and isNewHighScore then replace the arcade ones, and the
                // analytics event is sent twice.
                var survivalScore = PlayerRoot.Instance.gameObject.GetComponent<SurvivalScore>();
                if (survivalScore != null)
                {
                    var score = survivalScore.GetSurvivalScore();
                    if (score <= Singleton.PlayerData.SurvivalScore)
                    {
                        Utils.InitSpriteText(_titleOffsetSurvival, "Text", Strings.GetString("YOUR SCORE"));
                        var highScoreArrowImageOffset = Utils.FindTransform(_titleOffsetSurvival, "HighScoreArrowImage");
                        if (highScoreArrowImageOffset != null)
                        {
                            Destroy(highScoreArrowImageOffset.gameObject);
                        }
                        isNewHighScore = false;
                    }
                    else
                    {
                        Utils.InitSpriteText(_titleOffsetSurvival, "Text", Strings.GetString("NEW HIGH SCORE"));
                        Singleton.PlayerData.SurvivalScore = score;
                        isNewHighScore = true;
                    }
                    Utils.InitSpriteText(_titleOffsetSurvival, "Value", Utils.GetMoneyString(score));
					
					
					GameAnalytics.EndlessMissionEnded(score, GameStatistic.GetValueInt("wave_count"), isNewHighScore);
                }
            }
            
            var titleSurvival = Utils.FindTransform(_survival, "Title");
            // XP is truncated to int and shown in the survival title as money followed by XP.
            Utils.InitSpriteText(titleSurvival, "Value", string.Format("{0} XP", Utils.GetMoneyString((int)WinLoseProcessor.RewardXP)));
        }
        
        // In every mode the popup loses its close button and currency display, so Continue and
        // Restart are the only ways out.
        _mainPopup.RemoveCloseButton();
        _mainPopup.RemoveCurrency();

        // Only the air-plane popup in arcade mode fills the statistic rows. Every other
        // combination leaves those texts as the prefab has them.
        switch (_popupDescriptor.type)
        {
            case PopupType.PopupDefault:               
                break;

            case PopupType.PopupAirPlane:
                var firstKilled = GameStatistic.GetValueInt("killed_bombers");
                var firstAll = GameStatistic.GetValueInt("all_bombers");
                var secondKilled = GameStatistic.GetValueInt("killed_fighters");
                var secondAll = GameStatistic.GetValueInt("all_fighters");
                var therdKilled = GameStatistic.GetValueInt("killed_paratroops");
                var therdAll = GameStatistic.GetValueInt("all_paratroops");
                if (GameplayRoot.GameplayType == EGamePlayType.GAMEPLAY_ARCADE)
                {
                    // The statistic slots keep their prefab names but get new labels here. For
                    // example, MissionTime shows BOMBERS as killed over total, such as "3 / 10",
                    // and VehiclesDestroy shows the leaderboard place.
                    Utils.InitSpriteText(_survival, 
                                         "Statistic/AlliesLost/Value", 
                                         WinLoseProcessor.EndConditionDied ? Strings.GetString("DIED") : Strings.GetString("PLANES SKIPPED"));
                    Utils.InitSpriteText(_survival, 
                                         "Statistic/AlliesLost/Text", 
                                         Strings.GetString("CONDITION"));
                    Utils.InitSpriteText(_survival, 
                                         "Statistic/TargetTime/Value", 
                                         string.Format("{0}", GameStatistic.GetValueInt("wave_count")));
                    Utils.InitSpriteText(_survival, 
                                         "Statistic/TargetTime/Text", 
                                         Strings.GetString("WAVES COMPLETED"));
                    Utils.InitSpriteText(_survival, 
                                         "Statistic/MissionTime/Value", 
                                         string.Format("{0} / {1}", firstKilled, firstAll));
                    Utils.InitSpriteText(_survival, 
                                         "Statistic/MissionTime/Text", 
                                         Strings.GetString("BOMBERS"));
                    Utils.InitSpriteText(_survival, 
                                         "Statistic/EnemyKill/Value", 
                                         string.Format("{0} / {1}", secondKilled, secondAll));
                    Utils.InitSpriteText(_survival, 
                                         "Statistic/EnemyKill/Text", 
                                         Strings.GetString("FIGHTERS"));
                    Utils.InitSpriteText(_survival, 
                                         "Statistic/HeadShots/Value", 
                                         string.Format("{0} / {1}", therdKilled, therdAll));
                    Utils.InitSpriteText(_survival, 
                                         "Statistic/HeadShots/Text", 
                                         Strings.GetString("PARATROOPS"));
                    Utils.InitSpriteText(_survival, 
                                         "Statistic/VehiclesDestroy/Text", 
                                         Strings.GetString("LEADERBOARD PLACE:"));
                    // The place text is "1" in yellow on a new high score, and "2" otherwise.
                    if (isNewHighScore)
                    {
                        Utils.InitSpriteText(_survival, "Statistic/VehiclesDestroy/Value", "1");
                        Utils.InitSpriteTextColor(_survival, "Statistic/VehiclesDestroy/Value", Color.yellow);
                        Utils.InitSpriteTextColor(_survival, "Statistic/VehiclesDestroy/Text", Color.yellow);
                    }
                    else
                    {
                        Utils.InitSpriteText(_survival, "Statistic/VehiclesDestroy/Value", "2");
                    }
                    
                }
                break;
        }

        //-----------------START INCREMENT DIGITAL-----------------
        if (GameplayRoot.GameplayType == EGamePlayType.GAMEPLAY_CAMPAIGN && _popupDescriptor.playerWin && !WinLoseProcessor.FindSpy)
        {
            // Runs only for a campaign win without a spy. startTime accumulates seconds so the
            // steps play one after another. A newly earned star takes 1 second, a second-star
            // counter 1 second, and a missed third star 2 seconds. Example: first star earned,
            // second missed on health, third earned: star 1 flies at 0, the health counter runs
            // from 1 to 2, star 3 flies at 2.
            float time = 1f;
            float startTime = 0f;
            float delayTime = 0f;
        
            // Only stars not held before this run are animated. A star held earlier keeps its
            // RECIEVED row and gets no fly-in.
            if (_lastLevelProgression == null || !_lastLevelProgression.FstStar)
            {
                if (_progress != null && _progress.FstStar)
                {                
                    // Both transforms point at the same star button. InitAndStart receives the
                    // start delay in seconds.
                    var tempStar = Utils.LoadAndInstantiateAssetByPath(STARFLY).GetComponent<CreateAnimationForStar>();
                    tempStar.Transform1 = Utils.FindTransform(_starsOffset, "Star1");
                    tempStar.Transform2 = Utils.FindTransform(_starsOffset, "Star1");
                    tempStar.TimeOfAnimation = time;
                    tempStar.NumberStar = 1;
                    tempStar.InitAndStart(startTime);
                    startTime += time;
                }
            }
            
            if (_lastLevelProgression == null || !_lastLevelProgression.SndStar)
            {
                if (_progress != null && _progress.SndStar)
                {
                    var tempStar = Utils.LoadAndInstantiateAssetByPath(STARFLY).GetComponent<CreateAnimationForStar>();
                    tempStar.TimeOfAnimation = time;
                    delayTime = 0f;
                    tempStar.Transform1 = Utils.FindTransform(_starsOffset, "Star2");
                    tempStar.Transform2 = Utils.FindTransform(_starsOffset, "Star2");
                    tempStar.NumberStar = 2;
                    tempStar.InitAndStart(startTime + delayTime);
                    startTime += time + delayTime;
                }
                else
                {
                    // The relative delay is turned into an absolute realtimeSinceStartup value,
                    // which IncrementTime waits for. realtimeSinceStartup does not depend on
                    // Time.timeScale.
                    float timeDelayLocal = Time.realtimeSinceStartup + startTime;
                    int startValue = 0;
                    int endValue = 0;
                    int minValue = 0;                
                    string missionText = string.Empty;
                    
                    bool callCoroutine = false;
                    // Only headshot, health, grenade and bazooka counters animate. The other types
                    // leave callCoroutine false and add no time. int.Parse throws if
                    // ValueForSndStar is not an integer.
                    switch (_levelInfo.SndStar)
                    {
                        case SecondStar.Headshot:
                                callCoroutine = true;
                                endValue = GameStatistic.GetValueInt("killed_human_enemies_headshots");
                                minValue = int.Parse(_levelInfo.ValueForSndStar);  
                                missionText = Strings.GetString("HEADSHOTS");                         
                        break;
                        
                        case SecondStar.Health:
                                callCoroutine = true;
                                // Health is a truncated percentage, so 0.456 gives 45. The counter
                                // then runs down from 100 toward it.
                                endValue = (int)(PlayerRoot.HealthPercentage * 100);
                                minValue = int.Parse(_levelInfo.ValueForSndStar);
                                startValue = 100;
                                missionText = Strings.GetString("HEALTH"); 
                        break;                 
                        
                        case SecondStar.Multikill:
                        break;
                        
                        case SecondStar.Rifle:
                        break;
                        
                        case SecondStar.Machinegun:
                        break;
                        
                        case SecondStar.Mine:
                        break;
                        
                        case SecondStar.Grenade:
                                callCoroutine = true;
                                endValue = GameStatistic.GetValueInt("killed_with_grenade");
                                minValue = int.Parse(_levelInfo.ValueForSndStar);  
                                missionText = Strings.GetString("X BY GRENADES");                         
                        break;
                        
                        case SecondStar.Bazooka:
                                callCoroutine = true;
                                endValue = GameStatistic.GetValueInt("killed_with_rocketlauncher");
                                minValue = int.Parse(_levelInfo.ValueForSndStar);  
                                missionText = Strings.GetString("X BY BAZOOKA");                         
                        break;
                    }
                    
                    // No coroutine when the value would not change, such as health still at 100,
                    // so the text from the star setup stays. Inside this branch callCoroutine is
                    // true, so the ternary always passes 1 second.
                    if (callCoroutine && startValue != endValue)
                    {
                        StartCoroutine(IncrementTime(callCoroutine ? 1f : 0f,
                                                     endValue,
                                                     minValue,
                                                     _reward,
                                                     "Info2/Text",
                                                     missionText,
                                                     timeDelayLocal,
                                                     false,
                                                     startValue));
                    }
                    
                    startTime += callCoroutine ? 1f : 0f;
                }
            }
            
            if (_lastLevelProgression == null || !_lastLevelProgression.TrdStar)
            {
                if (_progress != null && _progress.TrdStar)
                {
                    var tempStar = Utils.LoadAndInstantiateAssetByPath(STARFLY).GetComponent<CreateAnimationForStar>();
                    tempStar.Transform1 = Utils.FindTransform(_starsOffset, "Star3");
                    tempStar.Transform2 = Utils.FindTransform(_starsOffset, "Star3");
                    tempStar.TimeOfAnimation = time;
                    tempStar.NumberStar = 3;
                    delayTime = 0f;
                    tempStar.InitAndStart(startTime + delayTime);
                    startTime += time + delayTime;
                }
                else
                {
                    float timeDelayLocal = Time.realtimeSinceStartup + startTime;
                    
                    delayTime = 2f;
                    // The third-star timer counts from 0 up to GameplayTime seconds over 2
                    // seconds, with MaxTimeForThirdStar as the limit for its colour.
                    StartCoroutine(IncrementTime(delayTime,
                                                 (int)GameplayRoot.GameplayTime,
                                                 (int)_levelInfo.MaxTimeForThirdStar,
                                                 _reward,
                                                 "Info3/Text",
                                                 Strings.GetString("MISSION TIME"),
                                                 timeDelayLocal,
                                                 true,
                                                 0));
                    startTime += delayTime;
                }
            }
        }
        
        // These three totals are cleared after the popup has shown them, so any later read sees
        // zero.
        WinLoseProcessor.RewardXP = 0;
        WinLoseProcessor.RewardSoftCurrency = 0;
        WinLoseProcessor.RewardGrenades = 0;
        
        //-------------------END INCREMENT DIGITAL-----------------
        
        List<BaseControlledElement> controlledElements = 
            ControllerManager.ParseListToControlledElements(elements, _mappingInfo);
        
        // Elements are added to the popup only when parsing returned a non-empty list.
        if (controlledElements != null && controlledElements.Count > 0)
        {
            _mainPopup.ControlledElements.AddRange(controlledElements);
        }
    }
    #endregion
    
    
    /// <summary>
    /// Set the given star external view.
    /// </summary>
    /// <param name='numberStar'>
    /// The number of star.
    /// </param>
    public void SetStarState(int numberStar)
    {
        // Values above 3 are ignored. Otherwise the button named Star{n} is looked up anywhere
        // under this popup and set to normal state.
        if (numberStar <= 3)
        {
            var star = Utils.FindTransform(transform, string.Format("Star{0}", numberStar)).
                GetComponent<UIButton>();
            star.SetControlState(UIButton.CONTROL_STATE.NORMAL);        
        }
    }
    
    /// <summary>
    /// Coroutine for animating the objective value from start to end.
    /// </summary>       
    private IEnumerator IncrementTime(float longTime,
                                      int endValue,
                                      int minValue,
                                      Transform offsetTransform,
                                      string text,
                                      string mainText,
                                      float timeDelay,
                                      bool isTime,
                                      int startValue)
    {
        // First waits, frame by frame, until realtime reaches timeDelay. It then interpolates
        // linearly from startValue to endValue over longTime seconds, rewriting the text every
        // frame, and finally writes the exact end value. Example: start 0, end 90, longTime 2
        // shows 45 after one second.
        while(Time.realtimeSinceStartup < timeDelay)
        {
            yield return null;
        }
        var seconds = 0;
        // An end value of 0 skips the animation, leaving only the final write below.
        if (endValue != 0)
        {
            while(Time.realtimeSinceStartup < (timeDelay + longTime))
            {
                // Reduces to realtime minus timeDelay, the seconds passed since the counter
                // started.
                float timePassed = longTime - (timeDelay + longTime - Time.realtimeSinceStartup);
                
                var tempValue = startValue + (timePassed / longTime) * (endValue - startValue);
                // Time mode writes minutes without padding and seconds padded to two digits. The
                // text is red while the value is above minValue. Example: 150 with a limit of 120
                // shows MISSION TIME 2:30 in red.
                if (isTime)
                {
                    seconds = ((int)tempValue % 60);
                    Utils.InitSpriteText(
                                         offsetTransform, 
                                         text, 
                                         string.Format("{0} {1}:{2}", 
                                                       mainText, 
                                                       (int)tempValue / 60, (seconds > 9) ? string.Empty + seconds : "0" + seconds));
                    
                    if (tempValue > minValue)
                    {
                        Utils.InitSpriteTextColor(offsetTransform, text, Color.red);
                    }
                    else
                    {
                        Utils.InitSpriteTextColor(offsetTransform, text, Color.white);
                    }
                }
                else
                {
                    // Count mode uses mainText as a format string for the value, in red while
                    // below minValue. Example: minimum 5 and a count going from 0 to 8 stay red
                    // until the shown value reaches 5.
                    Utils.InitSpriteText(offsetTransform, text, string.Format(mainText, (int)tempValue));
                    if (tempValue < minValue)
                    {
                        Utils.InitSpriteTextColor(offsetTransform, text, Color.red);
                    }
                    else
                    {
                        Utils.InitSpriteTextColor(offsetTransform, text, Color.white);
                    }
                }
                
                yield return null;
            }
        }
        
        // The final write uses endValue itself, because the last frame of the loop stops short of
        // it.
        if (isTime)
        {
            seconds = (endValue % 60);
            Utils.InitSpriteText(offsetTransform, text, string.Format("{0} {1}:{2}", mainText, endValue / 60, (seconds > 9) ? string.Empty + seconds : "0" + seconds));
            
            if (endValue > minValue)
            {
                Utils.InitSpriteTextColor(offsetTransform, text, Color.red);
            }
            else
            {
                Utils.InitSpriteTextColor(offsetTransform, text, Color.white);
            }
        }
        else
        {
            Utils.InitSpriteText(offsetTransform, text, string.Format(mainText, endValue));
            if (endValue < minValue)
            {
                Utils.InitSpriteTextColor(offsetTransform, text, Color.red);
            }
            else
            {
                Utils.InitSpriteTextColor(offsetTransform, text, Color.white);
            }
        }
    }
    
    /// <summary>
    /// Raises the continue button click event.
    /// </summary>
    private void ContinueButtonClick()
    {
        // The star cleanup and final star states are skipped when a spy was found. The scene
        // change below runs in every case.
        if (!WinLoseProcessor.FindSpy)
        {
            // FindObjectsOfType searches the whole scene, so every CreateAnimationForStar object
            // is destroyed, not only the ones this popup created.
            var foundCreateAnimations = FindObjectsOfType(typeof(CreateAnimationForStar));
            foreach (CreateAnimationForStar foundCreateAnimation in foundCreateAnimations)
            {
                Destroy(foundCreateAnimation.gameObject);
            }
            
            var foundParticle = FindObjectsOfType(typeof(ParticleSystemWithoutTimeScale));
            foreach (ParticleSystemWithoutTimeScale foundCreateAnimation in foundParticle)
            {
                if (foundCreateAnimation.particleSystem != null)
                {
                    // Only the particle system component is destroyed; its GameObject stays.
                    Destroy(foundCreateAnimation.particleSystem);
                }
            }
            
            // Star buttons are set by child index 0, 1 and 2, not by name. The flags come from the
            // progression saved after this run. When that progression has zero stars, the buttons
            // are left as they are.
            var progress = Singleton.LevelProgression.RetrieveLevelProgression(LevelRoot.LoadedLevelDescription.levelName);

            if (progress != null)
            {   
                if (progress.StarsCount != 0)
                {
                    for (int i = 0; i < _starsOffset.childCount; i++)
                    {              
                        var star = _starsOffset.GetChild(i).GetComponent<UIButton>();
                        switch (i)
                        {
                            case 0:
                                if (progress.FstStar)
                                {
                                    star.SetControlState(UIButton.CONTROL_STATE.ACTIVE);
                                }
                                else
                                {
                                    star.SetControlState(UIButton.CONTROL_STATE.DISABLED);
                                }
                            break;

                            case 1:
                                if (progress.SndStar)
                                {
                                    star.SetControlState(UIButton.CONTROL_STATE.ACTIVE);
                                }
                                else
                                {
                                    star.SetControlState(UIButton.CONTROL_STATE.DISABLED);
                                }
                                break;

                            case 2:
                                if (progress.TrdStar)
                                {
                                    star.SetControlState(UIButton.CONTROL_STATE.ACTIVE);
                                }
                                else
                                {
                                    star.SetControlState(UIButton.CONTROL_STATE.DISABLED);
                                }
                                break;
                        }                        
                    }
                }
            }
            else
            {
                // With no saved progression, the pre-run progression is used. If that is missing
                // too, every star button is disabled.
                if (_lastLevelProgression != null)
                {
                    for (int i = 0; i < _starsOffset.childCount; i++)
                    {   
                        var star = _starsOffset.GetChild(i).GetComponent<UIButton>();
                        switch (i)
                        {
                            case 0:
                                if (_lastLevelProgression.FstStar)
                                {
                                    star.SetControlState(UIButton.CONTROL_STATE.ACTIVE);
                                }
                                else
                                {
                                    star.SetControlState(UIButton.CONTROL_STATE.DISABLED);
                                }
                            break;
                        
                            case 1:                            
                                if (_lastLevelProgression.SndStar)
                                {
                                    star.SetControlState(UIButton.CONTROL_STATE.ACTIVE);
                                }
                                else
                                {
                                    star.SetControlState(UIButton.CONTROL_STATE.DISABLED);
                                }
                                break;
                        
                            case 2:
                                if (_lastLevelProgression.TrdStar)
                                {
                                    star.SetControlState(UIButton.CONTROL_STATE.ACTIVE);
                                }
                                else
                                {
                                    star.SetControlState(UIButton.CONTROL_STATE.DISABLED);
                                }
                                break;
                        }                        
                    }
                }
                else
                {
                    if (_starsOffset != null)
                    {
                    for (int i = 0; i < _starsOffset.childCount; i++)
                        {              
                            var star = _starsOffset.GetChild(i).GetComponent<UIButton>();
                            star.SetControlState(UIButton.CONTROL_STATE.DISABLED);
                        }
                    }
                }
            }
        }
        
        // The game is resumed before the scene load starts.
        GameplayRoot.ResumeGame();
        
        // The first tutorial mission sends one leave step. The second sends a leave step and the
        // tutorial ending step, and calls CompleteTutorial.
        if (TutorialHelper.IsFirstMission)
        {
            GameAnalytics.TutorialStepT("Leave_First_Victory");
            GameAnalyticsKontagent.ToutorialStepCompleted("Leave_First_Victory");
        }
        
        if (TutorialHelper.IsSecondMission)
        {
            GameAnalytics.TutorialStepT("Leave_Second_Victory");
            GameAnalyticsKontagent.ToutorialStepCompleted("Leave_Second_Victory");
            
            GameAnalytics.TutorialStepT("Ending_Tutorial");
            GameAnalyticsKontagent.ToutorialStepCompleted("Ending_Tutorial");
            
            TapjoyManager.CompleteTutorial();
        }
        
        // After a win the map view opens. After a loss the main menu opens instead, with the
        // SkippedPlanes hint passed to the loader.
        MapFlowScript.StartView = MapFlowScript.TypeView.Map;
        
        HintMessageType type = HintMessageType.None;
        if (!_popupDescriptor.playerWin)
        {
            type = HintMessageType.SkippedPlanes;
            MapFlowScript.StartView = MapFlowScript.TypeView.MainMenu;
        }
        
        var loading = Loading.LoadScene("maps",
                                        "LoadingScreenSuccess", 
                                        true,
                                        type);
        // The popup is closed from the loader's pre-loading end callback rather than here. The
        // null check covers a popup that was never created.
        loading.SetPreLoadingEndDelegate(() => {
                if (_mainPopup != null)
                {
                    _mainPopup.Close();
                }
            } );
    }
    
    /// <summary>
    /// Raises the restart button click event.
    /// </summary>
    private void RestartButtonClick()
    {
        // Removes any star fly-in objects in the scene, resumes the game and loads the level named
        // mapEndless through the mission brief loading screen, whatever level just ended.
        var foundCreateAnimations = FindObjectsOfType(typeof(CreateAnimationForStar));
        foreach (CreateAnimationForStar foundCreateAnimation in foundCreateAnimations)
        {
            Destroy(foundCreateAnimation.gameObject);
        }
        
        GameplayRoot.ResumeGame();
        var level = MapFlowScript.LevelDescriptions.Find((lev) => { return lev.levelName == "mapEndless"; });
        var loading = Loading.LoadMission(level,
                                          "LoadingScreenBrief", 
                                          true,
                                          HintMessageType.None);
        // As with continue, the popup is closed only when loading reaches its pre-loading end.
        loading.SetPreLoadingEndDelegate(() => {
                if (_mainPopup != null)
                {
                    _mainPopup.Close();
                }
            } );
    }
}
