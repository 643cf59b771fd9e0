using System;
using UnityEngine;
using Xunit;
using Zenmetor.Plugins.AInAppPurchase;

/// <summary>The store: what is bought, what it costs and what is given.</summary>
public class StoreTests
{
	static int Balance(string currency)
	{
		PlayerData pd = Singleton.PlayerData;
		return currency == "soft" ? pd.SoftCurrency : currency == "hard" ? pd.HardCurrency : pd.AxisCurrency;
	}

	static void Give(string currency, int amount)
	{
		PlayerData pd = Singleton.PlayerData;
		if (currency == "soft") pd.AddSoftCurrency(amount, "test", "CREDIT_SC");
		else if (currency == "hard") pd.AddHardCurrency(amount, PlayerData.HCSource.Cheats, "test", "CREDIT_GC");
		else pd.AddAxisCurrency(amount, PlayerData.APSource.Other);
	}

	static int Stock(string id)
	{
		PlayerData pd = Singleton.PlayerData;
		switch (id)
		{
			case "bazookas_2": return pd.BazookasAmount;
			case "informant_1": return pd.InformantAmount;
			default: return Singleton.ShopData.FindShopItemById(id).IsPurchaised() ? 1 : 0;
		}
	}

	[Theory]
	[InlineData("smg1", "soft", 500, 1)]
	[InlineData("bazookas_2", "hard", 5, 2)]
	[InlineData("informant_1", "axis", 20, 1)]
	public void PurchaseTakesThePriceAndGivesTheItem(string id, string currency, int price, int given)
	{
		TestWorld.Fresh();
		InventoryShopItem item = Singleton.ShopData.FindShopItemById(id);
		Give(currency, price);
		int before = Balance(currency), stock = Stock(id);
		item.Purchase();
		Assert.Equal(before - price, Balance(currency));
		Assert.Equal(stock + given, Stock(id));
	}

	[Theory]
	[InlineData("smg2", "hard")]
	[InlineData("informant_1", "axis")]
	public void PurchaseWithTooLittleTakesNothing(string id, string currency)
	{
		TestWorld.Fresh();
		InventoryShopItem item = Singleton.ShopData.FindShopItemById(id);
		Give(currency, item.price - 1 - Balance(currency));
		int before = Balance(currency), stock = Stock(id);
		item.Purchase();
		Assert.Equal(before, Balance(currency));
		Assert.Equal(stock, Stock(id));
		Assert.NotNull(currency == "axis" ? (object)UnityEngine.Object.FindObjectOfType(typeof(InsufficientAxisPlans)) : UnityEngine.Object.FindObjectOfType(typeof(InsufficientFunds)));
	}

	[Fact]
	public void UnlockedGroupStaysUnlockedAfterReload()
	{
		TestWorld.Fresh();
		Assert.Null(Singleton.ShopData.shopConfig.FindGroup("bureau"));
		Singleton.ShopData.UnlockBureauGroup();
		StorageManagerCached.Flush();
		TestWorld.Fresh(keepSave: true);
		Singleton.ShopData.ReloadStoreConfig();
		Assert.NotNull(Singleton.ShopData.shopConfig.FindGroup("bureau"));
	}

	[Fact]
	public void RealMoneyPackIsCreditedOnlyWhenPaid()
	{
		TestWorld.Fresh();
		CurrencyShopItem pack = (CurrencyShopItem)Singleton.ShopData.shopConfig.FindItemById("com.zenmetor.flcn.hc_pack");
		int hard = Singleton.PlayerData.HardCurrency, axis = Singleton.PlayerData.AxisCurrency;
		pack.Buy();
		Assert.Equal(hard, Singleton.PlayerData.HardCurrency);
		AInAppPurchase.SetPaid(pack.productId);
		pack.Buy();
		Assert.Equal(hard + 50, Singleton.PlayerData.HardCurrency);
		Assert.Equal(axis + 5, Singleton.PlayerData.AxisCurrency);
	}

	static UIButton Find(string name, Transform under = null)
	{
		return Utils.FindComponent<UIButton>(under, name);
	}

