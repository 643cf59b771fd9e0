/*
 * Shows one campaign's missions as buttons inside a single container held by the vertical
 * UIScrollList that Awake creates. ShowCampaign filters MapFlowScript.LevelDescriptions by
 * campaign number. For each level, SyncAddItem instantiates a button, places it from its
 * comma-separated tree position, grows the tracked campaign height and records controller mappings
 * between the mission and its parent. The collected elements are parsed into controlled elements,
 * which SetCurrentPoint reorders and MappingActiveElements prunes. ScrollToLevel turns a node's
 * depth into a 0–1 scroll position using that height, and EnableView drops the node cache and
 * mappings when the view is hidden.
 */
using System;
using System.Collections.Generic;
using Zenmetor.Localization;
using UnityEngine;

public class CampaignView : MonoBehaviour
{
#region fields
    /// <summary>
    /// Loaded at most once through GetPrefabFromCache and instantiated once per mission by
    /// SyncAddItem.
    /// </summary>
    private const string CAMPAIGN_BUTTON_PREFAB = "Assets/Resources/GUI/Prefabs/Maps/MissionNodeBtn.prefab";
    private MapsScreen_HideableElement _hide;
    /// <summary>
    /// Backing cache for _allNodesOnCampaign; null means the nodes have not been collected yet.
    /// </summary>
    private List<ButtonItem> _allNodes;

    public float VerticalSpacing;
    public float ExtraEndSpacing;
    public float Height;
	/// <summary>
	/// Applied once in Awake as a vertical shift of the whole view; the default of -40 moves it
	/// down 40 units.
	/// </summary>
	public float OffsetY = -40;
    /// <summary>
    /// Scale passed to Init for branch nodes (positions with more than one token); the final node
    /// position is also multiplied by it.
    /// </summary>
    public float SmallProportionality;
    /// <summary>
    /// Scale passed to Init for trunk nodes (single-token positions), and part of every step size
    /// in SyncAddItem.
    /// </summary>
    public float BigProportionality;

    private UIScrollList _list;

    public Dictionary<string, UnityEngine.Object> _prefabCache;
    /// <summary>
    /// Largest depth reached by any placed node plus its lower padding. ShowCampaign resets it to 0
    /// and ScrollToLevel reads it as the content height.
    /// </summary>
    private float _heigthCampaign;
    private MapView _map;
    private SpriteText _text;
    /// <summary>
    /// Elements of the shown campaign, indexed "missionN"; SetCurrentPoint changes their order
    /// before re-parsing.
    /// </summary>
    private List<StringControlledElement> _listControlledElement;
    private List<BaseControlledElement> _controlledElements = new List<BaseControlledElement>();
    /// <summary>
    /// Click and navigation mappings accumulated by SyncAddItem and ShowCampaign; only EnableView
    /// clears them.
    /// </summary>
    private List<ControllerManager.MappingInfo> _mappingInfo = new List<ControllerManager.MappingInfo>();

    /// <summary>
    /// Template whose "Click" entry supplies the action and state of each mission's click mapping.
    /// </summary>
    private readonly List<ControllerManager.MappingInfo> _standardMappingInfo = new List<ControllerManager.MappingInfo>()
    {
        new ControllerManager.MappingInfo(ControlledActions.ActionType.A, ControlledActions.ActionState.Down, "Click", "Click")
    };
#endregion
#region properties
    /// <summary>
    /// Collects every ButtonItem under this object on first read and keeps that list until
    /// EnableView hides the view, so buttons created after the first read are missing from it until
    /// then.
    /// </summary>
    private List<ButtonItem> _allNodesOnCampaign
    {
        get
        {
            if (_allNodes == null)
            {
                _allNodes = new List<ButtonItem>(transform.GetComponentsInChildren<ButtonItem>());
            }
            return _allNodes;
        }
    }
#endregion
#region public

