/*
 * Switches between the map screen and the store screen by moving each one between a hidden and a
 * visible local position, using MapsScreen_HideableElement components that Awake creates or
 * reuses. Awake reloads the shop, weapon and armor configs, then finds the FlowMap object and the
 * CommonGUI free-chest button in the scene and instantiates the store prefab under this object.
 * EnableView, EnableStats and EnableUpgrade use the references that Awake stores, so they must not
 * be called before it. Each of these methods both calls Show/Hide and assigns localPosition
 * directly.
 */
using UnityEngine;
using System.Xml;

public class StoreFlowScript : MonoBehaviour
{
    private const string ScreenPrefab = "Assets/Resources/GUI/Prefabs/Store/Store.prefab";

    GameObject _mapFlow = null;
    MapsScreen_HideableElement _mapFlowHE = null;
    MapsScreen_HideableElement _storeHE = null;
    MapsScreen_HideableElement _getFreeButtonHE     = null;
    StoreScreen _storeScreen = null;

    /// <summary>
    /// This is the offset in world units for off-screen positions (1000 units down or up), and it
    /// also scales the free button's speed to 100000.
    /// </summary>
    private readonly float AUXILIARY_VALUE = 1000f;

    void Awake()
    {
        Singleton.GC();
        Singleton.ShopData.ReloadStoreConfig();
        Singleton.ShopData.UnlockStoreGroups();
        
        // One overrides object feeds both the weapon manager and the armor manager.
        XmlDocument doc = Utils.LoadXMLConfig("Assets/Configs/XML/UpgradesOverride.xml");
        UpgradeOverride upgrades = UpgradeOverride.Load(doc);
        Singleton.WeaponManager.ReloadStoreConfig(upgrades);
        Singleton.ArmorManager.ReloadStoreConfig(upgrades);
        UnityEngine.Input.multiTouchEnabled = false;
        
        _storeHE = gameObject.GetComponent<MapsScreen_HideableElement>();
        // Defaults are set only when the component is newly added; an existing component keeps its
        // own positions and speed. Here the hidden position is the origin and the visible one is
        // (0, -1000, 0).
        if (_storeHE == null)
        {
            _storeHE = gameObject.AddComponent<MapsScreen_HideableElement>();
            _storeHE.HiddenPosition = Vector3.zero;
            _storeHE.Speed = 0.0f;
            _storeHE.VisiblePosition = AUXILIARY_VALUE * Vector3.down;
            _storeHE.IsInstant = true;
        }
        
        // This requires an object named FlowMap in the scene; without one, the next line fails.
        _mapFlow = GameObject.Find("FlowMap"); // gets the FlowMap (MapWindow)
        _mapFlowHE = _mapFlow.GetComponent<MapsScreen_HideableElement>();
        if (_mapFlowHE == null)
        {
            // The added component sits on FlowMap's parent, while its hidden position is FlowMap's
            // current local position.
            _mapFlowHE = _mapFlow.transform.parent.gameObject.AddComponent<MapsScreen_HideableElement>();
            _mapFlowHE.HiddenPosition = _mapFlow.transform.localPosition;
            _mapFlowHE.Speed = 0.0f;
            _mapFlowHE.VisiblePosition = AUXILIARY_VALUE * Vector3.down;
            _mapFlowHE.IsInstant = true;
        }

        // The store prefab becomes a child of this object at z 850, so it moves together with this
        // object's localPosition.
        GameObject _storeFlow = Utils.LoadAndInstantiateAssetByPath(ScreenPrefab);
        _storeFlow.transform.parent = transform;
        _storeFlow.transform.position = new Vector3(0.0f, 0.0f, 850.0f);
        _storeScreen = _storeFlow.GetComponent<StoreScreen>();
        if (_storeScreen != null)
        {
            _storeScreen.Init(true);
        }
        
        //Free chest button in store window
        CommonGUI gui = FindObjectOfType(typeof(CommonGUI)) as CommonGUI;
        // The button is found by name under the first CommonGUI in the scene.
        Transform btnTransform = Utils.FindTransform(gui.gameObject.transform, "GetFreeButton");
        _getFreeButtonHE = btnTransform.GetComponent<MapsScreen_HideableElement>();
        if (_getFreeButtonHE == null)
        {
            _getFreeButtonHE = btnTransform.gameObject.AddComponent<MapsScreen_HideableElement>();
        }

        // Unlike the other two elements, these settings are always applied, even to an existing
        // component.
        _getFreeButtonHE.HiddenPosition = AUXILIARY_VALUE * Vector3.up;
        _getFreeButtonHE.Speed = 100.0f * AUXILIARY_VALUE;
        // This must read the button's current local position before Hide moves it, so the
        // on-screen spot is kept as the visible position.
        _getFreeButtonHE.VisiblePosition = _getFreeButtonHE.transform.localPosition;
        _getFreeButtonHE.IsInstant = true;
        _getFreeButtonHE.Hide();
    }