	/// <summary>The main menu's store button opens the store; a plate's buy button buys its item.</summary>
	[Fact]
	public void StoreFromMainMenuBuysAWeapon()
	{
		TestWorld.Fresh();
		Singleton.PlayerData.XP = 100; Singleton.PlayerData.OldLevel = 2; // level 2, where smg1 unlocks; its level-up screen seen
		StorageManagerCached.Flush();
		TestWorld.Start(30, keepSave: true);
		Singleton.ShopData.UnlockBureauGroup(); // the main menu opens from the map once the bureau is unlocked
		Assert.True(UIManager.instance.SimulateTap("MainMenuButton"));
		EngineLoop.Frames(30);
		MainMenu menu = (MainMenu)UnityEngine.Object.FindObjectOfType(typeof(MainMenu));
		Assert.True(UIManager.instance.SimulateTap(Find("StoreButton", menu.transform)));
		EngineLoop.Frames(10);
		StoreFlowScript store = (StoreFlowScript)UnityEngine.Object.FindObjectOfType(typeof(StoreFlowScript));
		Assert.Equal(Vector3.down * 1000f, store.transform.localPosition);
		Assert.Equal("machine_guns", MapFlowScript.StoreScreen.GetCurrentGroupConfig().id);
		InventoryStoreFrontItemPlate plate = Array.Find((InventoryStoreFrontItemPlate[])UnityEngine.Object.FindObjectsOfType(typeof(InventoryStoreFrontItemPlate)), p => p.GetItemId() == "smg1");
		int soft = Singleton.PlayerData.SoftCurrency;
		Assert.True(UIManager.instance.SimulateTap(Find("Regular", plate.transform)));
		Assert.Equal(soft - 500, Singleton.PlayerData.SoftCurrency);
		Assert.True(Singleton.ShopData.FindShopItemById("smg1").IsPurchaised());
	}

	/// <summary>Offer-wall gold arrives only when sent, and is credited once on the next resume.</summary>
	[Fact]
	public void TapjoyPointsAreCreditedOnceWhenSent()
	{
		TestWorld.Start(30);
		TapjoyManager.mapHasBeenShowed = true;
		int hard = Singleton.PlayerData.HardCurrency;
		EngineLoop.Pause(true); EngineLoop.Pause(false);
		Assert.Equal(hard, Singleton.PlayerData.HardCurrency);
		global::AAds.Tapjoy.AwardPoints(20);
		EngineLoop.Pause(true); EngineLoop.Pause(false);
		EngineLoop.Pause(true); EngineLoop.Pause(false);
		Assert.Equal(hard + 20, Singleton.PlayerData.HardCurrency);
	}

	/// <summary>A crate with a delivery time is not charged but waits in the delivery popup; paying for the delivery takes its price.</summary>
	[Fact]
	public void CrateWaitsForDeliveryUntilDeliveryIsBought()
	{
		TestWorld.Fresh();
		Give("hard", 100);
		Singleton.PlayerData.DeliveryAmount = 0; // the free first delivery is used up
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; // the timer runs on server time
		int hard = Singleton.PlayerData.HardCurrency;
		Singleton.ShopData.FindShopItemById("crate_1").Purchase();
		EngineLoop.Frames(2);
		PopupDeliverMisteryBox popup = (PopupDeliverMisteryBox)UnityEngine.Object.FindObjectOfType(typeof(PopupDeliverMisteryBox));
		Assert.Equal(hard, Singleton.PlayerData.HardCurrency);
		Assert.Contains("TIME UNTIL DELIVERY: 03:59:5", Utils.FindComponent<SpriteText>(popup.transform, "TimerText").Text);
		Assert.True(UIManager.instance.SimulateTap(Find("Regular", popup.transform)));
		Assert.Equal(hard - 5, Singleton.PlayerData.HardCurrency);
		Assert.Equal(1, Singleton.PlayerData.DeliveryAmount);
	}

	static void OpenStore()
	{
		Assert.True(UIManager.instance.SimulateTap("AdditionalStoreButton")); // the map's store button
		EngineLoop.Frames(10);
	}

	static InventoryStoreFrontItemPlate Plate(string id, Transform under = null)
	{
		InventoryStoreFrontItemPlate[] plates = under == null ? (InventoryStoreFrontItemPlate[])UnityEngine.Object.FindObjectsOfType(typeof(InventoryStoreFrontItemPlate)) : under.GetComponentsInChildren<InventoryStoreFrontItemPlate>();
		return Array.Find(plates, p => p.GetItemId() == id);
	}