    /// <summary>
    /// Acts only when hider is true. Showing records index as the current campaign. Hiding drops
    /// the cached node list and all mappings, so the next ShowCampaign starts from empty ones.
    /// </summary>
    public void EnableView(bool enable, int index, bool hider)
    {
        if (enable)
        {
            if (hider)
            {
                _hide.Show();
                Singleton.PlayerData.CurrentCampaign = index;
            }
        }
        else
        {
            if (hider)
            {
                _hide.Hide();
                // _allNodes stays null until something has read _allNodesOnCampaign, so it is
                // only cleared when it exists.
                if (_allNodes != null)
                {
                    _allNodes.Clear();
                }
                _allNodes = null;
                _mappingInfo.Clear();
            }
        }
    }

    /// <summary>
    /// Uses two passes over unpassed nodes (StatusMission false). The first keeps nodes centred
    /// horizontally (|x| &lt; 0.1) and picks the lowest MissionNumber; if none qualify, the second
    /// takes the lowest-numbered unpassed node anywhere. Because minIndex starts at 600, only
    /// missions numbered below 600 can win, and null comes back when nothing qualifies. Example:
    /// unpassed mission 4 at x=0 and mission 2 at x=30 give mission 4.
    /// </summary>
    public ButtonItem FindFirstNotPassedLevel()
    {
        ButtonItem thisItem = null;
        int minIndex = 600;
        bool isSeekOnMapСenter = false;
        foreach (ButtonItem item in _allNodesOnCampaign)
        {
            if (item != null && !item.StatusMission)
            {
                if (Mathf.Abs(item.transform.localPosition.x) < 0.1f && minIndex > item.MissionNumber)
                {
                    minIndex = item.MissionNumber;
                    isSeekOnMapСenter = true;
                    thisItem = item;
                }
            }
        }

        if (!isSeekOnMapСenter)
        {
            minIndex = 600;
            foreach (ButtonItem item in _allNodesOnCampaign)
            {
                if (!item.StatusMission)
                {
                    if (item.MissionNumber < minIndex)
                    {
                        minIndex = item.MissionNumber;
                        thisItem = item;
                    }
                }
            }
        }
        return thisItem;
    }

    public void ScrollToFirstNotPassedLevel()
    {
        ScrollToLevel(FindFirstNotPassedLevel());
    }

    /// <summary>
    /// Counts three stars per level that has a tree position in this campaign; 8 such levels give
    /// 24.
    /// </summary>
    public int GetCampaignStarMax(int campaign)
    {
        List<LevelBuilderUtility.LevelDescription> descriptions = new List<LevelBuilderUtility.LevelDescription>(MapFlowScript.LevelDescriptions);
        descriptions.RemoveAll(ld => ld.levelInfo.TreePosition == null || ld.levelInfo.TreePosition.CampaignNumber != campaign);

        return descriptions.Count * 3;
    }

    /// <summary>
    /// Sums StarsCount over the campaign's levels that progression reports as passed; levels with
    /// no record add nothing.
    /// </summary>
    public int GetCampaignStarProgress(int campaign)
    {
        int result = 0;
        List<LevelBuilderUtility.LevelDescription> descriptions = new List<LevelBuilderUtility.LevelDescription>(MapFlowScript.LevelDescriptions);
        descriptions.RemoveAll(ld => ld.levelInfo.TreePosition == null || ld.levelInfo.TreePosition.CampaignNumber != campaign);

        foreach (var description in descriptions)
        {
            LevelProgressionInformation progression = Singleton.LevelProgression.GetPassedByName(description.levelName);
            if (progression != null)
            {
                result += progression.StarsCount;
            }
        }

        return result;
    }

    /// <summary>
    /// Registers every level of the campaign with the progression store through AddLevelToList,
    /// passing false for all three flags.
    /// </summary>
    public void Debug_PassAllMissions(int campaign)
    {
        List<LevelBuilderUtility.LevelDescription> descriptions = new List<LevelBuilderUtility.LevelDescription>(MapFlowScript.LevelDescriptions);
        descriptions.RemoveAll(ld => ld.levelInfo.TreePosition == null || ld.levelInfo.TreePosition.CampaignNumber != campaign);

        foreach (var description in descriptions)
        {
            Singleton.LevelProgression.AddLevelToList(description.levelName, false, false, false);
        }
    }
	
