/*
 * Builds a small city in code, then drives the mailbox and the quest items of Find missions
 * through taps and frames. Each test checks the glint, conversations, popups, currency and mission
 * records. Each test calls BuildCity first, because it resets the engine host and creates the
 * player and managers the helpers use. Mailbox and QuestItem then attach scene objects whose
 * private fields are filled while the objects are inactive. Player is read through its singleton,
 * so every assertion sees the player of the latest build.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The mailbox (glint, empty mail, delivery, payment) and the quest items of Find missions,
// in the city as the program builds it; then the rules they rest on.
public class CityMissionTests : IDisposable
{
	/// <summary>
	/// Any exception the engine host collected during the test fails it here, even one the engine
	/// only logged.
	/// </summary>
	public void Dispose() { Assert.Empty(EngineHost.Exceptions); }

	static Player player { get { return Player.instance; } }

	// Databases, player, missions, city camera (also the camera holder), character, clock,
	// controller, GUI camera with its middle anchor, and the GUI's mission flag icon.
	static void BuildCity(int coins, params int[] missions)
	{
		// Reset comes first, so each test starts from an empty host with no objects or singletons
		// left from an earlier test.
		EngineHost.Reset();
		new GameObject("GameManager").AddComponent<GameManager>();
		new GameObject("Player").AddComponent<Player>();
		new GameObject("CommunicatorManager").AddComponent<CommunicatorManager>();
		// Coins are added before any mission, so every currency assertion counts from exactly this
		// amount.
		player.AddCurrency(CurrencyType.Coins, coins);
		// These missions are active before the mailbox or quest items are created.
		foreach (int uid in missions) player.AddMission(uid, false);
		var camera = new GameObject("Camera").AddComponent<Camera>();
		camera.tag = "MainCamera";
		camera.orthographic = true;
		camera.transform.position = new Vector3(0f, 0f, -10f);
		var character = new GameObject("Character").AddComponent<CityCharacter>();
		var controller = new GameObject("City").AddComponent<CityController>();
		EngineHost.SetField(controller, "_pinchZoomer", camera.gameObject.AddComponent<CameraPinchZoomer>());
		EngineHost.SetField(controller, "_cityCharacter", character);
		EngineHost.SetField(controller, "_communicator", new GameObject("Communicator").AddComponent<Communicator>());
		EngineHost.SetField(controller, "_cameraHolder", camera.transform);
		var gui = new GameObject("GUICamera");
		// The object stays inactive while components are added, so the fields set through SetField
		// are in place before Awake runs on activation.
		gui.SetActive(false);
		var guiCamera = gui.AddComponent<Camera>();
		guiCamera.orthographic = true;
		guiCamera.orthographicSize = 384f;
		guiCamera.depth = 1f;
		// The GUI camera draws only the UI layer, and the flying item copy is later expected on
		// that layer.
		guiCamera.cullingMask = 1 << LayerMask.NameToLayer("UI");
		// The GUI parts sit around x = 5000, away from the city camera at the origin; the anchor
		// and the mission flag are placed around this point.
		gui.transform.position = new Vector3(5000f, 0f, -10f);
		EngineHost.SetField(gui.AddComponent<GUICamera>(), "_anchorMiddleCenter", Child(gui, "Anchor", 5000f, 0f, 200f).transform);
		gui.SetActive(true);
		var gameUI = Child(gui, "GameUI", 5000f, 0f, 0f);
		// Deactivated again for the same reason: GameUI must have its mission flag icon before it
		// wakes.
		gameUI.SetActive(false);
		EngineHost.SetField(gameUI.AddComponent<GameUI>(), "_missionFlagIcon", Child(gameUI, "MissionFlag", 5400f, 300f, 0f).transform);
		gameUI.SetActive(true);
	}

	/// <summary>
	/// The child is parented without keeping its world position, and then its world position is
	/// set, so x, y and z are world coordinates whatever the parent's transform.
	/// </summary>
	static GameObject Child(GameObject parent, string name, float x, float y, float z)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		go.transform.position = new Vector3(x, y, z);
		return go;
	}

	// The mailbox as the scene holds it: its item's tap also starts Interact.
	static CityMailbox Mailbox()
	{
		var go = new GameObject("Mailbox");
		// Stays inactive while its animator states and fields are filled in, so CityMailbox starts
		// with all of them.
		go.SetActive(false);
		var animator = go.AddComponent<Animator>();
		// Idle loops as the resting state; tap is the half-second state the empty-mailbox test
		// expects after a tap.
		animator.states.Add(new AnimatorState { name = "ShopBuilding_AnimIdle", length = 1f, loop = true });
		animator.states.Add(new AnimatorState { name = "ShopBuilding_AnimTap", length = 0.5f });
		var mailbox = go.AddComponent<CityMailbox>();
		EngineHost.SetField(mailbox, "_animator", animator);
		EngineHost.SetField(mailbox, "_uiItem", go.AddComponent<tk2dUIItem>());
		EngineHost.SetField(mailbox, "_collider", go.AddComponent<BoxCollider>());
		EngineHost.SetField(mailbox, "_glint", Child(go, "Glint", 0f, 0.5f, 0f));
		EngineHost.SetField(mailbox, "_emptyConvo", Resources.Load<Conversation>("Conversations/Mailbox_Empty"));
		EngineHost.SetField(mailbox, "_gotMailConvo", Resources.Load<Conversation>("Conversations/Mailbox_GotMail"));
		go.SetActive(true);
		go.GetComponent<tk2dUIItem>().OnClick += mailbox.Interact;
		return mailbox;
	}

	static CityQuestItem QuestItem(string guid, int itemUID, float x, bool unique = false, bool alwaysVisible = false)
	{
		var go = new GameObject("QuestItem_" + guid);
		// Inactive until every field is set; the model is a child placed at world (x, 1).
		go.SetActive(false);
		var model = Child(go, "Model", x, 1f, 0f).AddComponent<CityQuestItemModel>();
		model.uiItem = model.gameObject.AddComponent<tk2dUIItem>();
		model.boxCollider = model.gameObject.AddComponent<BoxCollider>();
		model.transformLink = model.gameObject.AddComponent<TransformLink>();
		model.glint = Child(model.gameObject, "Glint", x, 1f, 0f);
		var item = go.AddComponent<CityQuestItem>();
		EngineHost.SetField(item, "_guid", guid);
		EngineHost.SetField(item, "_itemUID", itemUID);
		EngineHost.SetField(item, "_itemModel", model);
		// Unique items record their guid among the player's collected glints when found;
		// always-visible items show with no mission but cannot be collected, as QuestItemRules
		// checks.
		EngineHost.SetField(item, "_isUnique", unique);
		EngineHost.SetField(item, "_isAlwaysVisible", alwaysVisible);
		go.SetActive(true);
		return item;
	}

	/// <summary>
	/// Finds the glint by its child name; it is the same object the mailbox was given as _glint.
	/// </summary>
	static GameObject Glint(CityMailbox mailbox) { return mailbox.transform.Find("Glint").gameObject; }
	static bool Shown(CityQuestItem item) { return item.itemModel.gameObject.activeSelf; }
	/// <summary>
	/// A conversation counts as showing only while the dialogue tree singleton exists and is
	/// active.
	/// </summary>
	static bool Talking() { return DialogueTree.instance != null && DialogueTree.instance.gameObject.activeSelf; }

	// Taps through the conversation showing; returns its name.
	static string FinishConversation()
	{
		Assert.True(Talking());
		// The name is read before tapping, because the tree closes once the conversation ends.
		string name = DialogueTree.instance.conversation.name;
		var tapArea = DialogueTree.instance.GetComponentInChildren<tk2dUIItem>();
		// At most ten tap-and-frame steps, which bounds a stuck conversation; the assertion after
		// the loop fails if it is still showing.
		for (int i = 0; i < 10 && Talking(); i++) { EngineHost.Tap(tapArea); EngineHost.Frame(); }
		Assert.False(Talking());
		return name;
	}

	/// <summary>
	/// Returns null when no popup exists, which the empty-mailbox test relies on.
	/// </summary>
	static PopupDialog Popup() { return UnityEngine.Object.FindObjectOfType<PopupDialog>(); }
	static void TapButton(PopupDialog popup, string name) { EngineHost.Tap(popup.transform.Find(name).GetComponent<tk2dUIItem>()); EngineHost.Frame(); }

	[Fact]
	public void MailboxGlintsWhileAMailboxMissionIsActive()
	{
		// With no mission the glint stays off; adding the delivery (3) and the payment (4) turns
		// it on with no frame in between.
		BuildCity(100);
		var mailbox = Mailbox();
		EngineHost.Frame();
		Assert.False(Glint(mailbox).activeSelf);
		player.AddMission(3, false);
		player.AddMission(4, false);
		Assert.True(Glint(mailbox).activeSelf);
		// The missions are taken from the last: the payment, then the delivery.
		EngineHost.Tap(mailbox.GetComponent<tk2dUIItem>());
		// Paying the postage leaves the delivery, so the glint stays on and the next conversation
		// is the got-mail one.
		TapButton(Popup(), "ConfirmButton");
		EngineHost.Frame();
		Assert.True(Glint(mailbox).activeSelf);
		Assert.Equal("Mailbox_GotMail", FinishConversation());
		EngineHost.Frame();
		// The glint goes off only when both mailbox missions are done.
		Assert.False(Glint(mailbox).activeSelf);
	}

	[Fact]
	public void EmptyMailboxShowsTheEmptyConversation()
	{
		// Mission 2 is the Find mission of the quest item tests, not a mailbox one, so the mailbox
		// has nothing for it.
		BuildCity(0, 2);
		var mailbox = Mailbox();
		EngineHost.Tap(mailbox.GetComponent<tk2dUIItem>());
		EngineHost.Frame();
		// The tap animation plays even when the mailbox is empty.
		Assert.True(mailbox.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("ShopBuilding_AnimTap"));
		Assert.Equal("Mailbox_Empty", FinishConversation());
		Assert.True(player.HasActiveMission(2));
		// An empty mailbox creates no payment popup.
		Assert.Null(Popup());
	}

	[Fact]
	public void DeliveryPlaysTheConversationCompletesAndRewards()
	{
		BuildCity(10, 3);
		var mailbox = Mailbox();
		EngineHost.Tap(mailbox.GetComponent<tk2dUIItem>());
		// The conversation appears at the tap with the speaker name and the line as its two texts,
		// and the mission is not completed until it ends.
		Assert.Equal(new[] { "Mailbox", "You've got mail!" }, DialogueTree.instance.GetComponentsInChildren<TMPro.TextMeshPro>().Select(t => t.text));
		Assert.False(player.HasMissionCompleted(3));
		Assert.Equal("Mailbox_GotMail", FinishConversation());
		EngineHost.Frame();
		Assert.True(player.HasMissionCompleted(3));
		Assert.False(player.HasActiveMission(3));
		// The player starts with 10 coins and ends with 60, so the delivery pays 50.
		Assert.Equal(60, player.currency);
	}

	[Fact]
	public void PaymentConfirmedTakesTheCoinsAndCompletes()
	{
		BuildCity(100, 4);
		var mailbox = Mailbox();
		EngineHost.Tap(mailbox.GetComponent<tk2dUIItem>());
		var popup = Popup();
		Assert.Equal("Send a parcel", popup.headerText.text);
		Assert.Equal("Pay the postage to send the parcel.", popup.descriptionText.text);
		// The amount is the 30-coin postage, written as a sprite tag followed by the number; 100 -
		// 30 gives the 70 checked after confirming.
		Assert.Equal("<sprite name=\"icon_currency_coin\" tint=1>30", popup.amountText.text);
		// Character input is held while the popup is up and is given back when it closes.
		Assert.False(CityController.instance.cityCharacter.AllowInput);
		TapButton(popup, "ConfirmButton");
		Assert.False(popup.gameObject.activeSelf);
		Assert.Equal(70, player.currency);
		Assert.True(player.HasMissionCompleted(4));
		Assert.True(CityController.instance.cityCharacter.AllowInput);
		Assert.False(Glint(mailbox).activeSelf);
	}

	[Fact]
	public void PaymentShortOfCoinsCannotConfirmAndCancelTakesNothing()
	{
		// 29 coins is one short of the 30 postage, so confirming leaves the popup open and takes
		// nothing.
		BuildCity(29, 4);
		var mailbox = Mailbox();
		EngineHost.Tap(mailbox.GetComponent<tk2dUIItem>());
		var popup = Popup();
		TapButton(popup, "ConfirmButton");
		Assert.True(popup.gameObject.activeSelf);
		Assert.False(CityController.instance.cityCharacter.AllowInput);
		TapButton(popup, "CancelButton");
		Assert.False(popup.gameObject.activeSelf);
		Assert.Equal(29, player.currency);
		Assert.True(player.HasActiveMission(4));
		Assert.False(player.GetMissionData(4).completed);
		Assert.True(CityController.instance.cityCharacter.AllowInput);
		Assert.True(Glint(mailbox).activeSelf);
		// Asked again with enough coins, the same pooled popup can confirm.
		player.AddCurrency(CurrencyType.Coins, 1);
		EngineHost.Tap(mailbox.GetComponent<tk2dUIItem>());
		// FindObjectOfType returns the same instance, so the popup is reused rather than created
		// again.
		Assert.Same(popup, Popup());
		TapButton(popup, "ConfirmButton");
		// 30 coins less the 30 postage leaves 0.
		Assert.Equal(0, player.currency);
		Assert.True(player.HasMissionCompleted(4));
	}

	[Fact]
	public void TwoFoundItemsCompleteTheFindMission()
	{
		BuildCity(0);
		// Both items are item 500, so either one counts toward mission 2; only parcel_a is unique.
		var unique = QuestItem("parcel_a", 500, -1f, unique: true);
		var other = QuestItem("parcel_b", 500, 1f);
		EngineHost.Frame();
		// Before the mission starts, no item shows and none can be collected.
		Assert.False(Shown(unique) || unique.canCollect || Shown(other));
		player.AddMission(2, false);
		Assert.True(Shown(unique) && unique.canCollect && other.canCollect && unique.itemModel.glint.activeSelf);

		EngineHost.Tap(unique.itemModel.uiItem);
		// The collected model is copied to the scene root, where it is the only model without a
		// parent, and moved to the UI layer.
		var copy = UnityEngine.Object.FindObjectsOfType<CityQuestItemModel>().Single(m => m.transform.parent == null);
		Assert.Equal(LayerMask.NameToLayer("UI"), copy.gameObject.layer);
		Assert.False(Shown(unique) || unique.canCollect);
		Assert.True(player.HasCollectedGlintGUID("parcel_a"));
		Assert.Equal(new[] { "parcel_a" }, player.GetMissionData(2).collectedGUIDs);
		Assert.Equal(1, player.GetMissionData(2).progress);
		// After 0.85 s the copy is within one unit of the mission flag icon; 0.4 s later it is
		// destroyed, which Unity's bool conversion reports as false.
		EngineHost.Run(0.85f);
		Assert.True(Vector3.Distance(GameUI.instance.missionFlagIcon.position, copy.transform.position) < 1f);
		EngineHost.Run(0.4f);
		Assert.False(copy);

		EngineHost.Tap(other.itemModel.uiItem);
		// The second find completes the mission, which pays 100 coins to a player who started with
		// 0.
		Assert.True(player.HasMissionCompleted(2));
		// parcel_b is not unique, so it is not recorded as a collected glint.
		Assert.False(player.HasCollectedGlintGUID("parcel_b"));
		Assert.Equal(100, player.currency);
		Assert.False(Shown(unique) || Shown(other) || other.canCollect);
	}

	[Fact]
	public void QuestItemRules()
	{
		BuildCity(0);
		// parcel_a is marked collected before any item exists, as if it had been found under an
		// earlier mission.
		player.CollectGlint("parcel_a", 0);
		var unique = QuestItem("parcel_a", 500, -1f, unique: true);
		var other = QuestItem("parcel_b", 500, 1f);
		var always = QuestItem("statue", 501, 3f, alwaysVisible: true);
		player.AddMission(2, false);
		EngineHost.Frame();
		// A unique item already collected stays hidden under a new mission; one with no mission
		// shows only when always visible, and cannot be collected.
		Assert.False(Shown(unique) || unique.canCollect);
		Assert.True(Shown(always) && !always.canCollect && !always.itemModel.glint.activeSelf);
		Assert.True(Shown(other) && other.canCollect);
		// Zoomed out, a tap is ignored.
		EngineHost.SetField(CityController.instance.pinchZoomer, "<isZoomedOut>k__BackingField", true);
		EngineHost.Tap(other.itemModel.uiItem);
		// Progress stays 0 and the item can still be collected, so the ignored tap changed
		// nothing.
		Assert.Equal(0, player.GetMissionData(2).progress);
		Assert.True(other.canCollect);
	}
}
