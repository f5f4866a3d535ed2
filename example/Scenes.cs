// The host's part of the example: builds in code what the game's Unity scenes (first, push,
// default) and prefabs hold, wired as the scripts expect. Nothing is drawn.
using System.Collections.Generic;
using NendUnityPlugin.AD.Native;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds in code each prefab and scene object the game's scripts expect, and gives EngineHost one
/// builder per scene name; the builders run later, when that scene loads, and read the prefab
/// fields that BuildPrefabs fills.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// Host.Start calls Register on every fresh start, so this flag keeps the prefabs and scene
	/// builders from being made and registered twice in one process.
	/// </summary>
	static bool registered;
	static GameObject dialogButton, defaultDialog, menuDialog, serverNoticeDialog, nameInputPanel, codeInputPanel;
	/// <summary>
	/// Filled once by BuildPrefabs and wired into scene objects by BuildFirst and BuildDefault, so
	/// they must be set before any scene is built; Register keeps that order.
	/// </summary>
	static GameObject scrollRow, videoRow, offerwallRow, videoRewardDialog, food, tapEffect, starParticle, firstBootStar;

	/// <summary>Registers the prefabs and the three scenes once.</summary>
	public static void Register()
	{
		if (registered) return;
		registered = true;
		BuildPrefabs();
		EngineHost.RegisterScene("first", BuildFirst);
		EngineHost.RegisterScene("push", () => new GameObject("PushSceneManager").AddComponent<PushSceneManager>());
		EngineHost.RegisterScene("default", BuildDefault);
	}

	// ---- helpers

	static GameObject Node(string name, GameObject parent, bool ui = true)
	{
		// UI nodes get a RectTransform from the start; Row casts its root's transform to
		// RectTransform, so it needs the default ui = true, while world objects such as Food and
		// the dog's children pass false.
		GameObject go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
		// With worldPositionStays false the child keeps its local position, rotation and scale, so
		// values set afterwards, such as mouse_pos's localPosition, are relative to the parent.
		if (parent != null) go.transform.SetParent(parent.transform, false);
		return go;
	}

	static Text Label(string name, GameObject parent, string text = "")
	{
		Text t = Node(name, parent).AddComponent<Text>();
		t.text = text;
		return t;
	}

	/// <summary>
	/// The label goes on a direct child named "Text": Host.Screen brackets a text only when its
	/// immediate parent holds a Button, and Host.Click can find the button by that label. A null
	/// onClick adds no listener.
	/// </summary>
	static Button Btn(string name, GameObject parent, string label, UnityEngine.Events.UnityAction onClick)
	{
		GameObject go = Node(name, parent);
		go.AddComponent<Image>();
		Button b = go.AddComponent<Button>();
		Label("Text", go, label);
		if (onClick != null) b.onClick.AddListener(onClick);
		return b;
	}

	static T Tween<T>(GameObject go, float duration) where T : uTools.uTweener
	{
		T t = go.AddComponent<T>();
		t.duration = duration;
		return t;
	}

	static uTools.uTweenScale PopScale(GameObject go)
	{
		// Grows x and y from almost nothing to full size in 0.2 s, well inside the 1 s
		// Host.SettleSeconds run after each command.
		uTools.uTweenScale s = Tween<uTools.uTweenScale>(go, 0.2f);
		s.from = new Vector3(0.01f, 0.01f, 1f);
		s.to = Vector3.one;
		return s;
	}

	// ---- prefabs

	static void BuildPrefabs()
	{
		// One shared button prefab with an empty label and no listener, given to both
		// DefaultDialog and MenuDialog as their buttonPrefab.
		dialogButton = EngineHost.Prefab(() => Btn("DialogButton", null, "", null).gameObject);

		defaultDialog = EngineHost.Prefab(() =>
		{
			GameObject root = Node("DefaultDialog", null);
			DefaultDialog d = root.AddComponent<DefaultDialog>();
			d.titleText = Label("title", root);
			d.bodyText = Label("body", root);
			d.buttonParentObj = Node("buttons", root);
			d.buttonPrefab = dialogButton;
			d.utScale = PopScale(root);
			return root;
		});
		// Only the three dialogs above get a resource path; the input panels, rows, reward dialog
		// and effects reach the scripts only through fields set in the scene builders.
		EngineHost.RegisterResource("Prefab/DefaultDialog", defaultDialog);

		menuDialog = EngineHost.Prefab(() =>
		{
			GameObject root = Node("MenuDialog", null);
			MenuDialog d = root.AddComponent<MenuDialog>();
			d.titleText = Label("title", root);
			d.buttonParentObj = Node("buttons", root);
			d.buttonPrefab = dialogButton;
			d.closeButton = Btn("close", root, "×", () => d.OnButtonClick(0)).gameObject;
			d.utScale = PopScale(root);
			return root;
		});
		EngineHost.RegisterResource("Prefab/MenuDialog", menuDialog);

		serverNoticeDialog = EngineHost.Prefab(() =>
		{
			GameObject root = Node("ServerNoticeDialog", null);
			ServerNoticeDialog d = root.AddComponent<ServerNoticeDialog>();
			d.rawImage = Node("image", root).AddComponent<RawImage>();
			d.bodyTextWithImage = Label("bodyWithImage", root);
			d.bodyTextOnly = Label("bodyOnly", root);
			// Both buttons pass their node name to one handler; neither is kept in a field of the
			// dialog.
			Btn("ok", root, "OK", () => d.OnButtonClick("ok"));
			Btn("close", root, "閉じる", () => d.OnButtonClick("close"));
			d.utScale = PopScale(root);
			return root;
		});
		EngineHost.RegisterResource("Prefab/ServerNoticeDialog", serverNoticeDialog);

		// Each change of the field's value calls OnTextChange and drops the new value, so the
		// panel has to read the text from the inputField that wire gives it.
		nameInputPanel = EngineHost.Prefab(() => InputPanel<NameInputPanel>("名前を入力してください",
			(p, f) => { p.inputField = f; f.onValueChanged.AddListener(v => p.OnTextChange()); }, (p, b) => p.OnButtonClick(b)));
		codeInputPanel = EngineHost.Prefab(() => InputPanel<DataTransferCodeInputPanel>("機種変更コードを入力してください",
			(p, f) => { p.inputField = f; f.onValueChanged.AddListener(v => p.OnTextChange()); }, (p, b) => p.OnButtonClick(b)));

		// The three row kinds share one layout and differ only in their root's name, which
		// Host.Click matches before any label.
		scrollRow = EngineHost.Prefab(() => Row("ScrollItem"));
		videoRow = EngineHost.Prefab(() => Row("VideoItem"));
		offerwallRow = EngineHost.Prefab(() => Row("OfferwallItem"));

		videoRewardDialog = EngineHost.Prefab(() =>
		{
			GameObject root = Node("VideoRewardResultDialog", null);
			VideoRewardResultDialog d = root.AddComponent<VideoRewardResultDialog>();
			d.titleText = Label("title", root, "ポイントゲット！");
			d.resultText = Label("result", root);
			d.bgEffect = Node("bgEffect", root);
			d.closeButton = Btn("close", root, "閉じる", () => d.OnButtonClick()).gameObject;
			d.baseUtScale = PopScale(root);
			// The result text scales in 0.1 s and fades from 0 to 1 over 0.5 s, both inside the 1
			// s run after a command.
			d.textUtScale = Tween<uTools.uTweenScale>(d.resultText.gameObject, 0.1f);
			d.textUtAlpha = Tween<uTools.uTweenAlpha>(d.resultText.gameObject, 0.5f);
			d.textUtAlpha.from = 0f;
			d.textUtAlpha.to = 1f;
			d.closeButtonUtScale = PopScale(d.closeButton);
			return root;
		});

		// Made without a RectTransform and with no sprite, so Host.Screen lists a food only after
		// something sets its sprite.
		food = EngineHost.Prefab(() =>
		{
			GameObject root = Node("Food", null, false);
			root.AddComponent<SpriteRenderer>();
			root.AddComponent<Food>();
			return root;
		});

		tapEffect = EngineHost.Prefab(() =>
		{
			GameObject root = Node("TapEffect", null, false);
			root.AddComponent<SpriteRenderer>().sprite = new Sprite { name = "tap_effect" }; // blank placeholder art
			// Animator.Update adds up Time.deltaTime and, once 1.5 s have passed, sends
			// OnAnimationFinish a single time to each MonoBehaviour here; the effect is still
			// listed after the tap's own 1 s and finishes during the next command that runs time.
			root.AddComponent<Animator>().clipLength = 1.5f; // outlasts the 1 s a command runs
			root.AddComponent<Animation>();
			return root;
		});

		starParticle = EngineHost.Prefab(() => Node("StarParticle", null, false));

		// Created by InitOnlyCreator on the first run only: a star effect that is kept into the
		// next scene and goes by itself after a while.
		firstBootStar = EngineHost.Prefab(() =>
		{
			GameObject root = Node("FirstBootStar", null, false);
			root.AddComponent<SpriteRenderer>().sprite = new Sprite { name = "first_boot_star" }; // blank placeholder art
			root.AddComponent<DontDestroyOnLoad>();
			root.AddComponent<AutoDestroy>().destroyWait = 5f; // outlasts the 3 s a start runs
			return root;
		});
	}

	/// <summary>
	/// Shared builder for the two input panels: the panel types share no base field, so the
	/// caller's wire sets that panel's inputField and hooks it, and click gets "ok" or "cancel".
	/// </summary>
	static GameObject InputPanel<T>(string title, System.Action<T, InputField> wire, System.Action<T, string> click) where T : MonoBehaviour
	{
		// The root is named after T and holds a type listed in Host.DialogTypes, so its texts and
		// input print under "--- dialogs".
		GameObject root = Node(typeof(T).Name, null);
		T panel = root.AddComponent<T>();
		Label("title", root, title);
		wire(panel, Node("input", root).AddComponent<InputField>());
		Btn("ok", root, "OK", () => click(panel, "ok"));
		Btn("cancel", root, "キャンセル", () => click(panel, "cancel"));
		return root;
	}

	static GameObject Row(string name)
	{
		// Must be a UI node, since the next line casts its transform to RectTransform.
		GameObject root = Node(name, null);
		((RectTransform)root.transform).sizeDelta = new Vector2(600, 120);
		ScrollItemContainer c = root.AddComponent<ScrollItemContainer>();
		root.AddComponent<Image>();
		// The Button sits on the row root, so the main, sub and rarity labels are its direct
		// children and print bracketed; a click goes to the container's OnMainButtonClick.
		c.button = root.AddComponent<Button>();
		c.button.onClick.AddListener(c.OnMainButtonClick);
		c.mainText = Label("main", root);
		c.subText = Label("sub", root);
		c.rarityText = Label("rarity", root);
		c.newImageObj = Node("new", root);
		Label("Text", c.newImageObj, "NEW");
		return root;
	}

	// ---- scenes

	static void BuildFirst()
	{
		new GameObject("FirstSceneManager").AddComponent<FirstSceneManager>();
		InitOnlyCreator creator = new GameObject("InitOnlyCreator").AddComponent<InitOnlyCreator>();
		creator.createPrefabList.Add(firstBootStar);
	}

	static ScrollMenuPanel Panel(string name, GameObject parent, GameObject rowPrefab)
	{
		GameObject root = Node(name, parent);
		// The panel starts inactive, so Host.Screen and Host.Click skip it and all inside it until
		// a script turns it on.
		root.SetActive(false);
		ScrollMenuPanel p = root.AddComponent<ScrollMenuPanel>();
		p.titleText = Label("title", root);
		p.subText = Label("sub", root);
		p.headerIconImage = Node("icon", root).AddComponent<Image>();
		p.utPosition = Tween<uTools.uTweenPosition>(root, 0.3f);
		p.utPosition.from = new Vector3(0, -Screen.height, 0);
		p.scrollBarObj = Node("scrollbar", root);
		p.scrollRect = Node("scroll", root).AddComponent<ScrollRect>();
		p.contentNodeObj = Node("content", p.scrollRect.gameObject);
		p.gridLayoutGroup = p.contentNodeObj.AddComponent<GridLayoutGroup>();
		// Every panel built here gets scrollRow; the shop's video and offerwall rows reach
		// ShopManager as separate prefabs.
		p.scrollItemContainerPrefab = rowPrefab;
		// Several "close" buttons can be active at once; Host.Click presses the last one in
		// scene-object order.
		Btn("close", root, "×", p.OnCloseButtonClick);
		return p;
	}

	static void BuildDefault()
	{
		GameObject cam = new GameObject("Main Camera");
		cam.AddComponent<Camera>();
		// Camera.main is found by type, so this is the camera Host.Screen uses: a dog at world (1,
		// 0.5) comes out 100 px right of and 50 px above the screen centre.
		cam.transform.position = new Vector3(0, 0, -10);
		new GameObject("BgCamera").AddComponent<BgCamera>();

		GameObject walkBg = new GameObject("WalkBg");
		SpriteRenderer walkBgRenderer = walkBg.AddComponent<SpriteRenderer>();
		walkBg.SetActive(false);

		// the dog
		GameObject dog = new GameObject("Player");
		dog.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
		// BoxCollider2D.Contains scales the size by lossyScale, so at scale 0.5 the hit box is 1.2
		// by 1 world units, 120 by 100 screen pixels, centred on the dog.
		dog.AddComponent<BoxCollider2D>().size = new Vector2(2.4f, 2f);
		Player player = dog.AddComponent<Player>();
		// With the parent scaled by 0.5 this point lies (-0.5, 0.1) world units from the dog.
		Node("mouse_pos", dog, false).transform.localPosition = new Vector3(-1f, 0.2f, 0);
		GameObject body = Node("sprite", dog, false);
		body.AddComponent<SpriteRenderer>();
		// This Animator gets no clipLength, so its Update returns at once and never sends
		// OnAnimationFinish.
		body.AddComponent<Animator>();
		player.tapEffectPrefab = tapEffect;

		// UI
		GameObject ui = Node("UICanvas", null);
		GameObject texts = Node("texts", ui);
		Text dayText = Label("day", texts);
		Text sizeText = Label("size", texts);
		Text foodText = Label("hunger", texts);
		Text stressText = Label("stress", texts);
		Text points = Label("points", texts);
		GameMoneyText money = points.gameObject.AddComponent<GameMoneyText>();
		money.textAfter = Define.CURRENCY;
		player.nameText = Label("name", texts);
		player.fukidashiImageObj = Node("fukidashi", ui);
		player.fukidashiImageObj.AddComponent<Image>();
		player.fukidashiText = Label("text", player.fukidashiImageObj);

		GameObject managers = new GameObject("Managers");
		ButtonManager buttonManager = managers.AddComponent<ButtonManager>();
		// Each main-bar and menu button sends OnButtonInput a word equal to its own node name, so
		// "click walk" and the manager's word match; only data_save and data_restore go to
		// DataTransferManager instead.
		UnityEngine.Events.UnityAction<string> input = buttonManager.OnButtonInput;

		GameObject buttons = Node("buttons", ui);
		GameObject walkButton = Btn("walk", buttons, "さんぽ", () => input("walk")).gameObject;
		GameObject remainPanel = Node("remain", walkButton);
		// The remain text's parent has no Button, so Host.Screen prints it unbracketed, while the
		// walk label is bracketed.
		Text remainText = Label("Text", remainPanel);
		Btn("food", buttons, "エサ", () => input("food"));
		GameObject collectionButton = Btn("collection", buttons, "おとし物", () => input("collection")).gameObject;
		GameObject newBadge = Node("new", collectionButton);
		Label("Text", newBadge, "NEW");
		Btn("shop", buttons, "ショップ", () => input("shop"));
		Btn("point", buttons, "ポイント", () => input("point"));
		Btn("menu", buttons, "メニュー", () => input("menu"));

		GameObject watchEnd = Btn("watch_end", ui, "鑑賞モード終了", () => input("watch_end")).gameObject;
		watchEnd.SetActive(false);

		// Added before the menu is built because data_save and data_restore bind its methods as
		// listeners, which needs the instance.
		DataTransferManager transfer = managers.AddComponent<DataTransferManager>();
		GameObject menu = Node("menuPanel", ui);
		Btn("menu_close", menu, "閉じる", () => input("menu_close"));
		Btn("picture", menu, "写真", () => input("picture"));
		GameObject nameButton = Btn("name", menu, "名前変更", () => input("name")).gameObject;
		GameObject watchButton = Btn("watch", menu, "鑑賞モード", () => input("watch")).gameObject;
		Btn("reset", menu, "リセット", () => input("reset"));
		Button bgmButton = Btn("bgm", menu, "BGM", () => input("bgm"));
		Btn("other_apps", menu, "他のアプリ", () => input("other_apps"));
		Btn("policy", menu, "プライバシーポリシー", () => input("policy"));
		Btn("review", menu, "レビュー", () => input("review"));
		Btn("option", menu, "設定", () => input("option"));
		Btn("data_save", menu, "データ保存", transfer.AddData);
		Btn("data_restore", menu, "データ復元", transfer.StartGetData);
		buttonManager.menuPanel = menu;
		buttonManager.menuPanelUTList = new List<uTools.uTweenAlpha> { Tween<uTools.uTweenAlpha>(menu, 0.3f) };
		// Only the end value is set here, besides the 0.3 s duration from Tween.
		buttonManager.menuPanelUTList[0].to = 1f;
		buttonManager.bgmConfigButtonText = bgmButton.GetComponentInChildren<Text>();
		buttonManager.nameInputPanelPrefab = nameInputPanel;
		buttonManager.parentCanvas = ui;
		buttonManager.nameButton = nameButton;
		buttonManager.watchButton = watchButton;
		transfer.codeInputPanelPrefab = codeInputPanel;
		transfer.parentCanvas = ui;

		// the native ad
		GameObject adCanvas = Node("NativeAdCanvas", null);
		GameObject adView = Node("view", adCanvas);
		adView.SetActive(false);
		NendAdNativeView view = adView.AddComponent<NendAdNativeView>();
		view.titleText = Node("title", adView).AddComponent<NendAdNativeText>();
		NendAdNative nend = adCanvas.AddComponent<NendAdNative>();
		nend.views = new[] { view };
		nend.adTitle = "【PR】広告のタイトルがここに入ります";
		NendNativeAd nativeAd = adCanvas.AddComponent<NendNativeAd>();
		nativeAd.viewObj = adView;
		nativeAd.nendAdNative = nend;
		nativeAd.nendAdNativeView = view;
		nativeAd.titleText = view.titleText;
		nativeAd.utScale = PopScale(adView);
		nativeAd.isTimerHide = true;
		nativeAd.hideSec = 10f;
		nativeAd.reloadSec = 5f;
		// When AdLoaded is invoked on the NendAdNative, this listener passes it on to
		// NendNativeAd.OnLoaded.
		nend.AdLoaded.AddListener(nativeAd.OnLoaded);

		// the menus
		GameObject menus = Node("MenuCanvas", null);
		ItemManager items = managers.AddComponent<ItemManager>();
		items.itemMenuPanel = Panel("CollectionPanel", menus, scrollRow);
		items.itemDetailMenuPanel = Panel("CollectionDetailPanel", menus, scrollRow);
		items.itemButtonNewImageObj = newBadge;
		ShopManager shop = managers.AddComponent<ShopManager>();
		shop.shopMenuPanel = Panel("ShopPanel", menus, scrollRow);
		shop.itemMenuSpButtonPrefab = videoRow;
		shop.itemMenuSpButtonPrefab2 = offerwallRow;
		shop.videoRewardResultDialogPrefab = videoRewardDialog;

		// the managers the scripts find
		AppManager app = managers.AddComponent<AppManager>();
		app.nativeAdCanvas = adCanvas;
		app.buttons = buttons;
		app.texts = texts;
		app.watchEndButton = watchEnd;
		app.dayText = dayText;
		GrowManager grow = managers.AddComponent<GrowManager>();
		grow.player = dog;
		grow.sizeText = sizeText;
		managers.AddComponent<StressManager>().stressText = stressText;
		FoodManager foodManager = managers.AddComponent<FoodManager>();
		foodManager.foodPrefab = food;
		foodManager.foodText = foodText;
		WalkManager walk = managers.AddComponent<WalkManager>();
		walk.walkButtonRemainTextPanel = remainPanel;
		walk.walkButtonRemainText = remainText;
		walk.walkBgSpriteRenderer = walkBgRenderer;
		walk.uiCanvas = ui;
		walk.nativeAdCanvas = adCanvas;
		walk.starParticlePrefab = starParticle;
		managers.AddComponent<BgmManager>();
		managers.AddComponent<ConfigManager>();
		managers.AddComponent<TrickManager>();
		managers.AddComponent<AdManager>();
		managers.AddComponent<TapJoyManager>();
		managers.AddComponent<CameraFade>();
		GameObject analytics = new GameObject("GoogleAnalytics");
		GoogleAnalytics ga = analytics.AddComponent<GoogleAnalytics>();
		ga.profileId = "UA-EXAMPLE";
		ga.appname = Define.APP_ID;
		ga.appversion = Define.BUNDLE_VERSION;
		new GameObject("DebugManager").AddComponent<DebugManager>();
	}
}