	protected UIScrollList uiScrollList
	{
		get { return _list; }
	}
	
	/// <summary>
	/// Creates the cache on first use and loads a path only once, storing whatever the load
	/// returns. Later calls reuse that entry until OnDestroy clears the cache.
	/// </summary>
	public UnityEngine.Object GetPrefabFromCache(string prefabName)
	{
		if (_prefabCache == null)
		{
			_prefabCache = new Dictionary<string, UnityEngine.Object>();
		}
		UnityEngine.Object obj;
		if (!_prefabCache.TryGetValue(prefabName, out obj))
		{
			obj = Utils.LoadAssetByPath(prefabName);
			_prefabCache.Add(prefabName, obj);
		}
		return obj;
	}
	
#endregion
    private void Awake()
    {
        _list = UIScrollList.Create("campaign_UIScrollList", Vector3.zero);
		_list.itemSpacing = this.VerticalSpacing;
		_list.extraEndSpacing = this.ExtraEndSpacing;
        _list.orientation = UIScrollList.ORIENTATION.VERTICAL;
        _list.transform.parent = transform;
        _list.transform.localPosition = new Vector3(0, 0, 0);
        _list.alignment = UIScrollList.ALIGNMENT.CENTER;
		// Viewable width is the GUI width plus 20 units. The height comes from Height, which
		// ScrollToLevel also treats as the visible window.
		_list.viewableArea.x = GUIUtils.GetEZWidth() + 20.0f;
		_list.viewableArea.y = this.Height;
        _list.activateWhenAdding = false;
        _list.clipContents = false;
        _list.spacingAtEnds = false;
        _list.scrollDecelCoef = 0.1f;

        _list.UpdateCamera();
        // Taken from the parent, so EnableView needs this object to sit directly under a
        // MapsScreen_HideableElement.
        _hide = transform.parent.GetComponent<MapsScreen_HideableElement>();

        // Adds a kinematic Rigidbody to the list object only when it has none.
        if (_list.gameObject.GetComponent<Rigidbody>() == null)
        {
            _list.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        }

		transform.localPosition += Vector3.up * OffsetY;
    }

    private void Start()
    {
        // Puts every transform present at Start on the GUI layer; buttons built later get the
        // layer from SetLayerToRenderers in ShowCampaign.
        foreach (Transform trans in GetComponentsInChildren<Transform>())
        {
            trans.gameObject.layer = Const.GUILayer;

        }
    }
#region private
	
    private void OnDestroy()
    {
		if (_list != null)
		{
			// Passing true destroys the list's items as well as removing them.
			_list.ClearList(true);
		}
		if (_prefabCache != null)
		{
			_prefabCache.Clear();
		}
		_list = null;
		_prefabCache = null;
	}
	
