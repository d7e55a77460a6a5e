/*
 * Tests of the tutorial manager and the core-game tutorial steps in the city: when a tutorial may
 * start, which controls it locks and gives back, and how a finished step is kept across restarts.
 * BuildCity assembles the city from its managers, camera, GUI prefab and one landmark, writing
 * private fields through EngineHost.SetField; the tower tests reach it by reflection. The Steps
 * tutorial plays named steps that each wait for a tap, and shows how a step done under one
 * tutorial is skipped in another. Dispose fails any test that leaves entries in
 * EngineHost.Exceptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The tutorial framework and its start, the two city tutorials; then the rules they rest on.
public class TutorialTests : IDisposable
{
	public void Dispose() { Assert.Empty(EngineHost.Exceptions); }

	// The program's city: persistent managers, the city camera, character, clock, controller and its GUI prefab.
	static CityController BuildCity(bool titleClosed = true)
	{
		// The tower scene is a bare object named "Tower", so a test sees the tower load by finding
		// it.
		EngineHost.RegisterScene("TitanTower", () => new GameObject("Tower"));
		new GameObject("GameManager").AddComponent<GameManager>();
		new GameObject("Player").AddComponent<Player>();
		new GameObject("CoreGameTutorial").AddComponent<CoreGameTutorial>();
		new GameObject("TutorialManager").AddComponent<TutorialManager>();
		new GameObject("DayNight").AddComponent<DayNightCard>();
		// An orthographic city camera that leaves out the UI layer, placed in front of the map at
		// z -10.
		var camera = new GameObject("Camera").AddComponent<Camera>();
		camera.orthographic = true;
		camera.cullingMask = ~(1 << LayerMask.NameToLayer("UI"));
		camera.transform.position = new Vector3(0f, 0f, -10f);
		var city = new GameObject("City").AddComponent<CityController>();
		var gui = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/GUI/CityGUI")).transform;
		// The controller's fields are private, so its zoomer, character, communicator and GUI
		// objects are set directly.
		EngineHost.SetField(city, "_pinchZoomer", camera.gameObject.AddComponent<CameraPinchZoomer>());
		EngineHost.SetField(city, "_cityCharacter", new GameObject("Character").AddComponent<CityCharacter>());
		EngineHost.SetField(city, "_communicator", new GameObject("Communicator").AddComponent<Communicator>());
		EngineHost.SetField(city, "_pauseScreen", gui.Find("GameUI/PauseScreen").gameObject);
		EngineHost.SetField(city, "_titanTowerBtnObj", gui.Find("GameUI/TitanTowerButton").gameObject);
		EngineHost.SetField(city, "_magnifyingGlassObj", gui.Find("GameUI/MagnifyingGlass").gameObject);
		var mark = new GameObject("Mark");	// A landmark on the map.
		// The landmark is built on an inactive object so that its icon is in place before Unity
		// runs the component's Awake on activation.
		mark.SetActive(false);
		var icon = new GameObject("Icon").AddComponent<tk2dSprite>();
		icon.transform.SetParent(mark.transform, false);
		EngineHost.SetField(mark.AddComponent<Landmark>(), "_icon", new Landmark.Icon { sprite = icon });
		mark.SetActive(true);
		// One frame lets the new components start before the title screen is closed.
		EngineHost.Frame();
		if (titleClosed) Tap("StartButton");
		return city;
	}

	static void Tap(string name) { EngineHost.Tap(GameObject.Find(name).GetComponent<tk2dUIItem>()); EngineHost.Frame(); }
	static PopUpBubble Bubble() { return UnityEngine.Object.FindObjectOfType<PopUpBubble>(); }
	/// <summary>
	/// Texts of the TUTORIALS category, compared with what a bubble shows.
	/// </summary>
	static string Text(string key) { return Language.Get(key, "TUTORIALS"); }
	static string Shown() { var b = Bubble(); return b != null && b.IsShowing ? b.GetComponentInChildren<TMPro.TextMeshPro>().text : null; }

	// Every city control the city tutorials name: locked (true) or given back (false).
	static void AssertCityLocked(CityController city, bool locked)
	{
		// Each value is true when its control is free. GameObject.Find sees only active objects,
		// so a hidden squad button or landmark counts as locked.
		var zoomer = city.pinchZoomer;
		foreach (bool free in new[] { city.cityCharacter.AllowInput, !city.communicator.pauseTime, zoomer.allowPinchZoom, zoomer.allowPan, zoomer.allowDoubleClickZoomIn,
			city.magnifyingGlassObj.GetComponent<BoxCollider2D>().enabled, GameUI.instance.communicator.activeSelf, GameUI.instance.pauseButton.activeSelf,
			GameObject.Find("MySquadButton") != null, PauseManager.instance.isEnabled, GameObject.Find("Mark") != null })
			Assert.Equal(!locked, free);
	}

	[Fact]
	public void TheStartPlaysATutorialOnceValidNeverAgainAndTheCityFollowsItsStep()
	{
		EngineHost.Reset();
		var city = BuildCity(titleClosed: false);
		var before = new CityEntityStateNPC("before");
		var after = new CityEntityStateNPC("after");
		// The "after" state applies only once EnhanceFigureCityStep is done.
		EngineHost.SetField(after, "_useTutorialStep", true);
		EngineHost.SetField(after, "_tutorialStepConditions", new[] { new CityEntityState.Condition_TutorialStep { step = CoreGameTutorial.Step.EnhanceFigureCityStep } });
		var go = new GameObject("NPC");
		// The NPC is built inactive so its states are set before its components wake.
		go.SetActive(false);
		go.AddComponent<BoxCollider>();
		go.AddComponent<tk2dUIItem>();
		var npc = go.AddComponent<CityEntityNPC>();
		EngineHost.SetField(npc, "_npcUID", "npc_citizen");
		EngineHost.SetField(npc, "_states", new[] { before, after });
		go.SetActive(true);
		EngineHost.Run(1f);
		Assert.Null(Shown());	// The title screen is up: the city is not idle.

		Tap("StartButton");
		// Closing the title starts the first city tutorial, which points at the tower; the NPC is
		// still in its first state.
		Assert.Equal(Text("TUTORIAL_SHORTCUTTOWER"), Shown());
		Assert.Equal("before", npc.activeState.name);
		// Half a second lets the bubble's intro pass, so the tower tap is taken and completes the
		// step.
		EngineHost.Run(0.5f);
		EngineHost.Tap(city.titanTowerBtnObj.GetComponent<tk2dUIItem>());
		EngineHost.Frame();
		Assert.Equal("after", npc.activeState.name);

		// Back in the city (and after a restart from the save) the played step is not played again.
		EngineHost.Run(2f);
		Assert.NotNull(GameObject.Find("Tower"));
		// Every root object is destroyed, but the save in PlayerPrefs stays, so the rebuilt city
		// starts at the next step, MODCHIP1.
		foreach (var t in UnityEngine.Object.FindObjectsOfType<Transform>()) if (t.parent == null) UnityEngine.Object.Destroy(t.gameObject);
		EngineHost.Frame();
		BuildCity();
		Assert.Equal(Text("TUTORIAL_MODCHIP1"), Shown());
	}

	[Fact]
	public void EnhanceFigureCityLocksTheCityPointsAtTheTowerAndOpensIt()
	{
		EngineHost.Reset();
		var city = BuildCity(titleClosed: false);
		Tap("StartButton");
		AssertCityLocked(city, true);
		Assert.Equal(Text("TUTORIAL_SHORTCUTTOWER"), Shown());
		// The bubble sits 40 units below the tower button.
		Assert.True(Vector3.Distance(city.titanTowerBtnObj.transform.position + new Vector3(0f, -40f, 0f), Bubble().transform.position) < 0.01f);

		// A tap on the tower during the bubble's intro is ignored.
		var towerButton = city.titanTowerBtnObj.GetComponent<tk2dUIItem>();
		EngineHost.Tap(towerButton);
		// allowInit is still true, so the tap started no load.
		Assert.True(LoadingScreenCover.allowInit);

		// Locked: pausing is refused, a map tap does not walk, a double tap does not zoom.
		float size = city.pinchZoomer.thisCamera.orthographicSize;
		PauseManager.instance.Pause();
		EngineHost.Tap(new Vector2(100f, 100f));
		EngineHost.Tap(new Vector2(100f, 100f));
		Assert.False(PauseManager.instance.isPaused);
		Assert.False(city.cityCharacter.isMoving);
		Assert.Equal(size, city.pinchZoomer.thisCamera.orthographicSize);

		EngineHost.Run(0.5f);
		Assert.True(Bubble().IsShowing);
		// After the intro the tower tap is taken: the cover holds init off while the load runs,
		// the city is unlocked and the step is complete.
		EngineHost.Tap(towerButton);
		Assert.False(LoadingScreenCover.allowInit);
		AssertCityLocked(city, false);
		Assert.True(CoreGameTutorial.IsTutorialStepComplete(CoreGameTutorial.Step.EnhanceFigureCityStep));
		// Once the tower has loaded, the city controller is gone and the cover allows init again.
		EngineHost.Run(1.5f);
		Assert.NotNull(GameObject.Find("Tower"));
		Assert.True(CityController.instance == null);
		Assert.True(LoadingScreenCover.allowInit);
	}

	[Fact]
	public void ModChipCityEquipLeadsToTheTowerWithALevel5FigureElseToLevellingUp()
	{
		// Runs once with a level 5 figure and once with a level 4 one, each from a reset.
		foreach (bool level5 in new[] { true, false })
		{
			EngineHost.Reset();
			var city = BuildCity(titleClosed: false);
			// With the first city step done, the mod chip tutorial is next; the tower button stays
			// off through its first bubble.
			CoreGameTutorial.instance.CompleteStep(CoreGameTutorial.Step.EnhanceFigureCityStep);
			Player.instance.AddCharacter(GameManager.instance.characterDatabase.GetCharacter(2), level5 ? 5 : 4);
			Tap("StartButton");
			var towerButton = city.titanTowerBtnObj.GetComponent<tk2dUIItem>();
			Assert.Equal(Text("TUTORIAL_MODCHIP1"), Shown());
			Assert.False(towerButton.enabled);
			EngineHost.Run(0.5f);
			// After the intro, a tap anywhere moves on; which bubble follows depends on the
			// figure's level.
			EngineHost.Tap(new Vector2(500f, 400f));
			if (level5)
			{
				Assert.Equal(Text("TUTORIAL_REMOTETOWER"), Shown());
				Assert.True(towerButton.enabled);
				EngineHost.Tap(towerButton);
				EngineHost.Frame();
				AssertCityLocked(city, false);
				EngineHost.Run(1.5f);
				Assert.NotNull(GameObject.Find("Tower"));
				continue;
			}
			// Without a level 5 figure, two more bubbles play, and each takes no tap during its
			// intro.
			foreach (string key in new[] { "TUTORIAL_MODCHIP2B", "TUTORIAL_MODCHIP6" })
			{
				Assert.Equal(Text(key), Shown());
				EngineHost.Tap(new Vector2(500f, 400f));	// During the intro: not taken.
				Assert.Equal(Text(key), Shown());
				EngineHost.Run(0.5f);
				EngineHost.Tap(new Vector2(500f, 400f));
			}
			// At the end the tower button is on, but the city stays locked for another half second
			// and is then given back, with no tower loaded.
			Assert.True(towerButton.enabled);
			AssertCityLocked(city, true);
			EngineHost.Run(0.5f);
			AssertCityLocked(city, false);
			Assert.Null(Shown());
			Assert.Null(GameObject.Find("Tower"));
		}
	}

	// A tutorial of the test: its steps by name (here those of the accessory tutorials' two forms), recording the
	// indices it plays (and -1 for CleanUp); each step waits for a tap.
	class Steps : Tutorial
	{
		/// <summary>
		/// Step indices in the order PlayTutorial received them, with -1 once CleanUp has run.
		/// </summary>
		public List<int> played = new List<int>();
		TutorialStep[] steps;
		public static Steps Of(params string[] names) { var t = new Steps(); t.steps = Array.ConvertAll(names, n => new TutorialStep(n)); return t; }
		public override TutorialStep[] tutorialSteps { get { return steps; } set { steps = value; } }
		public override bool isGameStateValid { get { return true; } }
		public override IEnumerator PlayTutorial(int stepIndex) { played.Add(stepIndex); yield return new WaitForTap(); }
		public override void CleanUp() { played.Add(-1); }
	}

	[Fact]
	public void AStepDoneByNameIsNotReplayedByTheOtherFormAndTheSaveKeepsIt()
	{
		EngineHost.Reset();
		// The single form holds one step of the four-step form, under the same name.
		var single = Steps.Of("Accessory Battle How to Charge");
		var four = Steps.Of("Accessory Tower Equip", "Accessory PreBattle Equip and Usage", "Accessory Battle How to Charge", "Accessory Battle Use At 100%");
		new GameObject("CoreGameTutorial").AddComponent<CoreGameTutorial>();
		var manager = new GameObject("TutorialManager").AddComponent<TutorialManager>();
		EngineHost.SetField(manager, "_tutorials", new List<Tutorial> { single, four });
		EngineHost.Frame();
		// The first tutorial starts on the first frame; the second waits while the first runs.
		Assert.Equal(new[] { 0 }, single.played);
		Assert.Empty(four.played);	// One at a time.
		EngineHost.Tap(Vector2.zero);
		EngineHost.Frame();
		// A tap ends the single form's step, and its CleanUp runs.
		Assert.Equal(new[] { 0, -1 }, single.played);
		for (int i = 0; i < 4; i++) EngineHost.Tap(Vector2.zero);
		// Four taps take the four-step form to its end. It skips index 2, the step the single form
		// already did, and its last step is saved as done.
		Assert.Equal(new[] { 0, 1, 3, -1 }, four.played);
		Assert.True(CoreGameTutorial.IsTutorialStepComplete(CoreGameTutorial.Step.AccessoryBattleUseAt100));

		// After a new start with the same save, the single form of a step the four-step form played does not play.
		UnityEngine.Object.Destroy(manager.gameObject);
		EngineHost.Frame();
		var again = Steps.Of("Accessory Battle Use At 100%");
		EngineHost.SetField(new GameObject("TutorialManager").AddComponent<TutorialManager>(), "_tutorials", new List<Tutorial> { again });
		EngineHost.Run(0.5f);
		Assert.Empty(again.played);
	}

	[Fact]
	public void NoTutorialStartsWhileTheCityIsBusyOrTheLoadingCoverIsUp()
	{
		EngineHost.Reset();
		var city = BuildCity(titleClosed: false);
		// A reward panel is up before the title closes, so the city is busy and no tutorial
		// starts.
		CityReward.instance.ShowRewards(new CityRewardData(50, -1, 1, -1));
		Tap("StartButton");
		Assert.Null(Shown());
		Tap("CloseButton");
		// Closing the panel lets the tower tutorial start.
		Assert.Equal(Text("TUTORIAL_SHORTCUTTOWER"), Shown());
		EngineHost.Run(0.5f);
		EngineHost.Tap(city.titanTowerBtnObj.GetComponent<tk2dUIItem>());
		// The city is idle again while the cover comes in, yet the next city tutorial waits.
		for (int i = 0; i < 12; i++) { EngineHost.Frame(); Assert.Null(Shown()); }
		EngineHost.Run(1f);
		Assert.NotNull(GameObject.Find("Tower"));
		// Even after the tower has loaded, no city tutorial shows.
		Assert.Null(Shown());
	}
}
