/*
 * Drives the three in-level boosters: hoop, dolphin and tornado. A button press checks the unlock
 * state, tutorial mode and stock, then either opens the purchase window or hands off to Hoop,
 * Dolphin or FieldController's selection mode. Each of those receives two callbacks. One runs when
 * use really begins and deducts stock and sends analytics through ConsumeBounsOrCoins; the other
 * is ShowButtons, run when use ends or the selection yields no item. While a booster is pending,
 * the description panel replaces the button group, and the _tutorialMode flag makes the next use
 * free and is cleared by it.
 */
using UnityEngine;
using System;

public class BonusesController: MonoBehaviour
{
	public static BonusesController Instance;

	public FieldController FieldController;
	public tk2dUIItem TornadoButton;
	public tk2dUIItem DolphinButton;
	public tk2dUIItem HoopButton;
	public Dolphin Dolphin;
	public Hoop Hoop;

	public TextMesh HoopQuantity;
	public TextMesh DolphinQuantity;
	public TextMesh TornadoQuantity;
	public TextMeshController BonusDescription;
	public GameObject DescriptionGroup;
	public GameObject ButtonsGroup;
	public tk2dSprite DescriptionSprite;
	public GameObject[] AnotherGUI;
	public GameObject[] BonusEnableGUI;
	public GameObject[] BonusBuyEnableGUI;
	public GameObject[] BonusBuyDisableGUI;
	public tk2dUIItem CancelButton;
	public TextMeshController PriceText;
	public TextMeshController CancelText;
	public GameObject PriceGroup;
	public GameObject QuantityGroup;
	public TextMeshController DesctiptionQuantity;
	public FieldTutorialsContoller TutorialController;

	public tk2dSprite BonusIconHoop;
	public tk2dSprite BonusIconDolphin;
	public tk2dSprite BonusIconTornado;

	public GameObject QuantityHoop;
	public GameObject QuantityDolphin;
	public GameObject QuantityTornado;

	/// <summary>
	/// Unlock flags. Start sets all three true and may then clear them; the press handlers ignore a
	/// locked booster entirely.
	/// </summary>
	bool _isCanUseHoop;
	bool _isCanUseDolphin;
	bool _isCanUseTornado;

	/// <summary>
	/// Set from outside through StartTutorialMode. While it is set, CheckAndUse skips the
	/// input-lock and stock checks and consumption spends nothing.
	/// </summary>
	bool _tutorialMode;
	/// <summary>
	/// True from PrepareUseBonus until ConsumeBounsOrCoins or the cancel button clears it.
	/// </summary>
	bool _isBonusSelected;

	public bool IsBonusSelected {
		get {
			return _isBonusSelected;
		}
	}

	public void StartTutorialMode()
	{
		_tutorialMode = true;
	}
	public void EndTutorialMode()
	{
		_tutorialMode = false;
	}
	
	void Start ()
	{
		Instance = this;

		RefreshQuantityText ();

		_isCanUseHoop = true;
		_isCanUseDolphin = true;
		_isCanUseTornado = true;

		// Locks apply only to ordinary levels: not a Bonus level, no special season mode and
		// season 0. There the hoop unlocks at level 5, the dolphin at 8 and the tornado at 12, so
		// at level 6 only the hoop works. Other levels keep all three.
		var appController = AppController.GetInstance();
		if (appController.currentLevelVersion != LevelType.Bonus &&
			appController.SpecialMode == SpecialSeasonMode.None && 
			appController.currentSeason == 0) {

			if (appController.currentLevel < 5) {
				_isCanUseHoop = false;
			}
			if (appController.currentLevel < 8) {
				_isCanUseDolphin = false;
			}
			if (appController.currentLevel < 12) {
				_isCanUseTornado = false;
			}
		}
		RefreshIcons ();
	}