    /// <summary>
    /// Builds one mission button under parentCamp and returns its string-indexed element. It reads
    /// _text.characterSize and finds the parent using PlayerData.CurrentCampaign, so ShowCampaign
    /// must set both before calling it.
    /// </summary>
    private StringControlledElement SyncAddItem(LevelBuilderUtility.LevelDescription description, Transform parentCamp)
    {
        UnityEngine.Object prefab = GetPrefabFromCache(CAMPAIGN_BUTTON_PREFAB);
        GameObject addedItem = Instantiate(prefab) as GameObject;
        ButtonItem itemComp = addedItem.GetComponent<ButtonItem>();
        itemComp.transform.parent = parentCamp;
        itemComp.Campaign = this;

        string[] splitPosition = description.levelInfo.TreePosition.Position.Split(",".ToCharArray());
        string parentDescr = string.Empty;
        // For a branch, the parent position is every token except the last: "3,+,++" gives "3,+".
        if (splitPosition.Length > 1)
        {
            for (int i = 0; i < splitPosition.Length - 1; i++)
            {
                parentDescr += splitPosition[i];
                if (i != splitPosition.Length - 2)
                {
                    parentDescr += ",";
                }
            }
        }
        else
        {
            // For a trunk node, the parent is the previous number: "3" gives "2", while "1" gives
            // no parent.
            int num = int.Parse(splitPosition[0]) - 1;
            if (num > 0)
            {
                parentDescr = string.Format("{0}", num);
            }
        }

        LevelBuilderUtility.LevelDescription parent = null;
        if (parentDescr != string.Empty)
        {
            parent = MapFlowScript.LevelDescriptions.Find(dest => dest.levelInfo.TreePosition != null && dest.levelInfo.TreePosition.CampaignNumber == Singleton.PlayerData.CurrentCampaign && dest.levelInfo.TreePosition.Position == parentDescr);
        }

        // Init receives SmallProportionality for branch nodes and BigProportionality for trunk
        // nodes, and returns the padding that sizes every offset below.
        Vector2 bottomPadding = itemComp.Init(description, splitPosition.Length > 1 ? SmallProportionality : BigProportionality, splitPosition, BigProportionality, parent);

        Vector3 localPos = Vector3.zero;
        // Each token adds its own offset to localPos, so a node's place is the sum of the steps
        // along its path.
        for (int i = 0; i < splitPosition.Length; i++)
        {
            switch (splitPosition[i])
            {
                case "+":
                    // Full side step k = pad.x/2 + pad.x·Big/(2·Small); with pad.x=60, Big=2 and
                    // Small=1, k = 30 + 60 = 90.
                    localPos.x += bottomPadding.x / 2 + bottomPadding.x * BigProportionality / (2 * SmallProportionality);
                    break;
                case "-":
                    localPos.x -= bottomPadding.x / 2 + bottomPadding.x * BigProportionality / (2 * SmallProportionality);
                    break;
                // For the diagonal tokens "++" (right, down), "+-" (right, up), "-+" (left, down)
                // and "--" (left, up): after a "+" or "-" token the step is pad.x/i sideways and a
                // full pad.y vertically; otherwise it is a full side step and half of pad.y. They
                // read the previous token, so one must come before them.
                case "++":
                    if (splitPosition[i - 1] == "-" || splitPosition[i - 1] == "+")
                    {
                        localPos.x += bottomPadding.x / i;
                        localPos.y -= bottomPadding.y;
                    }
                    else
                    {
                        localPos.x += bottomPadding.x / 2 + bottomPadding.x * BigProportionality / (2 * SmallProportionality);
                        localPos.y -= bottomPadding.y / 2;
                    }
                    break;
                case "+-":
                    if (splitPosition[i - 1] == "-" || splitPosition[i - 1] == "+")
                    {
                        localPos.x += bottomPadding.x / i;
                        localPos.y += bottomPadding.y;
                    }
                    else
                    {
                        localPos.x += bottomPadding.x / 2 + bottomPadding.x * BigProportionality / (2 * SmallProportionality);
                        localPos.y += bottomPadding.y / 2;
                    }
                    break;
                case "-+":
                    if (splitPosition[i - 1] == "-" || splitPosition[i - 1] == "+")
                    {
                        localPos.x -= bottomPadding.x / i;
                        localPos.y -= bottomPadding.y;
                    }
                    else
                    {
                        localPos.x -= bottomPadding.x / 2 + bottomPadding.x * BigProportionality / (2 * SmallProportionality);
                        localPos.y -= bottomPadding.y / 2;
                    }
                    break;
                case "--":
                    if (splitPosition[i - 1] == "-" || splitPosition[i - 1] == "+")
                    {
                        localPos.x -= bottomPadding.x / i;
                        localPos.y += bottomPadding.y;
                    }
                    else
                    {
                        localPos.x -= bottomPadding.x / 2 + bottomPadding.x * BigProportionality / (2 * SmallProportionality);
                        localPos.y += bottomPadding.y / 2;
                    }
                    break;
                // An integer n moves the node (2n−1) half-steps down, where a half-step is
                // pad.y·Big/(2·Small). With pad.y=100, Big=2 and Small=1, n=1 gives 100 and n=3
                // gives 600−100 = 500.
                default:
                    var num = int.Parse(splitPosition[i]);
                    if (num == 1)
                    {
                        localPos.y -= bottomPadding.y * BigProportionality * num / (2 * SmallProportionality);
                    }
                    else
                    {
                        localPos.y -= bottomPadding.y * BigProportionality * num / SmallProportionality - bottomPadding.y * BigProportionality / (2 * SmallProportionality);
                    }
                    break;
            }
        }
        // The summed offset is scaled by SmallProportionality, then lowered by 3/4 of the title's
        // character size so nodes sit below the name that ShowCampaign places half a character
        // down.
        itemComp.transform.localPosition = localPos * SmallProportionality;
        itemComp.transform.localPosition += Vector3.down*_text.characterSize*3/4;

        // Depth plus half the scaled padding: a node at y=−500 with pad.y=100 and Big=2 reaches
        // 550.
        float currentHeightCampaign = bottomPadding.y * BigProportionality / 2 + Mathf.Abs(itemComp.transform.localPosition.y);
        if (_heigthCampaign < currentHeightCampaign)
        {
            _heigthCampaign = currentHeightCampaign;
        }

        string index = string.Format("mission{0}", itemComp.MissionNumber);
        string indexParent = string.Format("mission{0}", itemComp.ParentMissionNumber);
        var stndInfo = _standardMappingInfo.Find(stnd => stnd.CurrentIndex == "Click");

        // The click mapping takes its action and state from the "Click" template, or A/Down when
        // the template has none.
        _mappingInfo.Add(new ControllerManager.MappingInfo(stndInfo != null ? stndInfo.Type : ControlledActions.ActionType.A,
            stndInfo != null ? stndInfo.State : ControlledActions.ActionState.Down, index, index));

        // A non-negative parent number adds two-way navigation: PosFromParent pressed on the
        // parent moves to this mission, and the inverse direction moves back.
        if (itemComp.ParentMissionNumber >= 0)
        {
            _mappingInfo.Add(new ControllerManager.MappingInfo(itemComp.PosFromParent, ControlledActions.ActionState.Down, indexParent,
                index));
            _mappingInfo.Add(new ControllerManager.MappingInfo(ControlledActions.GetInverseDirectionType(itemComp.PosFromParent)
                , ControlledActions.ActionState.Down, index, indexParent));
        }

        return new StringControlledElement(index, itemComp.GetComponent<UIButton>());
    }
#endregion
#region public