	/// <summary>The starter bundle's buy button takes its price, gives and equips its weapon, and the bundle leaves the store.</summary>
	[Fact]
	public void BundlePurchaseEquipsItsWeaponAndLeavesTheStore()
	{
		TestWorld.Start(30);
		Give("hard", 60);
		int hard = Singleton.PlayerData.HardCurrency;
		OpenStore();
		HostProgram.Run("press machine_guns");
		EngineLoop.Frames(10);
		Assert.True(UIManager.instance.SimulateTap(Find("Regular", Plate("starter_bundle").transform)));
		EngineLoop.Frames(2);
		Assert.Equal(hard - 60, Singleton.PlayerData.HardCurrency);
		Assert.True(Singleton.ShopData.FindShopItemById("smg2").IsEquipped());
		Assert.Null(Plate("starter_bundle", ((Component)UnityEngine.Object.FindObjectOfType(typeof(CK2StoreFrontItemContainer))).transform));
	}

	/// <summary>A weapon's stats button opens the compare screen beside the equipped weapon of its group; its Back closes it.</summary>
	[Fact]
	public void StatsButtonComparesWithTheEquippedWeapon()
	{
		TestWorld.Start(30);
		Singleton.ShopData.FindShopItemById("smg1").Purchase(); // equipped in the secondary slot
		OpenStore();
		Assert.True(UIManager.instance.SimulateTap(Find("Button", Plate("smg2").transform)));
		EngineLoop.Frames(5);
		CompareItemsScreen screen = (CompareItemsScreen)UnityEngine.Object.FindObjectOfType(typeof(CompareItemsScreen));
		Assert.Same(screen, MapFlowScript.CompareItemsScreen);
		Assert.NotNull(Plate("smg1", screen.transform.Find("LeftItem")));
		InventoryStoreFrontItemPlate right = Plate("smg2", screen.transform.Find("RightItem"));
		Assert.True(Utils.FindTransform(right.transform, "PowerArrowGreen").gameObject.activeSelf); // 55 beats 40
		Assert.True(UIManager.instance.SimulateTap(Find("BackButton", screen.transform)));
		EngineLoop.Frames(5);
		Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(CompareItemsScreen)));
		Assert.Equal(Vector3.down * 1000f, ((StoreFlowScript)UnityEngine.Object.FindObjectOfType(typeof(StoreFlowScript))).transform.localPosition);
	}

	/// <summary>With the bureau open a bought weapon asks for its slot; an owned slot takes it (kept in the save), a slot for sale can't be picked.</summary>
	[Theory]
	[InlineData("Slot4", 3)]
	[InlineData("Slot5", 2)] // for sale: the first free slot stays picked
	public void BoughtWeaponIsEquippedIntoThePickedSlot(string slot, int equipped)
	{
		TestWorld.Start(30);
		Singleton.ShopData.UnlockBureauGroup();
		Singleton.ShopData.FindShopItemById("smg1").Purchase();
		WeaponEquipScreen screen = (WeaponEquipScreen)UnityEngine.Object.FindObjectOfType(typeof(WeaponEquipScreen));
		UIManager.instance.SimulateTap(Find("ChangeButton", screen.transform.Find(slot)));
		Assert.True(UIManager.instance.SimulateTap(Find("EquipButton", screen.transform)));
		StorageManagerCached.Flush();
		TestWorld.Fresh(keepSave: true);
		Assert.Equal("smg1", Singleton.ShopData.FindWeaponItemByGameId(Singleton.PlayerData.GetWeapon(equipped).Id).id);
	}

	static UpgradeScreen OpenUpgradeTree(string id)
	{
		TestWorld.Start(30);
		Singleton.ShopData.UnlockBureauGroup();
		Singleton.ShopData.FindShopItemById(id).Purchase();
		Assert.True(UIManager.instance.SimulateTap("WeaponEquipScreen(Clone)/EquipButton")); // the bought weapon asks for its slot
		EngineLoop.Frames(2);
		Give("axis", 100);
		OpenStore();
		Assert.True(UIManager.instance.SimulateTap(Find("Button", Utils.FindTransform(Plate(id).transform, "UpgradeButton"))));
		EngineLoop.Frames(5);
		return MapFlowScript.UpgradeScreen;
	}

	static void BuyPoint(UpgradeScreen screen, string point)
	{
		Assert.True(UIManager.instance.SimulateTap(Find(point, screen.transform)));
		UIButton buy = Find("Regular", screen.transform.Find("AttemptButtonOffset"));
		if (buy != null) UIManager.instance.SimulateTap(buy);
		EngineLoop.Frames(1);
	}

	/// <summary>A bought weapon's upgrade button opens its tree; a point is bought only after its parent, for its price, and raises the weapon's power.</summary>
	[Theory]
	[InlineData(new[] { "2_1", "3_2" }, 15, 3)]
	[InlineData(new[] { "3_2" }, 0, 0)] // its parent, the start, isn't bought: no buy button
	public void UpgradePointIsBoughtAfterItsParent(string[] points, int price, int power)
	{
		UpgradeScreen screen = OpenUpgradeTree("smg1");
		WeaponShopItem smg = (WeaponShopItem)screen.UpgradeableShopItem;
		int axis = Singleton.PlayerData.AxisCurrency, before = smg.Weapon.GUIPower;
		foreach (string point in points)
			BuyPoint(screen, point);
		Assert.Equal(axis - price, Singleton.PlayerData.AxisCurrency);
		Assert.Equal(before + power, smg.Weapon.GUIPower);
	}

	/// <summary>A breakthrough is paid for up front and succeeds when the draw falls within its chance (0.3 with no extra plans): then it is saved and its reward given.</summary>
	[Theory]
	[InlineData(5, true)] // draws 0.28 (the click sound takes the first number)
	[InlineData(29, false)] // draws 0.33
	public void BreakthroughSucceedsWithinItsChance(int seed, bool success)
	{
		UpgradeScreen screen = OpenUpgradeTree("smg1");
		BuyPoint(screen, "2_1");
		BuyPoint(screen, "1_2");
		int axis = Singleton.PlayerData.AxisCurrency, soft = Singleton.PlayerData.SoftCurrency;
		BuyPoint(screen, "2_3");
		PopupAttemptUpgrades popup = (PopupAttemptUpgrades)UnityEngine.Object.FindObjectOfType(typeof(PopupAttemptUpgrades));
		UnityEngine.Random.seed = seed;
		Assert.True(UIManager.instance.SimulateTap(Find("Regular", popup.transform)));
		Assert.Equal(axis - 20, Singleton.PlayerData.AxisCurrency);
		Assert.Equal(soft + (success ? 500 : 0), Singleton.PlayerData.SoftCurrency);
		Assert.Equal(success, screen.UpgradedItems.Contains("2_3"));
	}

	static PopupMisteryBox CratePopup(MisteryBoxPopupState state)
	{
		return Array.Find((PopupMisteryBox[])UnityEngine.Object.FindObjectsOfType(typeof(PopupMisteryBox)), p => p.MBPopupState == state);
	}

	/// <summary>Opening a crate takes its price and draws one prize by mistery_box.xml's weights (grenades 0.4, medkits 0.3, cash 0.15, gold 0.05, bazookas 0.1, revive 0.05, medkits pack 0.05, plans 0.1, jackpot 0.02, then the chase smg2 0.1, of 1.32); the prize is given once, on GET IT.</summary>
	[Theory]
	[InlineData(1, "grenades_3")] // draws 0.11 (the click sound takes the first number)
	[InlineData(2, "medkits_3")] // draws 0.40
	[InlineData(6, "dailybonus_sc_1")] // draws 0.58
	[InlineData(4, "smg2")] // draws 0.99
	public void CrateGivesOnePrizeByWeight(int seed, string prize)
	{
		TestWorld.Start(30);
		Give("hard", 100);
		PlayerData pd = Singleton.PlayerData;
		Func<int[]> stocks = () => new[] { pd.GrenadesAmount, pd.MedkitsAmount, pd.SoftCurrency, Stock("smg2") };
		int hard = pd.HardCurrency;
		int[] before = stocks();
		Singleton.ShopData.FindShopItemById("crate").Purchase(); // the store's entry opens the crate screen
		UnityEngine.Random.seed = seed;
		Assert.True(UIManager.instance.SimulateTap(Find("Regular", Utils.FindTransform(CratePopup(MisteryBoxPopupState.PRELOTERY).transform, "BuyButton"))));
		Assert.Equal(hard - 30, pd.HardCurrency);
		for (int i = 0; i < 1000 && CratePopup(MisteryBoxPopupState.GETPRIZE) == null; i++)
			EngineLoop.Frames(1);
		Assert.True(UIManager.instance.SimulateTap(Find("GetItButton", CratePopup(MisteryBoxPopupState.GETPRIZE).transform)));
		int[] after = stocks();
		string[] ids = { "grenades_3", "medkits_3", "dailybonus_sc_1", "smg2" };
		for (int i = 0; i < ids.Length; i++)
			Assert.Equal(ids[i] == prize, after[i] > before[i]);
		Assert.Null(PopupMisteryBox.GetLostItem()); // nothing left to give again
	}

	/// <summary>A watched video's award is credited once and the free-credits screen tells of it; nothing arrives unless one is sent.</summary>
	[Fact]
	public void VideoAwardIsCreditedOnceAndShown()
	{
		TestWorld.Start(30);
		int hard = Singleton.PlayerData.HardCurrency;
		EngineLoop.Frames(10);
		Assert.Equal(hard, Singleton.PlayerData.HardCurrency);
		Zenmetor.Plugins.AAds.VideoAds.Award(new Zenmetor.Plugins.AAds.VideoAdsReward { Network = "adcolony", Currency = "HC", Amount = 5 });
		Assert.Equal(hard + 5, Singleton.PlayerData.HardCurrency);
		GetFreeCreditsScreen screen = (GetFreeCreditsScreen)UnityEngine.Object.FindObjectOfType(typeof(GetFreeCreditsScreen));
		Assert.Equal("You received 5 Gold", Utils.FindComponent<SpriteText>(screen.transform, "FreeCreditsText").Text);
	}

	/// <summary>An offer wall's reward is credited once: once confirmed it is not handed out again on the next query.</summary>
	[Fact]
	public void SponsorPayRewardIsCreditedOnce()
	{
		TestWorld.Start(30);
		int hard = Singleton.PlayerData.HardCurrency;
		Zenmetor.Plugins.AAds.SponsorPay.QueryRewards();
		Assert.Equal(hard, Singleton.PlayerData.HardCurrency);
		Zenmetor.Plugins.AAds.SponsorPay.Feed.Send(new Zenmetor.Plugins.AAds.GrantedReward(50, "HC"));
		Zenmetor.Plugins.AAds.SponsorPay.QueryRewards();
		Assert.Equal(hard + 50, Singleton.PlayerData.HardCurrency);
	}

	/// <summary>A consumable's store plate bought with too little gold takes nothing and shows the shortfall popup with the pack's picture.</summary>
	[Fact]
	public void ConsumableWithTooLittleShowsInsufficientFundsWithItsPicture()
	{
		TestWorld.Start(30);
		Singleton.PlayerData.ReduceHardCurrency(Singleton.PlayerData.HardCurrency, "test", "DEBIT_GC");
		HostProgram.Run("press AdditionalStoreButton");
		HostProgram.Run("press consumables");
		EngineLoop.Frames(10);
		int bazookas = Singleton.PlayerData.BazookasAmount;
		InventoryStoreFrontItemPlate plate = Array.Find((InventoryStoreFrontItemPlate[])UnityEngine.Object.FindObjectsOfType(typeof(InventoryStoreFrontItemPlate)), p => p.GetItemId() == "bazookas_2");
		Assert.True(UIManager.instance.SimulateTap(Find("Regular", plate.transform)));
		Assert.Equal(0, Singleton.PlayerData.HardCurrency);
		Assert.Equal(bazookas, Singleton.PlayerData.BazookasAmount);
		InsufficientFunds popup = (InsufficientFunds)UnityEngine.Object.FindObjectOfType(typeof(InsufficientFunds));
		Assert.NotNull(Utils.FindTransform(popup.transform, "Bazookas(Clone)"));
	}

	/// <summary>A grenade pack is named with its count, as the store and the prizes show it.</summary>
	[Fact]
	public void GrenadePackIsNamedWithItsCount()
	{
		TestWorld.Fresh();
		Assert.Equal("3 GRENADES", Singleton.ShopData.FindShopItemById("grenades_3").LocalizatedName);
	}
}