	/// <summary>
	/// Only greys out locked icons and hides their counters. Nothing re-enables them, since the
	/// flags are set once in Start.
	/// </summary>
	void RefreshIcons()
	{
		if (!_isCanUseHoop) {
			BonusIconHoop.SetSprite("booster_02_disabled");
			QuantityHoop.SetActive(false);
		}
		if(!_isCanUseDolphin){
			BonusIconDolphin.SetSprite("booster_01_disabled");
			QuantityDolphin.SetActive(false);
		}
		if(!_isCanUseTornado){
			BonusIconTornado.SetSprite("booster_03_disabled");
			QuantityTornado.SetActive(false);
		}
	}
	
	/// <summary>
	/// These subscriptions pair with the removals in OnDisable, so re-enabling the object doesn't
	/// stack handlers.
	/// </summary>
	void OnEnable()
	{
		TornadoButton.OnClickUIItem += OnTornadoButtonPressed;
		DolphinButton.OnClickUIItem += OnDolphinButtonPressed;
		HoopButton.OnClickUIItem += OnHoopPressed;
		CancelButton.OnClickUIItem += OnCancelButtonClick;
		UserDataHolder.OnBoostersChanged += RefreshQuantityText;
	}

	void OnDisable()	{
		TornadoButton.OnClickUIItem -= OnTornadoButtonPressed;
		DolphinButton.OnClickUIItem -= OnDolphinButtonPressed;
		HoopButton.OnClickUIItem -= OnHoopPressed;
		CancelButton.OnClickUIItem -= OnCancelButtonClick;
		UserDataHolder.OnBoostersChanged -= RefreshQuantityText;
	}

	void OnTornadoButtonPressed(tk2dUIItem obj)	{
		if (_isCanUseTornado) {
			CheckAndUse (BonusTypes.Tornado);
		}
	}

	void OnDolphinButtonPressed(tk2dUIItem obj)	{
		if (_isCanUseDolphin) {
			CheckAndUse (BonusTypes.Dolphin);
		}
	}

	void OnHoopPressed(tk2dUIItem obj) {
		if (_isCanUseHoop) {
			CheckAndUse (BonusTypes.Hoop);
		}
	}

	bool IsHasMoney(int money) {
		return UserDataHolder.GetCoins() > money;
	}

	/// <summary>
	/// Outside tutorial mode, a press is ignored while field input is locked. With stock, the
	/// booster is prepared with coins false so stock pays; otherwise the purchase window opens. In
	/// tutorial mode it is prepared with coins true, so nothing is deducted.
	/// </summary>
	void CheckAndUse(BonusTypes type) {
		if (!_tutorialMode) {
			if (FieldController.GetInputLockedState()) {
				return;
			}
			if (UserDataHolder.CheckBonus (type)) {
				PrepareUseBonus (type, false);
			} else {
				OpenBuyBonusWindow (type);
			}
		} else {
			PrepareUseBonus (type, true);
		}
	}

	/// <summary>
	/// Flips the two buy-related GUI sets. OnBuyBonusWindowClose, passed as the window's close
	/// callback, flips them back.
	/// </summary>
	void OpenBuyBonusWindow(BonusTypes type) {
		foreach(var obj in BonusBuyEnableGUI){
			obj.SetActive(true);
		}
		foreach(var obj in BonusBuyDisableGUI){
			obj.SetActive(false);
		}
		var win = AppController.GetInstance().WindowsController.ShowWindow<BuyBonusWindow>(WindowType.BuyBonus);
		var packageType = GetBonusPackageType (type);
		win.Init (packageType, OnBuyBonusWindowClose);
	}

	/// <summary>
	/// Inverse of GetBonusType. Each booster maps to its three-pack, and any other value throws.
	/// </summary>
	BonusPackageType GetBonusPackageType(BonusTypes type) {
		switch (type) {
		case BonusTypes.Hoop:
			return BonusPackageType.PackageHoopX3;
		case BonusTypes.Dolphin:
			return BonusPackageType.PackageDolphinX3;
		case BonusTypes.Tornado:
			return BonusPackageType.PackageTornadoX3;
		default:
			throw new Exception ("Illegal Bonus Type: " + type.ToString ());
		}
	}