    /// <summary>
    /// Rebuilds the view for a 1-based campaign number; chapter button campaignNumber − 1 supplies
    /// the localized title.
    /// </summary>
    public void ShowCampaign(int campaignNumber)
    {
        _listControlledElement = new List<StringControlledElement>();
        _heigthCampaign = 0;

        Singleton.PlayerData.CurrentCampaign = campaignNumber;
        if (_map == null)
        {
            _map = FindObjectOfType(typeof(MapView)) as MapView;
        }

        string campName = Strings.GetString(Utils.FindTransform(
            _map.MapChapterButtons[campaignNumber - 1], "CampaignName").GetComponent<LocalizationComponent>().Id);

        if (_text == null)
        {
            _text = Utils.FindComponent<SpriteText>(transform.parent, "CampaignName");
        }
        // The title is moved under this object before ClearList so the list cleanup does not take
        // it, then moved into the new container.
        _text.transform.parent = transform;

        _list.ClearList(true);

        List<LevelBuilderUtility.LevelDescription> descriptions = new List<LevelBuilderUtility.LevelDescription>(MapFlowScript.LevelDescriptions);
        descriptions.RemoveAll(descr => descr.levelInfo.TreePosition == null || descr.levelInfo.TreePosition.CampaignNumber != campaignNumber);
		
        // One container holds the title and every mission button, so the scroll list has a single
        // item.
        GameObject camp = new GameObject("camp");
        UIListItemContainer campContainer = camp.AddComponent<UIListItemContainer>();
        _text.transform.parent = camp.transform;
        _text.transform.localPosition = Vector3.down * _text.characterSize / 2;
        _text.Text = campName;

        List<string> indexes = new List<string>();
        for (int i = 0; i < descriptions.Count; i++)
        {
            StringControlledElement addedElement = SyncAddItem(descriptions[i], camp.transform);
            if (addedElement != null)
            {
                _listControlledElement.Add(addedElement);
                indexes.Add(addedElement.Index);
            }
        }

        // Also registers every mission index together as the list "campaignList".
        if (indexes.Count > 0)
        {
            _mappingInfo.Add(new ControllerManager.ListMappingInfo("campaignList", indexes));
        }

        _list.AddItem(camp.GetComponent(typeof(IUIListObject)) as IUIListObject);

        // Runs after all buttons are parented, so the container picks up each of them.
        campContainer.ScanChildren();

        Utils.SetLayerToRenderers(gameObject, Const.GUILayer);

        if (_listControlledElement != null && _listControlledElement.Count > 0)
        {
            _controlledElements = ControllerManager.ParseListToControlledElements(_listControlledElement, _mappingInfo);
        }

        // Starts the current point at the root mission (ParentMissionNumber −1).
        SetCurrentPoint(_allNodesOnCampaign.Find(item => item.ParentMissionNumber == -1), false);
    }

