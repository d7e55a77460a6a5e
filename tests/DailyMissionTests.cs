/*
 * Tests the daily mission manager from end to end: rolling a mission from its setups, restoring
 * one from a save, expiring it at midnight, the panel in each city and the language change.
 * BuildCity resets the host, clears the manager's static debug switches, optionally writes a save,
 * builds the city with its communicator and daily mission button, runs a hook, then runs one frame
 * so Start runs. Dates are moved through DailyMissionManager.debugTimeOffset. The static
 * openButton and missionList fields hold the latest build's button and list text for later taps
 * and checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

// The daily mission generator, its expiry, the panel and the language change, in a city
// built as the start builds it (GameManager.Start calls DailyMissionManager.Init).
public class DailyMissionTests : IDisposable
{
	public void Dispose() { Assert.Empty(EngineHost.Exceptions); }

	static DailyMissionManager Manager { get { return DailyMissionManager.instance; } }
	static DailyMissionData Mission { get { return Player.instance.currentDailyMission; } }
	static tk2dUIItem openButton;
	static TextMeshPro missionList;

	static void BuildCity(CityName city = CityName.JumpCity, string save = null, Action beforeStart = null)
	{
		EngineHost.Reset();
		// Both debug fields are static, so they are reset here; otherwise one test's clock shift
		// or random-mission switch would carry into the next.
		DailyMissionManager.debugMissions = false;
		DailyMissionManager.debugTimeOffset = TimeSpan.Zero;
		// The save is written before the player exists, so the new player starts from it.
		if (save != null) SaveUtility.SetString("Player", save);
		new GameObject("GameManager").AddComponent<GameManager>();
		new GameObject("Player").AddComponent<Player>();
		new GameObject("Audio").AddComponent<GFAudioManager>();
		var camera = new GameObject("Camera").AddComponent<Camera>();
		var cityGO = new GameObject("City");
		// The city stays inactive while the communicator and controller fields are set, so both
		// wake with them.
		cityGO.SetActive(false);
		var communicator = cityGO.AddComponent<Communicator>();
		var missionsButton = new GameObject("MissionsButton");
		missionsButton.SetActive(false);
		var scroller = new GameObject("Missions");
		scroller.SetActive(false);
		EngineHost.SetField(communicator, "_missionsButton", missionsButton.AddComponent<tk2dUIItem>());
		EngineHost.SetField(communicator, "_missionScroller", scroller);
		EngineHost.SetField(communicator, "_missionListText", missionList = scroller.AddComponent<TextMeshPro>());
		var controller = cityGO.AddComponent<CityController>();
		EngineHost.SetField(controller, "_pinchZoomer", camera.gameObject.AddComponent<CameraPinchZoomer>());
		EngineHost.SetField(controller, "_cityCharacter", new GameObject("Character").AddComponent<CityCharacter>());
		EngineHost.SetField(controller, "_communicator", communicator);
		EngineHost.SetField(controller, "_cityName", city);
		openButton = new GameObject("DailyMissionButton").AddComponent<tk2dUIItem>();
		EngineHost.SetField(controller, "_dailyMissionButton", openButton);
		cityGO.SetActive(true);
		// The hook runs after the city is built but before the frame that runs Start, so it can
		// subscribe to the generator or shift the clock before today's mission is rolled.
		if (beforeStart != null) beforeStart();
		EngineHost.Frame();
	}

	static DailyMissionGUI OpenPanel()
	{
		EngineHost.Tap(openButton);
		return UnityEngine.Object.FindObjectOfType<DailyMissionGUI>();
	}

	// Rolls the missions of the days from today on, until one of each type the generator makes.
	static Dictionary<DailyMissionType, DailyMissionData> RollEachType()
	{
		var byType = new Dictionary<DailyMissionType, DailyMissionData>();
		// Each pass moves the clock one more day and forces a roll; the loop stops at three types
		// or after 60 days, and the assertion fails if fewer than three appeared.
		for (int day = 0; day < 60 && byType.Count < 3; ++day)
		{
			DailyMissionManager.debugTimeOffset = TimeSpan.FromDays(day);
			Manager.ForceGenerateMission();
			// A later roll of the same type replaces the earlier one, so each type keeps its last
			// mission.
			byType[Mission.type] = Mission;
		}
		Assert.Equal(3, byType.Count);
		return byType;
	}

	[Fact]
	public void Init_RollsTodaysMissionFromItsSetup_AndASavedOneIsRestored()
	{
		int generated = 0;
		BuildCity(beforeStart: () => Manager.DailyMissionGenerated += () => generated++);

		// The generated event fires exactly once during start.
		Assert.Equal(1, generated);
		// The uid is 10000 plus the weekday number: a Wednesday (3) mission is 10003, and each
		// weekday reuses its uid.
		Assert.Equal(10000 + (int)DateTime.Now.DayOfWeek, Mission.uid);
		Assert.Same(Mission, Manager.currentDailyMission);
		// The rolled mission is registered in the communicator database under its uid, with the
		// same description.
		Assert.Equal(Mission.description, GameManager.instance.communicatorDatabase.GetMission(Mission.uid).description);

		var byType = RollEachType();
		Assert.DoesNotContain(DailyMissionType.ScavengerHunt, byType.Keys);

		var battle = byType[DailyMissionType.DefeatNPC];
		Assert.NotNull(GameManager.instance.npcDatabase.GetNPCDef(battle.battleConfig.npcGuid));
		Assert.Equal(3, battle.difficulty);
		var condition = battle.battleCondition;
		// A FigureName condition asks for at least 1; every other condition type asks for exactly
		// 3.
		Assert.Equal(condition.conditionType == BattleCondition.ConditionType.FigureName ? 1 : 3, condition.intValue1);
		Assert.Equal(condition.conditionType == BattleCondition.ConditionType.FigureName ? Comparison.AtLeast : Comparison.Exactly, condition.comparison1);
		Assert.Equal(3, battle.figureOverrides.Length);
		foreach (var figure in battle.figureOverrides)
		{
			Assert.InRange(figure.level, 5, 8);
			Assert.InRange(figure.shinyRank, 0, 2);
			// Character 4 is never chosen, and every figure must be usable in battle.
			Assert.NotEqual(4, figure.characterUID);
			Assert.True(GameManager.instance.characterDatabase.GetCharacter(figure.characterUID).canUseInBattle);
		}

		var tagBattle = byType[DailyMissionType.DefeatNPCType];
		Assert.Equal(MissionTypeConfigBattle.TargetType.DefeatNPCTag, tagBattle.battleConfig.targetType);
		Assert.Contains(tagBattle.battleConfig.npcTag, new[] { "Villain", "Citizen" });
		Assert.InRange(tagBattle.battleConfig.count, 2, 4);

		var shopping = byType[DailyMissionType.Shopping];
		Assert.Equal("npc_citizen", shopping.missionLocationNPC);
		Assert.InRange(shopping.buyConfig.count, 1, 3);
		// Only a Class figure config carries a list of valid uids.
		Assert.Equal(shopping.buyConfig.figureConfig.type == MissionTypeConfigBuy.FigureConfig.Type.Class, shopping.buyConfig.figureConfig.validUids != null);

		// A restart with the save registers the saved mission instead of rolling one.
		string description = Mission.description;
		int uid = Mission.uid;
		string save = SaveUtility.GetString("Player");
		// Rebuilding with the saved player string restores the same uid instead of rolling a new
		// mission.
		BuildCity(CityName.JumpCity, save);
		Assert.Equal(uid, Mission.uid);
		Assert.Equal(description, GameManager.instance.communicatorDatabase.GetMission(uid).description);
	}

	[Fact]
	public void SameDate_GivesTheSameMission_OtherDatesMayDiffer()
	{
		BuildCity();
		// Rolling again on the same date gives an identical mission, compared as JSON.
		string today = JsonUtility.ToJson(Mission);
		Manager.ForceGenerateMission();
		Assert.Equal(today, JsonUtility.ToJson(Mission));

		var rolls = new HashSet<string>();
		for (int day = 0; day < 7; ++day)
		{
			DailyMissionManager.debugTimeOffset = TimeSpan.FromDays(day);
			Manager.ForceGenerateMission();
			rolls.Add(Mission.type + Mission.description);
		}
		// Over seven days, at least two different type-and-description pairs must appear.
		Assert.True(rolls.Count > 1);
	}

	[Fact]
	public void Rewards_AreSummedPerCurrency_ModChipsAndFiguresKept()
	{
		BuildCity();
		var byType = RollEachType();
		var battle = byType[DailyMissionType.DefeatNPC];
		// Each triple is coins, rainbow coins and mod chips for that type; the tag battle also
		// keeps a figure reward of character 2.
		Assert.Equal(new[] { 0, 8, 300 }, new[] { battle.coinReward, battle.rainbowCoinReward, battle.modChipReward });
		var tagBattle = byType[DailyMissionType.DefeatNPCType];
		Assert.Equal(new[] { 200, 0, -1 }, new[] { tagBattle.coinReward, tagBattle.rainbowCoinReward, tagBattle.modChipReward });
		Assert.Equal(2, tagBattle.characterRewards[0].characterUID);
		var shopping = byType[DailyMissionType.Shopping];
		Assert.Equal(new[] { 100, 0, 300 }, new[] { shopping.coinReward, shopping.rainbowCoinReward, shopping.modChipReward });
	}

	[Fact]
	public void Expiry_AtMidnight_RaisesExpired_AndRollsTheNextDaysMission()
	{
		BuildCity();
		var old = Mission;
		Player.instance.AddMission(old.uid, true);
		Player.instance.CompleteMission(old.uid);
		DailyMissionData expired = null, raised = null;
		Manager.DailyMissionExpired += m => expired = m;
		Action<DailyMissionExpiredEvent> listener = e => raised = e.dailyMissionData;
		EventMessenger.Instance.AddListener(listener);

		// The clock is moved past midnight; the manager sees it at its next one-second check.
		DailyMissionManager.debugTimeOffset = old.GetTimeSpanRemaining() + TimeSpan.FromSeconds(1);
		// With the clock one second past midnight, 0.5 s is too early for the one-second check,
		// and by 1.1 s the check has run.
		EngineHost.Run(0.5f);
		Assert.Null(expired);
		EngineHost.Run(0.6f);
		EventMessenger.Instance.RemoveListener(listener);

		Assert.Same(old, expired);
		// The same expired mission is passed to the manager's event and raised through the event
		// messenger.
		Assert.Same(old, raised);
		Assert.NotSame(old, Mission);
		// The clock is just past midnight, so the new mission has just under a full day left.
		Assert.InRange(Mission.GetTimeSpanRemaining().TotalHours, 23.9, 24);
		// The expired one was removed from the player's missions: the next (same weekday uid) can be taken.
		Assert.True(Manager.IsDailyMissionAvailable());
	}

	[Fact]
	public void AvailableAndComplete_FollowThePlayersMissions_AndNPCsKnowTheyAreNeeded()
	{
		BuildCity();
		int completed = 0;
		Player.instance.DailyMissionCompleted += uid => completed = uid;
		Assert.True(Manager.IsDailyMissionAvailable());
		Player.instance.AddMission(Mission.uid, true);
		Assert.False(Manager.IsDailyMissionAvailable());
		Assert.False(Manager.IsDailyMissionComplete());
		Player.instance.CompleteMission(Mission.uid);
		Assert.True(Manager.IsDailyMissionComplete());
		// Completing the mission raises the player's completed event with the mission's uid.
		Assert.Equal(Mission.uid, completed);

		var npcGO = new GameObject("NPC");
		npcGO.SetActive(false);
		var npc = npcGO.AddComponent<CityEntityNPC>();
		// The inactive NPC is given the citizen definition through its field.
		EngineHost.SetField(npc, "npcDef", GameManager.instance.npcDatabase.GetNPCDef("npc_citizen"));
		foreach (var mission in RollEachType().Values)
		{
			Player.instance.SetCurrentDailyMission(mission);
			// The citizen is needed for every rolled type except DefeatNPCType.
			Assert.Equal(mission.type != DailyMissionType.DefeatNPCType, npc.NeededInActiveDailyMission());
		}
	}

	[Theory]
	[InlineData(CityName.JumpCity, "menu_dailymission_jumpcity", "menu_dailymission_missionicon_")]
	[InlineData(CityName.Gotham, "menu_dailymission_gotham", "_gotham")]
	[InlineData(CityName.Metropolis, "menu_dailymission_metropolis", "_metropolis")]
	public void Panel_ShowsTheCitysArt_TheMission_AndItsButtonsWork(CityName city, string header, string iconPart)
	{
		// The clock starts at 01:00, so the day and its mission do not end while the time moves on.
		BuildCity(city, beforeStart: () => DailyMissionManager.debugTimeOffset = DateTime.Today.AddHours(1) - DateTime.Now);
		var gui = OpenPanel();
		// Each city has its own colour set, and the description backing takes its tint.
		var colors = city == CityName.JumpCity ? gui.jumpCityColors : city == CityName.Gotham ? gui.gothamColors : gui.metropolisColors;
		Assert.Equal(header, gui.headerIcon.CurrentSprite.name);
		Assert.Contains(iconPart, gui.missionTypeIcon.CurrentSprite.name);
		Assert.Equal(colors.descriptionBGTintColor, gui.missionBackingSprite.color);
		Assert.Equal(Mission.description, gui.missionOrdersText.text);
		Assert.NotEqual(string.Empty, gui.rewardText.text);
		// The number of stars shown is the difficulty clamped to 1..3, so difficulty 3 shows all
		// three.
		Assert.Equal(Math.Min(Math.Max(Mission.difficulty, 1), 3), new[] { gui.difficultyStar1, gui.difficultyStar2, gui.difficultyStar3 }.Count(s => s.gameObject.activeSelf));
		Assert.False(CityController.instance.cityCharacter.AllowInput);

		// The timer shows HH:MM:SS left; the debug buttons move it an hour, a minute, a second.
		Func<double> shown = () => TimeSpan.Parse(gui.timerText.text.Substring(gui.timerText.text.Length - 8)).TotalSeconds;
		// The last eight characters of the timer parse as HH:MM:SS and must match the remaining
		// time within two seconds.
		Assert.InRange(shown() - Mission.GetTimeSpanRemaining().TotalSeconds, -2, 2);
		double before = shown();
		DailyMissionManager.debugTimeOffset += TimeSpan.FromHours(2);
		EngineHost.Run(1.1f);
		// Moving the clock two hours ahead and running 1.1 s lowers the shown time by about 7201
		// s.
		Assert.InRange(before - shown(), 7199, 7203);
		before = shown();
		EngineHost.Tap(gui.debugFastForwardHour);
		EngineHost.Tap(gui.debugFastForwardMin);
		EngineHost.Tap(gui.debugFastForwardSec);
		// One hour, one minute and one second together are 3661 s.
		Assert.InRange(before - shown(), 3659, 3663);

		// Progress holds the buttons until the progress menu closes.
		EngineHost.Tap(gui.progressButton);
		// While the progress menu is open, cancel is disabled and the progress button is hidden.
		Assert.False(gui.cancelButton.enabled);
		Assert.False(gui.progressButton.gameObject.activeSelf);
		var close = UnityEngine.Object.FindObjectOfType<DailyMissionProgressMenu>().GetComponentInChildren<tk2dUIItem>();
		EngineHost.Tap(close);
		Assert.True(gui.cancelButton.enabled);
		Assert.True(gui.progressButton.gameObject.activeSelf && gui.debugGenerateMission.gameObject.activeSelf && gui.debugFastForwardSec.gameObject.activeSelf);

		// Confirm gives the mission and opens the missions list with it.
		EngineHost.Tap(gui.confirmButton);
		Assert.True(Player.instance.HasActiveMission(Mission.uid));
		// Confirming opens the communicator's mission list, whose text now includes the mission.
		Assert.True(CityController.instance.communicator.MissionScrollerActive());
		Assert.Contains(Mission.description, missionList.text);
		Assert.False(gui.gameObject.activeSelf);
		Assert.True(CityController.instance.cityCharacter.AllowInput);

		// Reopened, the missions list appearing closes it; cancel closes it too.
		gui = OpenPanel();
		// A mission already taken cannot be confirmed again.
		Assert.False(gui.confirmButton.gameObject.activeSelf);
		// Opening the missions list closes the panel.
		CityController.instance.communicator.OnClickMissions();
		Assert.False(gui.gameObject.activeSelf);
		gui = OpenPanel();
		EngineHost.Tap(gui.cancelButton);
		Assert.False(gui.gameObject.activeSelf);
	}

	[Fact]
	public void Panel_ForACompletedMission_ShowsTheComeBackText()
	{
		BuildCity(CityName.Gotham);
		Player.instance.AddMission(Mission.uid, true);
		Player.instance.CompleteMission(Mission.uid);
		var gui = OpenPanel();
		Assert.True(gui.comeBackText.gameObject.activeSelf);
		Assert.False(gui.confirmButton.gameObject.activeSelf);
		Assert.False(gui.difficultyStar1.gameObject.activeSelf);
		// For a completed mission, the orders and reward texts are both empty.
		Assert.Equal(string.Empty, gui.missionOrdersText.text + gui.rewardText.text);
	}

	[Fact]
	public void NoSetupForTheRolledType_MakesNoMission_AndThePanelHidesConfirm()
	{
		BuildCity();
		EngineHost.Tap(OpenPanel().cancelButton);
		// With the setups list emptied, the next roll finds no setup and leaves no mission.
		EngineHost.SetField(Resources.Load<DailyMissionConfig>("DailyMissionConfig"), "_setups", new List<DailyMissionSetup>());
		Manager.ForceGenerateMission();
		Assert.Null(Mission);
		Assert.False(OpenPanel().confirmButton.gameObject.activeSelf);
	}

	[Fact]
	public void Panel_DebugButtons_ToggleRandomMissions_AndForceANewOne()
	{
		BuildCity();
		var gui = OpenPanel();
		EngineHost.Tap(gui.debugDailyMissionsToggleBtn);
		Assert.True(DailyMissionManager.debugMissions);
		// The toggle's label ends with ON while random missions are enabled.
		Assert.EndsWith("ON", gui.debugDailyMissionsToggleBtn.GetComponentInChildren<TextMeshPro>().text);
		var old = Mission;
		EngineHost.Tap(gui.debugGenerateMission);
		// The generate button makes a new mission object, and the open panel shows its description
		// at once.
		Assert.NotSame(old, Mission);
		Assert.Equal(Mission.description, gui.missionOrdersText.text);
		EngineHost.Tap(gui.debugDailyMissionsToggleBtn);
		Assert.False(DailyMissionManager.debugMissions);
	}

	[Fact]
	public void LanguageChanged_GivesTheCommunicatorEntryTheNewLanguage()
	{
		BuildCity();
		var entry = GameManager.instance.communicatorDatabase.GetMission(Mission.uid);
		string english = entry.description;
		Language.SwitchLanguage(LanguageCode.ES);
		// The change event is raised by hand after the switch; the same database entry object must
		// then hold the mission's new description.
		EventMessenger.Instance.Raise(new LanguageChangedEvent());
		Assert.NotEqual(english, entry.description);
		Assert.Equal(Mission.description, entry.description);
	}
}