	BonusTypes GetBonusType(BonusPackageType type) {
		switch (type) {
		case BonusPackageType.PackageHoopX3:
			return BonusTypes.Hoop;
		case BonusPackageType.PackageDolphinX3:
			return BonusTypes.Dolphin;
		case BonusPackageType.PackageTornadoX3:
			return BonusTypes.Tornado;
		default:
			throw new Exception ("Illegal Bonus Package Type: " + type.ToString ());
		}
	}

	/// <summary>
	/// On a successful purchase, the package's reward values are summed for analytics (rewards of 3
	/// give amount 3). The bought booster is then prepared at once with coins false, so its use
	/// deducts from stock like any stocked booster.
	/// </summary>
	void OnBuyBonusWindowClose(WindowWithClose window) {
		foreach(var obj in BonusBuyEnableGUI){
			obj.SetActive(false);
		}
		foreach(var obj in BonusBuyDisableGUI){
			obj.SetActive(true);
		}
		var buyBonusWindow = (BuyBonusWindow)window; 
		if (buyBonusWindow.GetIsBonusBought()) {
			var package = BonusPackageDataHolder.GetDataForPackage (buyBonusWindow.GetBonusPackageType ());
			var bonusType = GetBonusType (package.Type);
			var amount = 0;
			foreach (var b in package.Rewards) {
				amount += b.Value;
			}
			SendBuyBonusForCoinsAnalytics (bonusType, package.CoinsPrice, amount);
			PrepareUseBonus (bonusType, false);
		}
	}

	/// <summary>
	/// The coins flag only travels to ConsumeBounsOrCoins, where true skips the stock deduction.
	/// The description panel and selected state are set right after the booster's preparation call
	/// returns.
	/// </summary>
	void PrepareUseBonus(BonusTypes type, bool coins) {
		switch (type) {
		case BonusTypes.Hoop:
			PrepareUseHoop (coins);
			break;
		case BonusTypes.Tornado:
			PrepareUseTornado (coins);
			break;
		case BonusTypes.Dolphin:
			PrepareUseDolphin (coins);
			break;
		}
		TutorialController.OnBonusSelected ();
		ShowBonusDescription (type);
		_isBonusSelected = true;
	}

	void PrepareUseHoop(bool coins) {
		// ShowButtons is the end callback and the lambda the start callback, so stock is consumed
		// only once a target item is actually chosen.
		Hoop.Use(ShowButtons, () => { ConsumeBounsOrCoins(BonusTypes.Hoop, coins); });
	}

	void PrepareUseDolphin(bool coins) {
		Dolphin.Use(ShowButtons, () => { ConsumeBounsOrCoins(BonusTypes.Dolphin, coins); });
	}
	
	void PrepareUseTornado(bool coins) {
		// Tornado has no object of its own here; selection mode reports the chosen item to
		// OnTornadoSelectionFinished.
		FieldController.PrepareSelectionMode(item => OnTornadoSelectionFinished(item, coins));
	}

	/// <summary>
	/// A null item means the selection produced nothing, so only the buttons return and nothing is
	/// consumed. Otherwise the cost is taken before UseTornado runs, with ShowButtons as its
	/// completion.
	/// </summary>
	void OnTornadoSelectionFinished(BaseItem item, bool coins) {
		if (item == null) {
			ShowButtons();
			return;
		}
		
		ConsumeBounsOrCoins(BonusTypes.Tornado, coins);

		FieldController.UseTornado(ShowButtons);
	}

