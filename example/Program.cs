using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

// The console host: plays the engine's part. It builds the city scene from the game's classes as the
// scene file would hold them, the other scenes from their prefabs, runs its frames, and reads commands
// from standard input:
//   tap NAME       taps the named object (A/B names B under A): its tk2dUIItem if it has one, else its point on the screen
//   tap X Y        taps a screen point (pixels from the lower left of a 1024x768 screen)
//   drag NAME NAME presses the first object's tk2dUIItem, moves to the second object, releases there
//   wait SECONDS   runs the game for that long
//   battle UID LEVEL [UID LEVEL ...]  the pre-battle screen against that party, as a city starts a battle
//   elevator       shows the character select elevator over the city
//   quit           quits (so does the end of the input)
// It prints what the game logs, and a status line after each command.
public static class Program
{
	static NPCSpawnGroup spawnGroup;
	static int pickupsNamed;

	public static void Main()
	{
		EngineHost.RegisterScene("City", BuildCity);
		EngineHost.RegisterScene(CityController.TITAN_TOWER_SCENE, () => Instantiate("Prefabs/Tower/TitanTower"));
		EngineHost.RegisterScene(PreBattleController.PRE_BATTLE_SCENE, () => Instantiate("Prefabs/GUI/PreBattle"));
		EngineHost.RegisterScene(BattleController.BATTLE_SCENE, () => Instantiate("Prefabs/Battle/Battle"));
		// The objects that live across scenes.
		new GameObject("GameManager").AddComponent<GameManager>();
		new GameObject("Player").AddComponent<Player>();
		new GameObject("GFAudioManager").AddComponent<GFAudioManager>();
		new GameObject("CoreGameTutorial").AddComponent<CoreGameTutorial>();
		new GameObject("TutorialManager").AddComponent<TutorialManager>();
		new GameObject("GameSkinManager").AddComponent<GameSkinManager>();
		EngineHost.LoadScene("City");
		EngineHost.Frame();
		Console.WriteLine("City objects: NPC, PathNode, Shop, Gate, Balloon, Character, Mailbox, Parcel_1, Parcel_2; GUI: StartButton, TitanTowerButton, MagnifyingGlass, PauseButton, ResumeButton, "
			+ "MissionsButton, MissionsCloseButton, CityReward/RewardPanel/CloseButton; DialogueTree (the next line of a conversation); a popup's ConfirmButton, CancelButton; "
			+ "DailyMissionButton, then the panel's ConfirmButton, CancelButton, ProgressButton, DailyMissionGUI/ProgressMenu/Panel/CloseButton, RandomMissionsToggle, GenerateMission, FastForwardHour, FastForwardMin, FastForwardSec; "
			+ "spawn point of the NPC: " + spawnGroup.GetSpawnPointForNPCEntity(GameObject.Find("NPC").GetComponent<CityEntityNPC>()).name);
		Status();

		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				continue;
			Console.WriteLine("> " + string.Join(" ", words));
			float x, y;
			if (words[0] == "quit")
				break;
			else if (words[0] == "wait" && words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out x))
				EngineHost.Run(x);
			else if (words[0] == "tap" && words.Length == 3 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out x) && float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
				EngineHost.Tap(new Vector2(x, y));
			else if (words[0] == "tap" && words.Length == 2)
				Tap(words[1]);
			else if (words[0] == "drag" && words.Length == 3)
				Drag(words[1], words[2]);
			else if (words[0] == "battle" && words.Length % 2 == 1 && words.Skip(1).All(w => int.TryParse(w, out _)))
				PreBattleController.StartPreBattle(new BattleConfiguration { figures = Enumerable.Range(0, words.Length / 2)
					.Select(i => new TournamentRoundFigureData { characterUID = int.Parse(words[1 + 2 * i]), level = int.Parse(words[2 + 2 * i]) }).ToArray() });
			else if (words[0] == "elevator" && words.Length == 1)
				Elevator();
			else
				Console.WriteLine("commands: tap NAME | tap X Y | drag NAME NAME | wait SECONDS | battle UID LEVEL [UID LEVEL ...] | elevator | quit");
			// A tap's button comes up in the frame after it.
			if (words[0] == "tap")
				EngineHost.Frame();
			Status();
		}
		EngineHost.Quit();
	}

	static void Tap(string name)
	{
		GameObject go = GameObject.Find(name);
		if (go == null)
		{
			Console.WriteLine("nothing named " + name + " is showing");
			return;
		}
		tk2dUIItem item = go.GetComponentInChildren<tk2dUIItem>();
		Camera camera = go.GetCameraRenderingObject();
		if (item != null)
			EngineHost.Tap(item);
		else if (camera == null)
			Console.WriteLine("no camera draws " + name);
		else
			EngineHost.Tap((Vector2)camera.WorldToScreenPoint(go.transform.position));
	}

	// The elevator over the city, as a screen holding it shows it: it goes once a character is confirmed.
	static void Elevator()
	{
		if (CityController.instance == null || CharacterSelectElevator.instance != null)
		{
			Console.WriteLine("the elevator shows over the city, one at a time");
			return;
		}
		CharacterSelectElevator elevator = Instantiate("Prefabs/GUI/CharacterSelectElevator").GetComponent<CharacterSelectElevator>();
		elevator.CharacterSelected += () => UnityEngine.Object.Destroy(elevator.gameObject);
	}

	static void Drag(string from, string to)
	{
		GameObject a = GameObject.Find(from), b = GameObject.Find(to);
		if (a == null || b == null)
		{
			Console.WriteLine("nothing named " + (a == null ? from : to) + " is showing");
			return;
		}
		EngineHost.Press(a.GetComponentInChildren<tk2dUIItem>());
		EngineHost.Move(b.GetCameraRenderingObject().WorldToScreenPoint(b.transform.position));
		EngineHost.Release();
	}

	// Time, the character, and what each city object shows; in the tower, its page, the ability slots and the bubble;
	// in the pre-battle screen, the party and the accessories; in a battle, the fighters, the accessory and the pickups.
	static void Status()
	{
		PopUpBubble shown = UnityEngine.Object.FindObjectsOfType<PopUpBubble>().FirstOrDefault(b => b.IsShowing);
		string bubble = shown != null ? " | bubble: " + shown.GetComponentInChildren<TMPro.TextMeshPro>().text : "";
		TitanTowerController tower = TitanTowerController.instance;
		if (tower != null)
		{
			AbilityCustomization custom = tower.characterView.abilityCustomization;
			AccessoryPageController pages = tower.accessorySelect.accessoryPageController;
			Console.WriteLine("  tower: " + tower.CurPage + (pages.gameObject.activeInHierarchy ? " page " + (pages.pageIndex + 1) + " of " + pages.pages.Count + " (drag Pages ExitButton: the next)" : "") + (custom.gameObject.activeInHierarchy ? " | " + string.Join(", ", Array.ConvertAll(custom.dropSlots, s => s.name + ": "
				+ (s.button != null ? s.button.name + " " + s.button.abilityData.name : "-") + (s.isLocked ? " locked" : "") + string.Concat(Array.ConvertAll(s.textLines, t => t.gameObject.activeSelf ? " " + t.text : "")))) : "")
				+ bubble);
			return;
		}
		PreBattleController pre = PreBattleController.Instance;
		if (pre != null)
		{
			AccessorySelectorBar bar = pre.accessorySelectorBar;
			// The bar's buttons are one prefab: each is named after its accessory, so a tap can name it.
			bar.accessoryButtons?.ForEach(b => b.name = b.accessorySprite.CurrentSprite.name);
			Console.WriteLine("  pre-battle (ExitButton, GoButton): party (Slot0, Slot1, Slot2) " + string.Join(", ", Player.instance.activeParty.Select(Figure)) + " | bar (Selected): "
				+ (bar.accessoryButtons == null ? "-" : string.Join(", ", bar.accessoryButtons.Select(b => b.name))) + (bar.accessoryButtons != null && bar.accessoryButtons.Count > 0 && bar.accessoryButtons[0].gameObject.activeInHierarchy ? " (open)" : "")
				+ " | chosen: " + (bar.selectedAccessory != null ? bar.selectedAccessory.name : "none") + bubble);
			return;
		}
		BattleController battle = BattleController.instance;
		if (battle != null && battle.battleStarted)
		{
			// Pickups are one prefab: each gets a name of its own, so a tap can name it.
			var pickups = BattleObjectManager.instance.GetAllObjects<TofuPickup>();
			pickups.FindAll(p => p.name == "TofuPickup").ForEach(p => p.name = "Tofu" + ++pickupsNamed);
			Character player = battle.playerCharacter.character, opponent = battle.enemyCharacter.character;
			AccessoryBattleButton accessory = battle.playerAccessoryButton;
			Console.WriteLine("  battle " + (battle.isBattleRunning ? (battle.waiting ? "waiting" : "running") : player.hitPoints > 0 && opponent.hitPoints > 0 ? "starting" : "ended")
				+ " | player " + Figure(player) + " " + player.hitPoints + "/" + player.maxHitPoints + " (PlayerAbility0, PlayerAbility1) | opponent " + Figure(opponent) + " " + opponent.hitPoints + "/" + opponent.maxHitPoints
				+ ", AI " + (battle.enemyActionMeter.GetComponent<PlayerAI>().isEnabled ? "on" : "off")
				+ " | AccessoryButton " + (accessory.accessoryUid >= 0 ? string.Format(CultureInfo.InvariantCulture, "{0:0}%", accessory.currentFillAmount * 100f) : "none")
				+ " | pickups: " + (pickups.Count > 0 ? string.Join(", ", pickups.Select(p => p.name)) : "none") + bubble);
			return;
		}
		if (CityController.instance == null)
		{
			Console.WriteLine("  loading");
			return;
		}
		CityEntityNPC npc = GameObject.Find("NPC").GetComponent<CityEntityNPC>();
		Landmark landmark = npc.cityNPC != null ? npc.cityNPC.landmark : null;
		GameObject timer = GameObject.Find("LandmarkIconCountdownText");
		CityBalloon balloon = UnityEngine.Object.FindObjectOfType<CityBalloon>();
		PathNode node = GameObject.Find("PathNode").GetComponent<PathNode>();
		Vector3 at = CityController.instance.cityCharacter.transform.position;
		Console.WriteLine(string.Format(CultureInfo.InvariantCulture,
			"  [{0:0.0} s, {1}] character ({2:0.0}, {3:0.0}) | NPC: {4}, body {5}, landmark {6}{7} | path node forceStop {8} | gate {9} | balloon {10}",
			Communicator.instance.GetCurrentTime(), Communicator.instance.isDayTime ? "day" : "night", at.x, at.y,
			npc.activeState != null ? npc.activeState.name : "none", npc.cityNPC != null ? npc.cityNPC.name : "none",
			landmark != null ? landmark.icon.sprite.CurrentSprite.name : "none", timer != null ? " " + timer.GetComponent<TMPro.TextMeshPro>().text : "",
			node.forceStop, UnityEngine.Object.FindObjectOfType<CityAutomaticGate>().isInRange ? "open" : "closed",
			balloon.isPopped ? (balloon.transform.Find("Body").gameObject.activeSelf ? "popping" : "popped") : "whole"));
		PopupDialog popup = UnityEngine.Object.FindObjectOfType<PopupDialog>();
		Console.WriteLine("  coins " + Player.instance.currency + " | missions: " + string.Join(", ", Player.instance.activeMissions.ConvertAll(m => m.uid + " (" + m.progress + (m.completed ? ", completed" : "") + ")"))
			+ " | mailbox glint " + (GameObject.Find("Mailbox").transform.Find("Glint").gameObject.activeSelf ? "on" : "off") + " | " + QuestItemStatus("Parcel_1") + ", " + QuestItemStatus("Parcel_2")
			+ (popup != null ? " | popup: " + popup.headerText.text + ", " + popup.amountText.text + ", confirm " + (popup.transform.Find("ConfirmButton").GetComponent<tk2dUIItem>().enabled ? "enabled" : "disabled") : ""));
		CharacterSelectElevator elevator = CharacterSelectElevator.instance;
		Console.WriteLine("  title screen " + (TitleScreenController.instance.titleScreenActive ? "up (tap StartButton)" : "closed") + " | city character " + CityCharacter.characterType
			+ (elevator != null ? " | elevator (Robin, Starfire, Raven, Cyborg, BeastBoy): popup " + (elevator.popUpWindow.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("CharacterSelector_Popup_Intro") ? elevator.characterSprite.CurrentSprite.name + ", "
				+ elevator.characterNameTextMesh.text + " (ConfirmButton, CancelButton, CloseButton)" : "closed") : "") + bubble);
		DailyMissionData daily = DailyMissionManager.instance.currentDailyMission;
		DailyMissionGUI panel = UnityEngine.Object.FindObjectOfType<DailyMissionGUI>();
		Console.WriteLine("  daily mission: " + (daily != null ? daily.description : "none") + (panel != null ? " | panel: " + panel.timerText.text : "")
			+ (Communicator.instance.MissionScrollerActive() ? " | missions list: " + GameObject.Find("Missions").GetComponent<TMPro.TextMeshPro>().text.Replace("\n", " / ") : ""));
	}

	// The city scene.
	static void BuildCity()
	{
		Transform cameraHolder = new GameObject("CameraHolder").transform;
		Camera camera = Make("Main Camera", 0f, 0f, cameraHolder).AddComponent<Camera>();
		camera.tag = "MainCamera";
		camera.orthographic = true;
		camera.orthographicSize = 6f;
		camera.transform.localPosition = new Vector3(0f, 0f, -10f);
		CameraPinchZoomer zoomer = camera.gameObject.AddComponent<CameraPinchZoomer>();

		Communicator communicator = Make("Communicator", 0f, 0f, null, false).AddComponent<Communicator>();
		Set(communicator, "_dayLength", 120f, "_nightStart", 80f);
		// The communicator's missions list: its button (shown once a mission is taken), the list and its close button.
		GameObject missions = Make("Missions", 0f, 0f, communicator.transform, false);
		Set(communicator, "_missionsButton", Make("MissionsButton", 8f, 5f, communicator.transform, false).AddComponent<tk2dUIItem>(), "_missionScroller", missions,
			"_missionListText", missions.AddComponent<TMPro.TextMeshPro>(), "_missionScrollerCloseButton", Make("MissionsCloseButton", 3f, 3f, missions.transform).AddComponent<tk2dUIItem>());
		communicator.gameObject.SetActive(true);
		Make("DayNightCard", 0f, 0f).AddComponent<DayNightCard>();
		CityCharacter character = Make("Character", -6f, -2f).AddComponent<CityCharacter>();
		character.gameObject.AddComponent<tk2dSprite>();
		// The controller's camera holder is the camera with its zoom (the quest items read the camera through it).
		CityController city = Make("CityController", 0f, 0f, null, false).AddComponent<CityController>();
		Set(city, "_pinchZoomer", zoomer, "_cityCharacter", character, "_cameraHolder", camera.transform, "_communicator", communicator,
			"_cityName", CityName.JumpCity, "_dailyMissionButton", Make("DailyMissionButton", 7f, 5f).AddComponent<tk2dUIItem>());
		city.gameObject.SetActive(true);

		// An NPC: by day it gives its mission, by night it greets in its night body.
		GameObject npc = Make("NPC", 2f, 0f, null, false);
		npc.AddComponent<BoxCollider>();
		npc.AddComponent<TransformLink>();
		npc.AddComponent<tk2dUIItem>();
		CityEntityStateNPC day = new CityEntityStateNPC("Day"), night = new CityEntityStateNPC("Night");
		Set(day, "_useTimeOfDay", true, "_timeOfDay", TimeOfDay.Day, "_mainConversation", Resources.Load<Conversation>("Conversations/Citizen_Main"));
		Set(night, "_useTimeOfDay", true, "_timeOfDay", TimeOfDay.Night, "_greetingConversation", Resources.Load<Conversation>("Conversations/Citizen_Greeting"), "_prefabPathOverride", "Prefabs/City/NPCs/NPC_Citizen_Night");
		CityEntityNPC npcEntity = npc.AddComponent<CityEntityNPC>();
		Set(npcEntity, "_guid", "city_npc_citizen", "_npcUID", "npc_citizen", "_states", new[] { day, night });
		npc.SetActive(true);
		NPCSpawnPoint spawnPoint = Make("SpawnPoint_Citizen", 2f, 0f).AddComponent<NPCSpawnPoint>();
		spawnPoint.npcEntity = npcEntity;
		spawnGroup = new NPCSpawnGroup { name = "Day", timeOfDay = TimeOfDay.Day, spawnPoints = new[] { spawnPoint } };

		// A path node that stops the character at night.
		GameObject node = Make("PathNode", 0f, -2f, null, false);
		CityEntityStatePathNode stop = new CityEntityStatePathNode("NightStop");
		Set(stop, "_useTimeOfDay", true, "_timeOfDay", TimeOfDay.Night, "_overrideSettings", new CityEntityStatePathNode.PathNodeOverrideSettings { overrideForceStop = true, forceStopOverride = true });
		Set(node.AddComponent<CityEntityPathNode>(), "_pathNode", node.GetComponent<PathNode>(), "_states", new[] { stop });
		node.SetActive(true);

		// A shop, open.
		GameObject shop = Make("Shop", 6f, 1f, null, false);
		GameObject pad = Make("Pad", 6f, 0f, shop.transform);
		pad.AddComponent<tk2dSprite>();
		Set(shop.AddComponent<CityBuilding>(), "_boxCollider", shop.AddComponent<BoxCollider>(), "_animator", Animate(shop, "Shop_idle", 1f, true),
			"_buildingPad", pad.AddComponent<BuildingPad>(), "_uiItem", shop.AddComponent<tk2dUIItem>(), "_sign", shop.AddComponent<CityShopSign>(), "_isOpen", true);
		shop.SetActive(true);

		// The gate opens as the character comes within 1.5 units.
		GameObject gate = Make("Gate", -3f, -2f);
		gate.AddComponent<tk2dSprite>();
		Animator gateAnimator = Animate(gate, "Gate_close", 0.6f, false);
		gateAnimator.states.Add(new AnimatorState { name = "Gate_open", length = 0.6f });
		Set(gate.AddComponent<CityAutomaticGate>(), "_checkDistance", 1.5f, "_animator", gateAnimator, "_openStateName", "Gate_open", "_closeStateName", "Gate_close",
			"openSound", Resources.Load<AudioClip>("Audio/SFX/sfx_city_gate_open"), "closeSound", Resources.Load<AudioClip>("Audio/SFX/sfx_city_gate_close"));

		// A balloon that pops when tapped.
		GameObject balloonGO = Make("Balloon", -5f, 3f, null, false);
		balloonGO.AddComponent<BoxCollider>();
		balloonGO.AddComponent<TransformLink>();
		GameObject body = Make("Body", -5f, 3f, balloonGO.transform);
		body.AddComponent<tk2dSprite>();
		body.AddComponent<AEAnimatorTk2d>();
		AEControllerTk2d ae = body.AddComponent<AEControllerTk2d>();
		Set(ae, "_clips", new[] { new AEController.Clip { name = "idle", length = 2f, loop = true }, new AEController.Clip { name = "pop", length = 0.5f } });
		CityBalloon balloon = balloonGO.AddComponent<CityBalloon>();
		Set(balloon, "_guid", new NewGUID { guid = "city_balloon_1" }, "_animator", Animate(Make("Float", -5f, 3f, balloonGO.transform), "Balloon_float", 2f, true),
			"_balloonGO", body, "_aeController", ae, "_popSound", Resources.Load<AudioClip>("Audio/SFX/sfx_city_balloon_pop"), "_popSoundDelay", 0.1f);
		balloonGO.AddComponent<tk2dUIItem>().OnClick += balloon.Pop;
		balloonGO.SetActive(true);

		// The missions' objects: the mailbox, two quest items of the Find mission, the manager that moves missions along.
		// The GUI: its camera (popups sit at its middle anchor) and, under it, the HUD (the mission flag icon, where a
		// collected quest item flies; the tower button, the magnifying glass, the pause screen), the title screen and the reward panel.
		Make("CommunicatorManager", 0f, 0f).AddComponent<CommunicatorManager>();
		Transform gui = Instantiate("Prefabs/GUI/CityGUI").transform;
		Set(city, "_pauseScreen", gui.Find("GameUI/PauseScreen").gameObject, "_titanTowerBtnObj", gui.Find("GameUI/TitanTowerButton").gameObject,
			"_magnifyingGlassObj", gui.Find("GameUI/MagnifyingGlass").gameObject);
		GameObject mailboxGO = Make("Mailbox", -2f, -4f, null, false);
		mailboxGO.AddComponent<tk2dSprite>();
		Animator mailboxAnimator = Animate(mailboxGO, "ShopBuilding_AnimIdle", 1f, true);
		mailboxAnimator.states.Add(new AnimatorState { name = "ShopBuilding_AnimTap", length = 0.5f });
		CityMailbox mailbox = mailboxGO.AddComponent<CityMailbox>();
		Set(mailbox, "_animator", mailboxAnimator, "_uiItem", mailboxGO.AddComponent<tk2dUIItem>(), "_collider", mailboxGO.AddComponent<BoxCollider>(), "_glint", Make("Glint", -2f, -3.5f, mailboxGO.transform),
			"_emptyConvo", Resources.Load<Conversation>("Conversations/Mailbox_Empty"), "_gotMailConvo", Resources.Load<Conversation>("Conversations/Mailbox_GotMail"));
		mailboxGO.SetActive(true);
		// The scene also hooks the mailbox's tap to Interact (the item's click target).
		mailboxGO.GetComponent<tk2dUIItem>().OnClick += mailbox.Interact;
		QuestItem("Parcel_1", "city_parcel_1", -4f, 3f, true);
		QuestItem("Parcel_2", "city_parcel_2", 5f, -3f, false);
	}

	// A quest item of the Find mission's item (500), and its model: tappable, with its glint.
	static void QuestItem(string name, string guid, float x, float y, bool unique)
	{
		GameObject go = Make(name, x, y, null, false);
		GameObject modelGO = Make("Model", x, y, go.transform);
		modelGO.AddComponent<tk2dSprite>();
		CityQuestItemModel model = modelGO.AddComponent<CityQuestItemModel>();
		model.uiItem = modelGO.AddComponent<tk2dUIItem>();
		model.boxCollider = modelGO.AddComponent<BoxCollider>();
		model.transformLink = modelGO.AddComponent<TransformLink>();
		model.glint = Make("Glint", x, y + 0.5f, modelGO.transform);
		Set(go.AddComponent<CityQuestItem>(), "_guid", guid, "_itemUID", 500, "_itemModel", model, "_isUnique", unique);
		go.SetActive(true);
	}

	static string Figure(Character figure) => figure.characterDefinition.characterName + " level " + figure.level;

	static GameObject Instantiate(string path) => UnityEngine.Object.Instantiate(Resources.Load<GameObject>(path));

	static string QuestItemStatus(string name)
	{
		CityQuestItem item = GameObject.Find(name).GetComponent<CityQuestItem>();
		return name + " " + (item.itemModel.gameObject.activeSelf ? (item.canCollect ? "glinting" : "shown") : "hidden");
	}

	static GameObject Make(string name, float x, float y, Transform parent = null, bool active = true)
	{
		GameObject go = new GameObject(name);
		go.SetActive(active);
		go.transform.SetParent(parent, false);
		go.transform.position = new Vector3(x, y, 0f);
		return go;
	}

	static Animator Animate(GameObject go, string state, float length, bool loop)
	{
		Animator animator = go.AddComponent<Animator>();
		animator.states.Add(new AnimatorState { name = state, length = length, loop = loop });
		return animator;
	}

	// Sets serialized fields as the scene file would: name, value, name, value...
	static void Set(object target, params object[] fieldsAndValues)
	{
		for (int i = 0; i + 1 < fieldsAndValues.Length; i += 2)
			EngineHost.SetField(target, (string)fieldsAndValues[i], fieldsAndValues[i + 1]);
	}
}
