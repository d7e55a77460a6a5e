/*
 * Builds a city in code and drives NPC and path-node entities through their state lists. Each test
 * resets the engine and creates the managers, camera, controller and Communicator clock. It then
 * adds entities whose serialized fields, including the state lists, are set before the object
 * wakes. Tests change save data, player data or the clock and check the state each entity applies.
 * Applying a state is meant to show the NPC body, its landmark icon, tap handling and dialogue, or
 * a path node's overridden values. A later Theory and Facts pin the state-scan, comparison,
 * mission and character-type rules, plus map taps.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using S = CityEntityState;

// City entity states and their conditions, the NPC on the map, its news flash,
// and the path node overrides; then the rules they rest on.
public class CityEntityTests : IDisposable
{
	// Game code that threw inside a message or coroutine fails the test.
	public void Dispose() { Assert.Empty(EngineHost.Exceptions); }

	// Sets serialized fields as a scene would: pairs of field name and value.
	static T Set<T>(T target, params object[] fields)
	{
		// Even indices are field names and odd ones their values; an odd count reads past the end
		// and throws. It returns target so calls can nest, as in BuildCity.
		for (int i = 0; i < fields.Length; i += 2) EngineHost.SetField(target, (string)fields[i], fields[i + 1]);
		return target;
	}

	// The city as the program builds it: databases, player, tutorial, audio, day/night, camera,
	// character, clock (a 4 s day, night from 2 s) and controller.
	static void BuildCity()
	{
		new GameObject("GameManager").AddComponent<GameManager>();
		new GameObject("Player").AddComponent<Player>();
		new GameObject("Tutorial").AddComponent<CoreGameTutorial>();
		new GameObject("Audio").AddComponent<GFAudioManager>();
		new GameObject("DayNight").AddComponent<DayNightCard>();
		var camera = new GameObject("Camera").AddComponent<Camera>();
		// The MainCamera tag lets Camera.main find this camera, which the map-tap test uses to
		// convert world points.
		camera.tag = "MainCamera";
		camera.orthographic = true;
		camera.orthographicSize = 5f;
		camera.transform.position = new Vector3(0f, 0f, -10f);
		Set(new GameObject("City").AddComponent<CityController>(), "_pinchZoomer", camera.gameObject.AddComponent<CameraPinchZoomer>(), "_cameraHolder", camera.transform,
			"_cityCharacter", new GameObject("Character").AddComponent<CityCharacter>(),
			"_communicator", Set(new GameObject("Communicator").AddComponent<Communicator>(), "_dayLength", 4f, "_nightStart", 2f));
	}

	// A state as the inspector makes it: its name, then pairs of field name (without "_") and value.
	static T State<T>(string name, params object[] fields) where T : S
	{
		// The state type must have a constructor taking just the name string.
		var state = (T)Activator.CreateInstance(typeof(T), name);
		// Path-node states first get fresh override settings, so a later "overrideSettings" pair
		// replaces them.
		if (state is CityEntityStatePathNode) Set(state, "_overrideSettings", new CityEntityStatePathNode.PathNodeOverrideSettings());
		// Field names gain "_" here, so "useTrigger" sets _useTrigger.
		for (int i = 0; i < fields.Length; i += 2) EngineHost.SetField(state, "_" + fields[i], fields[i + 1]);
		return state;
	}

	static CityEntityStateNPC N(string name, params object[] fields) { return State<CityEntityStateNPC>(name, fields); }

	static CityEntityNPC Npc(params CityEntityStateNPC[] states)
	{
		// The object stays inactive until _npcUID and _states are set, so the NPC wakes with its
		// states in place. The collider and tk2dUIItem are what taps land on.
		var go = new GameObject("NPC");
		go.SetActive(false);
		go.AddComponent<BoxCollider>();
		go.AddComponent<tk2dUIItem>();
		var npc = Set(go.AddComponent<CityEntityNPC>(), "_npcUID", "npc_citizen", "_states", states);
		go.SetActive(true);
		return npc;
	}

	// The entity on an (inactive) authored node, then woken.
	static CityEntityPathNode Node(PathNode authored, params CityEntityStatePathNode[] states)
	{
		// NewNode made the object inactive, so the entity wakes with _pathNode and _states already
		// set.
		var entity = Set(authored.gameObject.AddComponent<CityEntityPathNode>(), "_pathNode", authored, "_states", states);
		authored.gameObject.SetActive(true);
		return entity;
	}

	static PathNode NewNode(string name) { var go = new GameObject(name); go.SetActive(false); return go.AddComponent<PathNode>(); }

	static Conversation Convo(string name) { return Resources.Load<Conversation>("Conversations/" + name); }

	static void RunUntil(Func<bool> done, float seconds = 150f)
	{
		// Frames of 0.25 s, so the default 150 s allows up to 600 frames; a timeout fails the
		// assert.
		for (float t = 0f; t < seconds && !done(); t += 0.25f) EngineHost.Frame(0.25f);
		Assert.True(done());
	}

	// One state for each condition group: the last valid one is applied.
	static T[] EveryConditionGroup<T>() where T : S
	{
		// The mask holds Raven and Cyborg, so setting the player's type to Raven satisfies it.
		var raven = CityCharacterType.Raven | CityCharacterType.Cyborg;
		// The order matters to the first test. Each player change there makes the next state valid
		// while the earlier ones stay valid. Because the last valid state wins, the applied name
		// steps down this list one by one.
		return new[] {
			State<T>("tournament", "useTournamentCondition", true, "tournamentCondition", new S.Condition_Tournament { tournamentName = "Cup", hasOrNot = IsOrNot.Is }),
			State<T>("trigger", "useTrigger", true, "triggerName", "gate"),
			State<T>("tutorial", "useTutorialStep", true, "tutorialStepConditions", new[] { new S.Condition_TutorialStep { step = CoreGameTutorial.Step.FirstCast } }),
			State<T>("item", "useItemCondition", true, "itemCondition", new S.Condition_Item { itemUID = 5, comparison = Comparison.AtLeast, amount = 2 }),
			State<T>("coins", "useCurrencyCondition", true, "currencyCondition", new S.Condition_Currency { type = CurrencyType.Coins, comparison = Comparison.AtLeast, amount = 100 }),
			State<T>("raven", "usePlayerCharacterType", true, "playerCharacterType", raven),
			State<T>("defeated", "useHasDefeatedNPC", true, "npcDefeatedConditions", new[] { new S.Condition_NPCDefeated { npcGuid = "boss" } }),
			State<T>("figure", "useFigureConditions", true, "figureConditions", new[] { new S.Condition_Figure { type = S.FigureConditionType.Character, figureUID = 2, comparison = Comparison.AtLeast, inParty = true } }),
			State<T>("convo", "useConversationPlayed", true, "conversationPlayed", Convo("Citizen_Greeting")),
			State<T>("night", "useTimeOfDay", true, "timeOfDay", TimeOfDay.Night),
			State<T>("mission", "useMissionConditions", true, "missionConditions", new[] { new S.Condition_Mission { missionUID = 3, state = S.MissionState.Complete, daysAfter = 1 } }),
			State<T>("news", "useNewsFlash", true, "newsFlash", new S.Condition_NewsFlash { uid = 1, state = S.MissionState.Active }),
		};
	}

	[Fact]
	public void EntitiesApplyTheLastValidStateAndFollowEveryConditionGroup()
	{
		EngineHost.Reset();
		// A completed "Cup" in the save makes the first state valid from the start.
		SaveUtility.SetString("Player", "{\"completedTournaments\":[\"Cup\"]}");
		BuildCity();
		var npc = Npc(EveryConditionGroup<CityEntityStateNPC>());
		var node = Node(NewNode("Node"), EveryConditionGroup<CityEntityStatePathNode>());
		EngineHost.Frame();
		void Expect(string name) { Assert.Equal(name, npc.activeState?.name); Assert.Equal(name, node.activeState?.name); }
		var player = Player.instance;
		Expect("tournament");
		player.SetTrigger("gate"); Expect("trigger");
		CoreGameTutorial.instance.CompleteStep(CoreGameTutorial.Step.FirstCast); Expect("tutorial");
		player.AddItem(5, 2); Expect("item");
		player.AddCurrency(CurrencyType.Coins, 100); Expect("coins");
		CityCharacter.characterType = CityCharacterType.Raven; Expect("raven");
		player.AddToDefeatedNPCs("boss"); Expect("defeated");
		// Owning figure 2 is not enough, because the condition also needs it in the party.
		player.AddCharacter(GameManager.instance.characterDatabase.GetCharacter(2), 1); Expect("defeated");
		player.SetActiveParty(player.characters); Expect("figure");
		player.SetConversationPlayed(Convo("Citizen_Greeting")); Expect("convo");
		RunUntil(() => !Communicator.instance.isDayTime); Expect("night");
		player.AddMission(3, false);
		// The mission has daysAfter 1, so completing it leaves "night" in place until the next
		// daytime.
		player.CompleteMission(3); Expect("night");
		RunUntil(() => Communicator.instance.isDayTime); Expect("mission");
		RunUntil(() => Communicator.instance.IsActiveNewsFlash(1)); Expect("news");
	}

	[Fact]
	public void NpcShowsItsBodyTakesTapsOpensItsConversationAndFollowsZoomAndHiding()
	{
		EngineHost.Reset();
		BuildCity();
		// "greet" comes after "main" and waits on trigger "hello". Once valid, it wins and opens
		// its conversation at once.
		var greet = N("greet", "useTrigger", true, "triggerName", "hello", "immediateConversation", Convo("Citizen_Greeting"));
		var npc = Npc(N("main", "mainConversation", Convo("Citizen_Main")), greet);
		// The NPC stands at x = 2 and the city character at the origin, which puts the character
		// to its left.
		npc.transform.position = new Vector3(2f, 0f, 0f);
		EngineHost.Frame();
		CityNPCNew body = npc.cityNPC;
		Assert.Equal("NPC_Citizen", body.name);
		Assert.Same(npc.transform, body.transform.parent);
		Assert.True(body.iconHolder.gameObject.activeSelf);    // the Find mission not yet taken
		Assert.Equal("gui_citynotifiers_missionbubble", body.landmark.icon.sprite.CurrentSprite.name);

		UnityEngine.Object.Destroy(body.animatorController);    // a tk2d animator without a controller still follows the zoom
		EngineHost.Frame();
		// Scroll(-10) turns off both renderers and makes a tap open no dialogue; Scroll(10) brings
		// the renderers back.
		EngineHost.Scroll(-10f);
		Assert.False(body.animatorTk2d.renderersEnabled || body.iconRenderer.enabled);
		EngineHost.Tap(npc.GetComponent<tk2dUIItem>());
		Assert.True(DialogueTree.instance == null);
		EngineHost.Scroll(10f);
		Assert.True(body.animatorTk2d.renderersEnabled && body.iconRenderer.enabled);

		EngineHost.Tap(npc.GetComponent<tk2dUIItem>());
		Assert.True(body.animator.GetCurrentAnimatorStateInfo(0).IsName("NPC_City_tap"));
		Assert.Contains(GFAudioManager.instance.GetComponents<AudioSource>(), s => s.clip.name == "sfx_city_touchnpc");
		Assert.True(body.animatorTk2d.isFlipped);    // the character stands to its left
		var dialogue = DialogueTree.instance;
		Assert.Contains("Could you look for it", dialogue.transform.Find("Line").GetComponent<TMPro.TextMeshPro>().text);
		EngineHost.Tap(dialogue.GetComponentInChildren<tk2dUIItem>());
		// Two taps step through the conversation, and the next frame closes it.
		EngineHost.Tap(dialogue.GetComponentInChildren<tk2dUIItem>());
		EngineHost.Frame();
		Assert.False(dialogue.gameObject.activeSelf);
		Assert.Equal(Vector3.zero, CityController.instance.cityCharacter.transform.position);    // taps on the NPC and the dialogue do not walk
		// Finishing the main conversation stores 1 under its name, starts mission 2 and hides the
		// mission icon.
		Assert.Equal(1, SaveUtility.GetInt("Citizen_Main"));
		Assert.True(Player.instance.HasActiveMission(2));
		Assert.False(body.iconHolder.gameObject.activeSelf);

		// Hiding removes the body and disables taps; unhiding restores both.
		npc.isHidden = true;
		Assert.False(body.gameObject.activeSelf || npc.GetComponent<tk2dUIItem>().enabled);
		npc.isHidden = false;
		Assert.True(body.gameObject.activeSelf && npc.GetComponent<tk2dUIItem>().enabled);

		Player.instance.SetTrigger("hello");
		// The trigger makes "greet" the last valid state, and it reopens the same dialogue object
		// with its own conversation.
		Assert.True(dialogue.gameObject.activeSelf && dialogue.conversation == Convo("Citizen_Greeting"));
	}

	[Fact]
	public void NewsFlashForTheNpcsShopShowsItsIconAndCountdownUntilItEnds()
	{
		EngineHost.Reset();
		BuildCity();
		var npc = Npc(N("main"));
		EngineHost.Frame();
		var landmark = npc.cityNPC.landmark;
		// The countdown is the first active child of the icon sprite; null means no timer is
		// showing.
		Transform Timer() { return landmark.icon.sprite.transform.Cast<Transform>().FirstOrDefault(t => t.gameObject.activeSelf); }
		Assert.Equal("gui_citynotifiers_npc", landmark.icon.sprite.CurrentSprite.name);

		RunUntil(() => Communicator.instance.IsActiveNewsFlash(1));
		Assert.Equal(("gui_citynotifiers_newsflash", false, 0.85f), (landmark.icon.sprite.CurrentSprite.name, landmark.zoomedInSettings.hideAtMinScale, landmark.zoomedInSettings.minScale));
		Assert.Equal("02:00", Timer().GetComponent<TMPro.TextMeshPro>().text);
		// Thirty seconds in 0.5 s frames. The shown time may land a second either side of the
		// boundary, hence both strings.
		EngineHost.Run(30f, 0.5f);
		Assert.Contains(Timer().GetComponent<TMPro.TextMeshPro>().text, new[] { "01:30", "01:29" });

		RunUntil(() => Player.instance.HasCompletedNewsFlash(1));
		Assert.Equal(("gui_citynotifiers_npc", true, 0.5f), (landmark.icon.sprite.CurrentSprite.name, landmark.zoomedInSettings.hideAtMinScale, landmark.zoomedInSettings.minScale));
		Assert.Null(Timer());
	}

	[Fact]
	public void PathNodeStateOverridesTheNodeAndTheNullStateRestoresIt()
	{
		EngineHost.Reset();
		BuildCity();
		var node = NewNode("Door");
		var other = NewNode("Other");
		node.teleportNode = other;
		node.loadSceneName = "Tower";
		node.triggerName = "door";
		var settings = new CityEntityStatePathNode.PathNodeOverrideSettings {
			overrideIsActive = true, isActiveOverride = false,
			overrideTeleportToNode = true, teleportToNodeOverride = false, teleportNodeOverride = node,
			overrideLoadScene = true, loadSceneOverride = true, loadSceneNameOverride = "Mall", startAtNodeNamedOverride = "Gate",
			overrideSetTrigger = true, setTriggerOverride = false, triggerNameOverride = "mall",
		};
		var entity = Node(node, State<CityEntityStatePathNode>("closed", "useTrigger", true, "triggerName", "close", "overrideSettings", settings));
		EngineHost.Frame();
		// Trigger "close" is unset, so no state is valid and the node keeps its authored values.
		Assert.Null(entity.activeState);
		Assert.True(node.isActive);

		Player.instance.SetTrigger("close");
		// Only the fields whose override flag is set change: the node turns inactive, teleporting
		// is off, the scene load goes to "Mall" at "Gate", and the trigger becomes "mall".
		Assert.Equal((false, false, other, true, "Mall", "Gate", "mall"), (node.isActive, node.teleportToNode, node.teleportNode, node.loadScene, node.loadSceneName, node.startAtNodeNamed, node.triggerName));

		Player.instance.UnsetTrigger("close");
		// Going back to the null state restores every authored value, including the unset
		// startAtNodeNamed.
		Assert.Equal((true, false, other, false, "Tower", null, "door"), (node.isActive, node.teleportToNode, node.teleportNode, node.loadScene, node.loadSceneName, node.startAtNodeNamed, node.triggerName));
	}

	// Rules the tests above rest on.

	[Theory]
	[InlineData(Comparison.EqualTo, 3, true)]
	[InlineData(Comparison.MoreThan, 3, false)]
	[InlineData(Comparison.MoreThan, 2, true)]
	[InlineData(Comparison.LessThan, 3, false)]
	[InlineData(Comparison.AtLeast, 3, true)]
	[InlineData(Comparison.AtLeast, 4, false)]
	[InlineData(Comparison.AtMost, 3, true)]
	[InlineData(Comparison.AtMost, 2, false)]
	public void Comparisons_OfThreeCoinsAgainstAnAmount(Comparison comparison, int amount, bool valid)
	{
		// With 3 coins, AtLeast 4 is false and MoreThan 2 is true. The 50 rainbow coins added next
		// must not count toward a Coins condition.
		EngineHost.Reset();
		BuildCity();
		Player.instance.AddCurrency(CurrencyType.Coins, 3);
		Player.instance.AddCurrency(CurrencyType.RainbowCoins, 50);
		var npc = Npc(N("s", "useCurrencyCondition", true, "currencyCondition", new S.Condition_Currency { type = CurrencyType.Coins, comparison = comparison, amount = amount }));
		EngineHost.Frame();
		Assert.Equal(valid, npc.activeState != null);
	}

	[Fact]
	public void StateScan_LaterValidStateWinsInactiveStatesAreSkippedAndNoneValidIsTheNullState()
	{
		EngineHost.Reset();
		BuildCity();
		var npc = Npc(N("first"), N("second"), N("off", "isActive", false),
			N("trigger", "useTrigger", true, "triggerName", "t"));
		EngineHost.Frame();
		// "first" and "second" have no conditions and are both valid, so the later one wins. "off"
		// would also be valid but is skipped because it is inactive.
		Assert.Equal("second", npc.activeState.name);
		Player.instance.SetTrigger("t");
		Assert.Equal("trigger", npc.activeState.name);

		var none = Npc(N("never", "useTrigger", true, "triggerName", "x"));
		EngineHost.Frame();
		// No valid state means the null state: no body is created and taps are disabled.
		Assert.Null(none.activeState);
		Assert.Null(none.cityNPC);
		Assert.False(none.GetComponent<tk2dUIItem>().enabled);
	}

	[Fact]
	public void UnassignedAndIsNotConditions_FollowAMissionFromNotStartedToCompleted()
	{
		EngineHost.Reset();
		BuildCity();
		S.Condition_Mission Mission(IsOrNot isOrNot, S.MissionState state) { return new S.Condition_Mission { missionUID = 3, isOrNot = isOrNot, state = state }; }
		var npc = Npc(
			N("offered", "useMissionConditions", true, "missionConditions", new[] { Mission(IsOrNot.Is, S.MissionState.Unassigned) }),
			N("taken", "useMissionConditions", true, "missionConditions", new[] { Mission(IsOrNot.IsNot, S.MissionState.Unassigned), Mission(IsOrNot.IsNot, S.MissionState.Complete) }),
			N("done", "useMissionConditions", true, "missionConditions", new[] { Mission(IsOrNot.Is, S.MissionState.Complete) }));
		EngineHost.Frame();
		Assert.Equal("offered", npc.activeState.name);
		// Taking the mission makes "offered" invalid and "taken" valid. Completing it invalidates
		// "taken", and "done" applies.
		Player.instance.AddMission(3, true);
		Assert.Equal("taken", npc.activeState.name);
		Player.instance.CompleteMission(3);
		Assert.Equal("done", npc.activeState.name);
	}

	[Fact]
	public void CharacterTypeMask_NoneOrEverythingSkipsTheCheckAndAMaskWithoutTheCharacterFails()
	{
		EngineHost.Reset();
		BuildCity();
		CityEntityStateNPC Typed(CityCharacterType mask) { return N(mask.ToString(), "usePlayerCharacterType", true, "playerCharacterType", mask); }
		// A mask of every bit skips the type check, so that state is valid for any character and,
		// being last, always wins.
		var everything = Npc(N("base"), Typed(~CityCharacterType.None));
		var robinOnly = Npc(N("base"), Typed(CityCharacterType.Robin));
		EngineHost.Frame();
		Assert.Equal(CityCharacterType.Robin, CityCharacter.characterType);    // a new player's character
		Assert.NotEqual("base", everything.activeState.name);
		Assert.Equal("Robin", robinOnly.activeState.name);
		CityCharacter.characterType = CityCharacterType.Starfire;
		// Starfire is not in the Robin mask, so that state fails and "base" applies again.
		Assert.Equal("base", robinOnly.activeState.name);
		Assert.NotEqual("base", everything.activeState.name);
	}

	[Fact]
	public void MapTap_WalksTheCharacterThereUnlessPrevented_AndStopMoveStopsIt()
	{
		EngineHost.Reset();
		BuildCity();
		var character = CityController.instance.cityCharacter;
		var point = Camera.main.WorldToScreenPoint(new Vector3(3f, 1f, 0f));
		// With manual waypoints prevented, a tap on the map leaves the character at the origin
		// even after 3 s.
		CityController.instance.PreventManualWayPoint(true);
		EngineHost.Tap((Vector2)point);
		EngineHost.Run(3f);
		Assert.Equal(Vector3.zero, character.transform.position);

		CityController.instance.PreventManualWayPoint(false);
		EngineHost.Tap((Vector2)point);
		EngineHost.Run(0.5f);
		character.StopMove();
		var stopped = character.transform.position;
		EngineHost.Run(1f);
		Assert.Equal(stopped, character.transform.position);
		// Half a second of walking toward x = 3 moves it but does not reach the point, and
		// StopMove holds it in place.
		Assert.InRange(stopped.x, 0.5f, 2.9f);
	}
}