	/// <summary>
	/// Outside tutorial mode with coins false, one unit is used, a use event is sent and offer
	/// conditions are flagged; IsUserUsedLastBonus is set when the count reaches 0. In tutorial
	/// mode nothing is spent and tutorial mode ends, so each StartTutorialMode allows one free use.
	/// </summary>
	void ConsumeBounsOrCoins(BonusTypes type, bool coins) {
		if (!_tutorialMode) {
			if (!coins) {
				UserDataHolder.UseBonus (type);				
				SendUseBonusAnalytics(type);
				OffersShowController.Instance.Conditions.IsUserUsedBonus = true;
				if (UserDataHolder.GetBonus(type) == 0) {
					OffersShowController.Instance.Conditions.IsUserUsedLastBonus = true;
				}
			}
		} else {
			EndTutorialMode();
		}
		CancelButton.gameObject.SetActive (false);	
		// Updates the description panel's counter for the booster just used.
		RefreshSingleTextMesh (DesctiptionQuantity.TextMesh, type);
		TutorialController.OnBonuseUseStarted ();
		_isBonusSelected = false;
	}

	/// <summary>
	/// Not sent in Bonus levels. event_count takes the current inner transaction id before it
	/// advances. value4 is the time or move limit, and value2 is that limit minus the
	/// TaskController's current value (20 moves with 15 gives 5). Both stay unset when no
	/// TaskController exists.
	/// </summary>
	void SendBuyBonusForCoinsAnalytics(BonusTypes type, int price, int amount) {
		var appController = AppController.GetInstance ();
		if (appController.currentLevelVersion == LevelType.Bonus) {
			return;
		}
		AnalyticsEvent e = new AnalyticsEvent ();
		e.event_name = "get item";
		e.event_category = "purchase";
		e.screen = "level";
		e.event_id = "4.2";
		switch (type) {
		case BonusTypes.Dolphin:
			e.event_label = "dolphin";
			break;
		case BonusTypes.Hoop:
			e.event_label = "net";
			break;
		case BonusTypes.Tornado:
			e.event_label = "tornado";
			break;
		}
		e.event_count = appController.AnalyticsSender.GetInnerTransactionId();
		appController.AnalyticsSender.IncreaseInnerTransactionId ();
		e.coin_operations = price;
		e.item_operations = amount;
		var taskController = FindObjectOfType (typeof(TaskController)) as TaskController;
		if (taskController != null) {
			TaskData taskData = taskController.GetCurrentTask ();
			if (appController.currentLevelVersion == LevelType.Time) {
				e.value2 = taskData.Terms.Time - taskController.GetCurrentTime ();
				e.value4 = taskData.Terms.Time;
			} else {
				e.value2 = taskData.Terms.Moves - taskController.GetCurrentMoves ();
				e.value4 = taskData.Terms.Moves;
			}
		} 
		appController.AnalyticsSender.SendEvent(e);
	}

	/// <summary>
	/// Here the time-or-moves choice depends on Terms.Time being positive rather than on the level
	/// type, and value2 is the used time or steps rather than a difference.
	/// </summary>
	void SendUseBonusAnalytics(BonusTypes type) {
		var analyticsSender = AppController.GetAnalyticsSender ();
		AnalyticsEvent e = new AnalyticsEvent ();
		e.event_name = "use item";
		e.event_category = "spend resource";
		e.event_id = "4.1";
		e.screen = "level";
		switch (type) {
		case BonusTypes.Dolphin:
			e.event_label = "dolphin";
			break;
		case BonusTypes.Hoop:
			e.event_label = "net";
			break;
		case BonusTypes.Tornado:
			e.event_label = "tornado";
			break;
		}
		// The consume id advances by one per use event.
		e.event_count = analyticsSender.GetConsumeId ();
		analyticsSender.IncreaseConsumeId ();		
		e.item_operations = 1;
		if(FieldController.TaskController.GetCurrentTask().Terms.Time > 0){
			e.value2 = FieldController.TaskController.UsedTime;
			e.value4 = FieldController.TaskController.GetCurrentTask().Terms.Time;
		} else {
			e.value2 = FieldController.TaskController.UsedSteps;
			e.value4 = FieldController.TaskController.GetCurrentTask().Terms.Moves;
		}
		analyticsSender.SendEvent(e);
	}

