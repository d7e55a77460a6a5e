/*
 * Drives the pre-battle screen and the battle it starts through EngineHost, covering the accessory
 * bar, the battle's accessory button, the items it fires, and the accessory tutorial bubbles.
 * PreBattle seeds a save with two figures and two equipped accessories, marks every tutorial step
 * done except the ones under test, registers both scenes as prefab loads, and waits for the
 * screen. Battle picks an accessory and waits for the fight to start with the opponent's AI off.
 * Each tutorial check compares the showing bubble's text and position against a localized key
 * placed at a sprite corner.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The pre-battle screen, the battle's accessory button, item and drone, the accessory tutorials.
public class PreBattleTests : IDisposable
{
	/// <summary>
	/// xUnit disposes each test instance, so every case, including each Theory row, fails if the
	/// host recorded an exception.
	/// </summary>
	public void Dispose() { Assert.Empty(EngineHost.Exceptions); }

	/// <summary>
	/// These are the tutorial step names the tests leave undone. Each one keeps its own tutorial
	/// playing, while every other step is marked done.
	/// </summary>
	const string PreBattleStep = "Accessory PreBattle Equip and Usage", ChargeStep = "Accessory Battle How to Charge", FullStep = "Accessory Battle Use At 100%";

	// Two figures (one in the party), Boomtube (400, hits the opponent) and BoomtubeEscape (403, the own side)
	// equipped; every tutorial step done but steps, played by the shipped tutorials or by Tutorial_AccessoryEquip.
	static PreBattleController PreBattle(bool fourStep = false, params string[] steps) => PreBattle(400, fourStep, steps);

	static PreBattleController PreBattle(int firstAccessory, bool fourStep, string[] steps)
	{
		EngineHost.Reset();
		// Party index 0 is the figure with _uid 1. The inventory holds the first accessory and
		// 403, and both are equipped in that order, so the bar lists them in that order too.
		PlayerPrefs.SetString("Player", "{\"characters\":[{\"_uid\":1,\"_level\":1},{\"_uid\":3,\"_level\":1}],\"activeParty\":[0],\"items\":[{\"itemUID\":" + firstAccessory + ",\"count\":1},{\"itemUID\":403,\"count\":1}],\"activeAccessories\":[" + firstAccessory + ",403]}");
		// Every step in the shipped tutorial database, plus "Accessory Tower Equip", is marked
		// done except the ones named in steps. For example, PreBattle(false, ChargeStep) leaves
		// only ChargeStep to play.
		foreach (string step in Resources.Load<TutorialDatabase>("Databases/TutorialDatabase").tutorials.SelectMany(t => t.tutorialSteps).Select(s => s.name).Append("Accessory Tower Equip").Except(steps))
			PlayerPrefs.SetInt("TutorialStepDone_" + step, 1);
		// Loading either scene name instantiates the matching prefab, so StartPreBattle and Go can
		// change scenes inside the host.
		EngineHost.RegisterScene(PreBattleController.PRE_BATTLE_SCENE, () => UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/GUI/PreBattle")));
		EngineHost.RegisterScene(BattleController.BATTLE_SCENE, () => UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/Battle/Battle")));
		new GameObject("GameManager").AddComponent<GameManager>();
		new GameObject("Player").AddComponent<Player>();
		new GameObject("Audio").AddComponent<GFAudioManager>();
		TutorialManager tutorials = new GameObject("Tutorials").AddComponent<TutorialManager>();
		// With fourStep, the manager's whole tutorial list is replaced by a single
		// Tutorial_AccessoryEquip, so the same bubbles have to come from that tutorial instead of
		// the shipped ones.
		if (fourStep) EngineHost.SetField(tutorials, "_tutorials", new System.Collections.Generic.List<Tutorial> { ScriptableObject.CreateInstance<Tutorial_AccessoryEquip>() });
		PreBattleController.StartPreBattle(new BattleConfiguration { figures = new[] { new TournamentRoundFigureData { characterUID = 2, level = 1 } } });
		// The screen counts as ready once its controller exists and the loading cover allows init.
		// This wait can take up to 3 s.
		Until(() => PreBattleController.Instance != null && LoadingScreenCover.allowInit, 3f);
		return PreBattleController.Instance;
	}

	// Picks the accessory at index in the bar, then Go, and runs until the battle has started (the opponent's AI off).
	static BattleController Battle(PreBattleController pre, int index)
	{
		// The 1.2 s covers the screen's intro, and the 0.4 s after opening the bar lets it finish
		// before a button is tapped.
		EngineHost.Run(1.2f);
		AccessorySelectorBar bar = pre.accessorySelectorBar;
		EngineHost.Tap(bar.barOpenBtn);
		EngineHost.Run(0.4f);
		EngineHost.Tap(bar.accessoryButtons[index].uiItem);
		EngineHost.Tap(pre.teamSelectScreen.goButton);
		Until(() => BattleController.instance != null && BattleController.instance.battleStarted, 3f);
		// The opponent's AI is switched off, so only the test's taps act in the battle.
		BattleController.instance.enemyActionMeter.GetComponent<PlayerAI>().isEnabled = false;
		return BattleController.instance;
	}

	static void Until(Func<bool> done, float seconds)
	{
		for (float t = 0f; t < seconds && !done(); t += 1f / 30f) EngineHost.Frame();
		Assert.True(done());
	}

	static string Shown()
	{
		PopUpBubble b = UnityEngine.Object.FindObjectsOfType<PopUpBubble>().FirstOrDefault(x => x.IsShowing);
		// Returns the text of the first showing bubble, followed by "@" and its 2D position, or
		// null when no bubble is showing.
		return b == null ? null : b.GetComponentInChildren<TMPro.TextMeshPro>().text + "@" + (Vector2)b.transform.position;
	}

	/// <summary>
	/// Builds the expected string in the same format as Shown, using the key from the TUTORIALS
	/// table and the given point.
	/// </summary>
	static string At(string key, Vector3 p) { return Language.Get(key, "TUTORIALS") + "@" + (Vector2)p; }

	static bool Locked(PreBattleController pre)
	{
		bool locked = !pre.exitButton.enabled && pre.exitButtonSprite.color == Color.gray;
		// Every party item's enabled state must match the exit's lock, so a screen that is only
		// partly locked fails here as well.
		Assert.All(pre.preBattleParty.GetComponentsInChildren<tk2dUIItem>(), x => Assert.Equal(locked, !x.enabled));
		return locked;
	}

	/// <summary>
	/// Adds the sprite's bounds maximum to its position. The bubble's position is compared against
	/// this point.
	/// </summary>
	static Vector3 Corner(tk2dBaseSprite s) { return s.transform.position + s.GetBounds().max; }

	[Theory, InlineData(false), InlineData(true)]
	public void PreBattleEquip_LocksUntilTheFirstAccessoryIsPicked_TheBarStaysUntilAPickUntilGo(bool fourStep)
	{
		PreBattleController pre = PreBattle(fourStep, PreBattleStep);
		AccessorySelectorBar bar = pre.accessorySelectorBar;
		bool intro = false;
		pre.FinishedIntro += () => intro = true;
		EngineHost.Run(0.1f);
		// At 0.1 s the screen is already locked, but no bubble appears until the intro has
		// finished.
		Assert.True(Locked(pre));
		Assert.Null(Shown());
		Until(() => intro, 1.2f);
		// The extra frame after FinishedIntro lets the first bubble show before it is read.
		EngineHost.Frame();
		Assert.True(Locked(pre));
		Assert.Equal(At("TUTORIAL_ACCESSORYBATTLE1", Corner(bar.accessorySelectedSprite)), Shown());

		EngineHost.Tap(bar.barOpenBtn);
		EngineHost.Run(0.4f);
		AccessoryButton first = bar.accessoryButtons[0];
		Assert.Equal(At("TUTORIAL_ACCESSORYBATTLE2", Corner(first.accessorySprite)), Shown());
		// Closing the bar before a pick leaves the first button showing and the screen still
		// locked.
		EngineHost.Tap(bar.barOpenBtn);
		Assert.True(first.gameObject.activeInHierarchy);
		Assert.True(Locked(pre));

		EngineHost.Tap(first.uiItem);
		EngineHost.Frame();
		// Picking the first accessory unlocks the screen, shows Boomtube as the chosen accessory,
		// and closes the bar. Half a second later the bubble is gone.
		Assert.False(Locked(pre));
		Assert.Equal("Boomtube", bar.accessorySelectedSprite.CurrentSprite.name);
		Assert.False(first.gameObject.activeInHierarchy);
		EngineHost.Run(0.5f);
		Assert.Null(Shown());
		EngineHost.Tap(bar.barOpenBtn);
		EngineHost.Tap(bar.barOpenBtn);
		Assert.True(first.gameObject.activeInHierarchy);

		EngineHost.Tap(pre.teamSelectScreen.goButton);
		Assert.True(bar.allowNonEquipExit);
		Until(() => BattleController.instance != null && BattleController.instance.battleStarted, 3f);
		Assert.Equal(400, BattleController.instance.playerAccessoryButton.accessoryUid);
	}

	[Theory, InlineData(false), InlineData(true)]
	public void BattleUsage_HoldsTheBattle_ShowsOnceTheButtonHasEntered_ATapAfterTheIntroResumes(bool fourStep)
	{
		BattleController b = Battle(PreBattle(fourStep, ChargeStep), 0);
		AccessoryBattleButton button = b.playerAccessoryButton;
		// The battle is held within 0.1 s, before the button has entered, and no bubble shows yet.
		Until(() => b.waiting, 0.1f);
		Assert.False(button.entered);
		Assert.Null(Shown());
		Until(() => button.entered, 0.6f);
		EngineHost.Frame();
		Assert.Equal(At("TUTORIAL_ACCESSORYBATTLE3", Corner(button.backingFillSprite)), Shown());
		// A tap at a screen point away from the button is ignored during the bubble's intro. The
		// fill stays at 0 because the battle is held.
		EngineHost.Tap(new Vector2(500f, 400f));
		Assert.NotNull(Shown());
		EngineHost.Run(0.6f);
		Assert.Equal(0f, button.currentFillAmount);
		EngineHost.Tap(new Vector2(500f, 400f));
		EngineHost.Frame();
		Assert.Null(Shown());
		Assert.False(b.waiting);
		EngineHost.Run(1f);
		// Once the battle resumes, one second of fill lands between 0.05 and 0.15.
		Assert.InRange(button.currentFillAmount, 0.05f, 0.15f);
	}

	[Theory, InlineData(false), InlineData(true)]
	public void Battle100Percent_OnceFullHoldsTheBattle_ATapOnTheButtonFiresTheAccessoryOnce(bool fourStep)
	{
		BattleController b = Battle(PreBattle(fourStep, FullStep), 0);
		AccessoryBattleButton button = b.playerAccessoryButton;
		// The battle can take up to 12 s to fill the button. The battle is held at full charge,
		// with the fourth bubble showing.
		Until(() => button.currentFillAmount >= 1f, 12f);
		EngineHost.Frame();
		Assert.True(b.waiting);
		Assert.Equal(At("TUTORIAL_ACCESSORYBATTLE4", Corner(button.backingFillSprite)), Shown());
		EngineHost.Tap(button.uiItem);
		EngineHost.Frame();
		AccessoryBattleItem item = Assert.Single(UnityEngine.Object.FindObjectsOfType<AccessoryBattleItem>());
		// Exactly one battle item spawns. Boomtube aims it at the opponent, and the fill drops
		// back to 0.
		Assert.Same(b.enemyCharacter, item.targetCharacter);
		Assert.Equal(0f, button.currentFillAmount);
		Until(() => !b.waiting, 1.6f);
		Assert.Null(Shown());
	}

	// SmokeBomb has no battle item: used at 100 % (the tutorial holding the battle), it leaves the battle running.
	[Fact]
	public void AnAccessoryWithoutABattleItem_UsedWhenFull_LeavesTheBattleRunning()
	{
		// The accessory with uid 401 is equipped first, so index 0 picks the SmokeBomb described
		// in the comment above.
		BattleController b = Battle(PreBattle(401, false, new[] { FullStep }), 0);
		AccessoryBattleButton button = b.playerAccessoryButton;
		Until(() => button.currentFillAmount >= 1f, 12f);
		EngineHost.Frame();
		Assert.True(b.waiting);
		EngineHost.Tap(button.uiItem);
		EngineHost.Frame();
		// The battle is running again in the same frame, with the fill reset and no item spawned.
		Assert.True(!b.waiting && b.isBattleRunning && button.currentFillAmount < 0.1f);
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<AccessoryBattleItem>());
	}

	[Theory, InlineData(0), InlineData(1)]
	public void Boomtube_TickEffectOnTheOverlayThroughACameraFollowingTheTargetsSide_GoneAfterItsTick_DroneLeaves(int index)
	{
		BattleController b = Battle(PreBattle(), index);
		Until(() => b.playerAccessoryButton.currentFillAmount >= 1f, 12f);
		EngineHost.Tap(b.playerAccessoryButton.uiItem);
		Assert.True(b.waiting);
		AccessoryBattleItemBoomtube item = UnityEngine.Object.FindObjectOfType<AccessoryBattleItemBoomtube>();
		// Index 0 picks Boomtube, which targets the opponent, and index 1 picks BoomtubeEscape,
		// which targets the player's own figure. The overlay camera follows that side's battle
		// camera.
		Assert.Same(index == 0 ? b.enemyCharacter : b.playerCharacter, item.targetCharacter);
		Until(() => item.tickEffect.activeSelf, 0.6f);
		Camera side = (index == 0 ? b.enemyBattleCamera : b.playerBattleCamera).camera, temp = GameObject.Find("TempCamera").GetComponent<Camera>();
		Assert.Equal(LayerMask.NameToLayer("Overlay"), item.tickEffect.layer);
		Assert.Equal(item.tickEffectSpawnPosition.position, item.tickEffect.transform.position);
		Assert.Same(temp, item.tickEffect.GetCameraRenderingObject());
		Assert.Equal(LayerMask.GetMask("Overlay"), temp.cullingMask);
		side.transform.position += new Vector3(50f, 0f);
		// The temp camera has moved along with its side's camera with no frame in between.
		Assert.Equal(side.transform.position, temp.transform.position);
		Boomtube drone = UnityEngine.Object.FindObjectOfType<Boomtube>();
		Assert.Equal(item.targetCharacter.transform.position, drone.transform.position);

		Until(() => !b.waiting, 1.1f);
		EngineHost.Frame();
		Assert.True(drone.animator.GetCurrentAnimatorStateInfo(0).IsName("motherBox_boomTube_outro"));
		// The battle resumes while the drone plays its outro, and the tick effect is still
		// showing.
		Assert.True(item.tickEffect.activeSelf);
		b.ForceStartWaiting();
		// Holding the battle hides the temp camera, and releasing it shows the camera again while
		// the effect is still running.
		Assert.False(temp.gameObject.activeSelf);
		b.ForceEndWaiting();
		Assert.True(temp.gameObject.activeSelf);
		Until(() => !item.tickEffect.activeSelf, 0.6f);
		Assert.False(temp.gameObject.activeSelf);
		// Once the tick ends, the temp camera is switched off and detached from the battle camera.
		Assert.Null(temp.transform.parent);
		EngineHost.Run(0.2f);
		// After 0.2 s more, both the drone and the item are inactive.
		Assert.False(drone.gameObject.activeSelf);
		Assert.False(item.gameObject.activeSelf);
	}

	// Pooled with its battle, the item follows a later battle's waiting too.
	[Fact]
	public void Boomtube_InALaterBattle_HidesItsCameraWhileThatBattleWaits()
	{
		PreBattle();
		for (int i = 0; i < 2; i++)
		{
			// The second pass starts a new pre-battle on the same save and uses index 1, so the
			// second battle fires BoomtubeEscape.
			if (i == 1) PreBattleController.StartPreBattle(new BattleConfiguration { figures = new[] { new TournamentRoundFigureData { characterUID = 2, level = 1 } } });
			Until(() => PreBattleController.Instance != null && LoadingScreenCover.allowInit, 3f);
			BattleController b = Battle(PreBattleController.Instance, i);
			Until(() => b.playerAccessoryButton.currentFillAmount >= 1f, 12f);
			EngineHost.Tap(b.playerAccessoryButton.uiItem);
			Until(() => !b.waiting, 1.6f);
			GameObject temp = GameObject.Find("TempCamera");
			b.ForceStartWaiting();
			// After its item has finished, the temp camera is still hidden while the current
			// battle waits.
			Assert.False(temp.activeSelf);
			b.ForceEndWaiting();
			EngineHost.Run(1f);
		}
	}

	[Fact]
	public void PreBattle_TheBarListsTheEquipped_APickChoosesOne_GoStartsTheBattleWithItAndTheParty()
	{
		PreBattleController pre = PreBattle();
		AccessorySelectorBar bar = pre.accessorySelectorBar;
		EngineHost.Run(1.2f);
		EngineHost.Tap(pre.preBattleParty.GetComponentsInChildren<tk2dUIItem>()[0]);
		// Tapping the first party slot replaces the party with the second figure, which is the
		// figure with _uid 3.
		Character figure = Player.instance.characters[1];
		Assert.Same(figure, Player.instance.activeParty.Single());
		EngineHost.Tap(bar.barOpenBtn);
		Assert.Equal(new[] { "Boomtube", "BoomtubeEscape" }, bar.accessoryButtons.Select(x => x.accessorySprite.CurrentSprite.name));
		EngineHost.Tap(bar.barOpenBtn);
		// A second tap on the toggle closes the bar again, hiding its buttons.
		Assert.False(bar.accessoryButtons[0].gameObject.activeInHierarchy);
		EngineHost.Tap(bar.barOpenBtn);
		EngineHost.Tap(bar.accessoryButtons[1].uiItem);
		Assert.Equal("BoomtubeEscape", bar.accessorySelectedSprite.CurrentSprite.name);

		EngineHost.Tap(pre.teamSelectScreen.goButton);
		Until(() => BattleController.instance != null && BattleController.instance.isBattleRunning, 3f);
		AccessoryBattleButton button = BattleController.instance.playerAccessoryButton;
		Assert.Equal(403, button.accessoryUid);
		Assert.Same(figure, BattleController.instance.playerCharacter.character);
		// The battle runs with the chosen accessory and figure, and the accessory button has
		// already entered.
		Assert.True(button.entered);
	}
}