    /// <summary>
    /// Each child UIButton with no BoxCollider gets one, plus a kinematic Rigidbody if it lacks
    /// one. A button with an enabled collider gets only the Rigidbody. A button whose collider is
    /// disabled is left as it is.
    /// </summary>
    void Start()
    {
        // adding colliders and rigidbodies if needed
        UIButton[] buttons = gameObject.transform.GetComponentsInChildren<UIButton>();
        foreach (UIButton button in buttons)
        {
            BoxCollider bc = button.transform.GetComponent<BoxCollider>();
            if (bc == null)
            {
                button.gameObject.AddComponent<BoxCollider>();
                if (button.GetComponent<Rigidbody>() == null)
                {
                    Rigidbody rigidBody = button.gameObject.AddComponent<Rigidbody>();
                    rigidBody.isKinematic = true;
                }
            }
            else if (bc.enabled && button.GetComponent<Rigidbody>() == null)
            {
                Rigidbody rigidBody = button.gameObject.AddComponent<Rigidbody>();
                rigidBody.isKinematic = true;
            }
        }
    }

    public void EnableView(bool enable, bool folding) 
    {
        if (enable)
        {
            // While a tutorial forces a purchase, the store never opens in folding mode.
            if (TutorialHelper.IsForcingPurchase)
                folding = false;

            _mapFlowHE.Hide();
            _mapFlow.transform.localPosition = _mapFlowHE.HiddenPosition;

            _storeHE.Show();
            transform.localPosition = _storeHE.VisiblePosition;

            _getFreeButtonHE.Show();
            //ReplaceScreen
            _storeScreen.ReplaceScreen();
            if (folding) 
            {
                _storeScreen.OpenStoreFromFlow();
            }
        }
        else 
        {
            _mapFlowHE.Show();
            _storeHE.Hide();
            _getFreeButtonHE.Hide();
        }
    }

    /// <summary>
    /// Enabling hides both the map and the store but leaves the free button as it is. Disabling
    /// returns to the map or to the store, depending on isStore.
    /// </summary>
    public void EnableStats(bool enable, bool isStore)
    {
        if (enable)
        {
            transform.localPosition = _storeHE.HiddenPosition;
            _storeHE.Hide();
            _mapFlow.transform.localPosition = _mapFlowHE.HiddenPosition;
            _mapFlowHE.Hide();
        }
        else
        {
            if (!isStore)
            {
                _mapFlow.transform.localPosition = _mapFlowHE.VisiblePosition;
                _mapFlowHE.Show();
                _storeHE.Hide();
                _getFreeButtonHE.Hide();
            }
            else 
            {
                transform.localPosition = _storeHE.VisiblePosition;
                _mapFlowHE.Hide();
                _storeHE.Show();
                _getFreeButtonHE.Show();
            }
        }
    }

    /// <summary>
    /// Like EnableStats, except that enabling also hides the free-chest button.
    /// </summary>
    public void EnableUpgrade(bool enable, bool isStore)
    {
        if (enable)
        {
            transform.localPosition = _storeHE.HiddenPosition;
            _storeHE.Hide();
            _mapFlow.transform.localPosition = _mapFlowHE.HiddenPosition;
            _mapFlowHE.Hide();

            _getFreeButtonHE.Hide();
        }
        else
        {
            if (!isStore)
            {
                _mapFlow.transform.localPosition = _mapFlowHE.VisiblePosition;
                _mapFlowHE.Show();
                _storeHE.Hide();
                _getFreeButtonHE.Hide();
            }
            else
            {
                transform.localPosition = _storeHE.VisiblePosition;
                _mapFlowHE.Hide();
                _storeHE.Show();
                _getFreeButtonHE.Show();
            }
        }
    }

}