    /// <summary>
    /// Clears the list, then removes the container and scroll-list components and nulls _list,
    /// after which ScrollToLevel does nothing.
    /// </summary>
    public void ClearAndDestroy()
    {
        if (_list != null)
        {
            _list.ClearList(true);
            UIListItemContainer listContainer = _list.GetComponentInChildren<UIListItemContainer>();
            if (listContainer != null)
            {
                Destroy(listContainer);
            }
            listContainer = null;
            Destroy(_list);
            _list = null;
        }
    }

    /// <summary>
    /// Maps the node's depth to a scroll fraction, clamping to 0 near the top and 1 near the end.
    /// Example: Height 400, campaign height 1400 and depth 700 give (700−200)/(1400−400) = 0.5.
    /// </summary>
    private void ScrollToLevel(ButtonItem item)
    {
        if (item != null && _list != null)
        {
            float position = 0.0f;
            float distance = Mathf.Abs(item.transform.localPosition.y);
            if (distance - Height / 2 <= 0)
            {
                position = 0;
            }
            else if (distance + Height / 2 >= _heigthCampaign)
            {
                position = 1;
            }
            else
            {
                position = (distance - Height / 2) / (_heigthCampaign - Height);
            }

            _list.ScrollListTo(position);

            SetCurrentPoint(item, true);
        }
    }

    /// <summary>
    /// A root mission, or one whose parent is not among the nodes, counts as active; otherwise it
    /// is active once its parent is passed.
    /// </summary>
    private bool IsActiveLevel(ButtonItem item)
    {
        if (item.ParentMissionNumber < 0)
        {
            return true;
        }

        ButtonItem parent;
        parent = _allNodesOnCampaign.Find(prnt => prnt.MissionNumber == item.ParentMissionNumber);
        if (parent == null)
        {
            return true;
        }
        return parent.StatusMission;
    }

    /// <summary>
    /// Moves the matching element to the front of _listControlledElement and re-parses all elements
    /// with the current mappings; unmatched items change nothing.
    /// </summary>
    private void SetCurrentPoint(ButtonItem item, bool scroll)
    {
        if (item != null && _listControlledElement != null && _listControlledElement.Count > 0)
        {
            string currentIndex = string.Format("mission{0}", item.MissionNumber);
            StringControlledElement currentElement = _listControlledElement.Find(elm => elm.Index == currentIndex);

            if (currentElement != null)
            {
                _listControlledElement.Remove(currentElement);
                _listControlledElement.InsertRange(0, new List<StringControlledElement>() { currentElement });

                _controlledElements.Clear();
                if (_listControlledElement.Count > 0)
                {
                    _controlledElements = ControllerManager.ParseListToControlledElements(_listControlledElement, _mappingInfo);
                }
            }
        }
    }

    /// <summary>
    /// Drops elements whose IsAlive is false before returning the list.
    /// </summary>
    public List<BaseControlledElement> MappingActiveElements
    {
        get
        {
            if (_controlledElements != null)
            {
                _controlledElements.RemoveAll(elm => !elm.IsAlive);
            }
            return _controlledElements;
        }
    }
	#endregion
}