	void RefreshQuantityText() {
		RefreshSingleTextMesh (HoopQuantity, BonusTypes.Hoop);
		RefreshSingleTextMesh (DolphinQuantity, BonusTypes.Dolphin);
		RefreshSingleTextMesh (TornadoQuantity, BonusTypes.Tornado);
	}

	/// <summary>
	/// A positive count shows the number and 0 or less shows "+"; for example 2 shows "2" and 0
	/// shows "+".
	/// </summary>
	void RefreshSingleTextMesh(TextMesh textMesh, BonusTypes type) {
		int count = UserDataHolder.GetBonus (type);
		if (count > 0) {
			textMesh.text = count.ToString ();
		} else {
			textMesh.text = "+";
		}
	}
	
	/// <summary>
	/// Swaps the button group for the description panel and shows cancel. Sprite and localized text
	/// are chosen per booster; any other type leaves them unchanged.
	/// </summary>
	void ShowBonusDescription(BonusTypes type) {
		ButtonsGroup.SetActive(false);
		DescriptionGroup.SetActive(true);
		CancelButton.gameObject.SetActive(true);

		switch (type) {
		case BonusTypes.Hoop:
			DescriptionSprite.SetSprite("booster_02");
			BonusDescription.Text = LangManager.GetText(LangElement.HoopDescription);
			BonusDescription.ChangeFont(LangManager.GetCurrentFont());
			BonusDescription.Commit();
			break;
		case BonusTypes.Dolphin:
			DescriptionSprite.SetSprite("booster_01");
			BonusDescription.Text = LangManager.GetText(LangElement.DolphinDescription);
			BonusDescription.ChangeFont(LangManager.GetCurrentFont());
			BonusDescription.Commit();
			break;
		case BonusTypes.Tornado:
			DescriptionSprite.SetSprite("booster_03");
			BonusDescription.Text = LangManager.GetText(LangElement.TornadoDescription);
			BonusDescription.ChangeFont(LangManager.GetCurrentFont());
			BonusDescription.Commit();
			break;
			
		}

		// With stock, the quantity group shows the count and the price group is hidden. With none,
		// only the quantity group is hidden and the price group keeps its state.
		int count = UserDataHolder.GetBonus (type);
		if (count > 0) {
			QuantityGroup.SetActive (true);
			DesctiptionQuantity.Text = count.ToString ();	
			DesctiptionQuantity.Commit();
			PriceGroup.SetActive (false);
		} else {
			QuantityGroup.SetActive(false);
		}
		
		EnableAnoterGUI (false);

		CancelText.Text = LangManager.GetText (LangElement.ButtonLabelCancel);
		CancelText.ChangeFont (LangManager.GetCurrentFont ());
		CancelText.Commit ();
	}

	/// <summary>
	/// Counters are refreshed before the button group returns, and the tutorial controller is then
	/// told the use has ended.
	/// </summary>
	void ShowButtons() {
		RefreshQuantityText();
		ButtonsGroup.SetActive(true);
		DescriptionGroup.SetActive(false);

		EnableAnoterGUI (true);

		TutorialController.OnBonusUseEnded ();
	}

	/// <summary>
	/// AnotherGUI follows enabled and BonusEnableGUI its opposite. The offers status event fires
	/// only when the normal GUI comes back.
	/// </summary>
	void EnableAnoterGUI(bool enabled) {
		for (int i = 0; i < AnotherGUI.Length; i++) {
			AnotherGUI [i].SetActive (enabled);
		}

		for (int i = 0; i < BonusEnableGUI.Length; i++) {
			BonusEnableGUI [i].SetActive (!enabled);
		}

		if (enabled) {
			UserDataHolder.FireOnOffersStatusChanges();
		}
	}

	/// <summary>
	/// Clears the selected state and ends an active selection mode; the buttons are not restored
	/// here directly.
	/// </summary>
	void OnCancelButtonClick (tk2dUIItem obj)
	{
		_isBonusSelected = false;
		if (FieldController.GetSelectionModeState()) {
			FieldController.EndSelectionMode ();
		}
	}
}
