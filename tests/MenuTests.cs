/*
 * Drives the achievement screen and the character select elevator, both instantiated from their
 * shipped prefabs, by stepping frames and tapping through EngineHost. Game resets the host and
 * builds the singletons these menus reach for, seeding the player's save first. Small helpers find
 * playing clips, step frames until a condition holds, read the popup's animator state, and build a
 * path node whose state depends on the city character, so a confirmed choice can be seen reaching
 * the city. Each test ends with a check, in Dispose, that the host recorded no exceptions.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The achievement screen and the character select elevator, from their shipped prefabs.
public class MenuTests : IDisposable
{
	/// <summary>
	/// xUnit creates a new instance for each test and disposes it afterwards, so every test,
	/// including each Theory row, fails if the host logged an exception.
	/// </summary>
	public void Dispose() { Assert.Empty(EngineHost.Exceptions); }

	// The game objects the menus call: the player (its save holds the unlocked achievements), the
	// game manager with its databases, the audio manager and the skin manager.
	static void Game(params string[] unlockedAchievements)
	{
		EngineHost.Reset();
		// The save is written before the Player component is added. For example, Game("A", "B")
		// stores {"unlockedAchievements":["A","B"]}, and Game() stores an empty list.
		PlayerPrefs.SetString("Player", "{\"unlockedAchievements\":[" + string.Join(",", unlockedAchievements.Select(a => "\"" + a + "\"")) + "]}");
		new GameObject("Player").AddComponent<Player>();
		new GameObject("GameManager").AddComponent<GameManager>();
		new GameObject("Audio").AddComponent<GFAudioManager>();
		new GameObject("Skins").AddComponent<GameSkinManager>();
		// Each test starts with Robin as the city character. The cancel test and the skin test
		// compare against this value to show that nothing changed it.
		CityCharacter.characterType = CityCharacterType.Robin;
	}

	static T Prefab<T>(string name) where T : Component
	{
		// Loads the prefab from Resources under Prefabs/GUI, instantiates a copy, and returns the
		// T component found on that copy's root object.
		return UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/GUI/" + name)).GetComponent<T>();
	}

	static bool Playing(AudioClip clip)
	{
		// Checks every AudioSource in the scene, so a clip counts as playing no matter which
		// object's source is playing it.
		return UnityEngine.Object.FindObjectsOfType<AudioSource>().Any(s => s.clip == clip && s.isPlaying);
	}

	static void RunUntil(Func<bool> done, float seconds)
	{
		// Steps frames at 1/30 s each, stopping early once done() is true. A 4.1 s limit allows
		// about 123 frames. The final assert makes a timeout fail the test.
		for (float t = 0f; t < seconds && !done(); t += 1f / 30f) EngineHost.Frame();
		Assert.True(done());
	}

	// A city path node that is active only while the city character is Raven.
	static PathNode RavenOnlyPathNode()
	{
		// A disabled CityController is created first, so the city objects below have one to find
		// without it running.
		new GameObject("City").AddComponent<CityController>().enabled = false;
		var go = new GameObject("Node");
		go.SetActive(false);
		var node = go.AddComponent<PathNode>();
		// The node starts inactive, so the test can see the Raven state switch it on after the
		// selection is confirmed.
		node.isActive = false;
		var state = new CityEntityStatePathNode("Raven only");
		EngineHost.SetField(state, "_usePlayerCharacterType", true);
		EngineHost.SetField(state, "_playerCharacterType", CityCharacterType.Raven);
		// The override sets isActive to true whenever this state applies, which makes the node's
		// isActive a visible sign that the city character is Raven.
		EngineHost.SetField(state, "_overrideSettings", new CityEntityStatePathNode.PathNodeOverrideSettings { overrideIsActive = true, isActiveOverride = true });
		var entity = go.AddComponent<CityEntityPathNode>();
		EngineHost.SetField(entity, "_states", new[] { state });
		EngineHost.SetField(entity, "_pathNode", node);
		go.SetActive(true);
		return node;
	}

	static string PopUpState(CharacterSelectElevator elevator)
	{
		var info = elevator.popUpWindow.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);
		// Any animator state other than the two popup clips is reported as "?", so the assertions
		// fail instead of matching a wrong state.
		return info.IsName("CharacterSelector_Popup_Intro") ? "intro" : info.IsName("CharacterSelector_Popup_Outro") ? "outro" : "?";
	}

	[Fact]
	public void AchievementScreen_ListsEveryAchievementWithItsLockSlidesInAndOutAndRaisesClosed()
	{
		// These are the first and the last of the five achievements, so the unlocked entries are
		// entries[0] and entries[4] once sorted from top to bottom.
		Game("ACHV_FIRST_FIGURE", "ACHV_FULL_TEAM");
		var screen = Prefab<AchievementScreen>("AchievementScreen");
		int closed = 0;
		screen.Closed += () => closed++;
		// A single frame before Init shows that the panel starts hidden.
		EngineHost.Frame();
		Assert.False(screen.animGroup.activeSelf);

		screen.Init();
		var entries = screen.GetComponentsInChildren<AchievementEntry>().OrderByDescending(e => e.transform.position.y).ToArray();
		Assert.Equal(5, entries.Length);
		// The entries are spaced 1.5 units apart going down, so the four gaps between the top and
		// bottom entries add up to -6, checked to three decimal places.
		Assert.Equal(-1.5f * 4, entries[4].transform.position.y - entries[0].transform.position.y, 3);
		Assert.Equal(new[] { "First Figure", "City Explorer", "Tower Climber", "Daily Devotee", "Full Team" }, entries.Select(e => e.titleTextMesh.text));
		Assert.Equal("Collect your first figure.", entries[0].descriptionTextMesh.text);
		foreach (var entry in entries)
		{
			bool unlocked = entry == entries[0] || entry == entries[4];
			Assert.Equal(unlocked ? Color.white : Color.black, entry.iconSprite.color);
			Assert.Equal(unlocked ? Color.white : Color.gray, entry.bgSprite.color);
			Assert.Equal(unlocked ? Color.white : Color.gray, entry.titleTextMesh.color);
			Assert.Equal(!unlocked, entry.questionMarkObj.activeSelf);
		}
		Assert.Equal("gui_achievement_icon_tower", entries[2].iconSprite.CurrentSprite.name);
		Assert.Equal("2", screen.unlockedAchievementsNum.text);
		Assert.Equal("5", screen.totalAchievementsNum.text);

		// The exit takes no click while the panel slides in.
		EngineHost.Tap(screen.exitButton);
		// The exit tap came while the panel was sliding in. Half a second later the panel is still
		// on screen and active, which shows that tap was ignored.
		EngineHost.Run(0.5f);
		Assert.Equal(screen.onscreenLocalPosition, screen.animGroup.transform.localPosition);
		Assert.True(screen.animGroup.activeSelf);

		EngineHost.Tap(screen.exitPanel);
		// The panel is still active right after the tap. It only deactivates, together with both
		// exit controls, once its 0.5 s slide-out has finished.
		Assert.True(screen.animGroup.activeSelf);
		EngineHost.Run(0.5f);
		Assert.False(screen.animGroup.activeSelf || screen.exitButton.gameObject.activeSelf || screen.exitPanel.gameObject.activeSelf);
		Assert.Equal(screen.offscreenLocalPosition, screen.animGroup.transform.localPosition);
		Assert.Equal(1, closed);

		// Reopened, it reuses its entries.
		screen.Init();
		// A second Init still finds exactly five entries, so reopening does not add a second set
		// next to the first.
		Assert.Equal(5, screen.GetComponentsInChildren<AchievementEntry>().Length);
	}

	[Fact]
	public void Elevator_OpensAfterTheBannerConfirmsAfterTheIntroAndSwitchesTheCityCharacter()
	{
		Game();
		var node = RavenOnlyPathNode();
		var elevator = Prefab<CharacterSelectElevator>("CharacterSelectElevator");
		int selected = 0;
		elevator.CharacterSelected += () => selected++;
		CityCharacterType changedTo = CityCharacterType.None;
		Action<CityCharacterType> onChange = t => changedTo = t;
		CityCharacter.CharacterTypeChanged += onChange;
		try
		{
			EngineHost.Frame();
			// Before any choice is made, the city character is Robin and the Raven-only node has
			// stayed inactive.
			Assert.False(node.isActive);
			EngineHost.Tap(elevator.ravenUIItem);
			// A tap before the banner has ended leaves the name text empty.
			Assert.Equal("", elevator.characterNameTextMesh.text);

			// The banner's state sends bannerEnter near its end.
			EngineHost.Run(1f);
			EngineHost.Tap(elevator.ravenUIItem);
			Assert.Equal("Raven", elevator.characterNameTextMesh.text);
			Assert.Equal("gui_popup_head_raven", elevator.characterSprite.CurrentSprite.name);
			var raven = elevator.characterAnimators.Single(a => a.characterType == CityCharacterType.Raven);
			// Exactly one of Raven's selected clips is playing, with Playing used as the
			// predicate.
			Assert.Single(raven.characterSelectedClips, Playing);

			// Confirm takes no click until the intro has played.
			EngineHost.Tap(elevator.confirmBtn);
			// The tap on confirm during the intro raised nothing, and the popup is still in its
			// intro state. After 0.6 s the intro has played and confirm responds.
			Assert.Equal(0, selected);
			Assert.Equal("intro", PopUpState(elevator));
			EngineHost.Run(0.6f);

			EngineHost.Tap(elevator.confirmBtn);
			Assert.Equal(1, selected);
			Assert.Equal(CityCharacterType.Raven, CityCharacter.characterType);
			Assert.Equal(CityCharacterType.Raven, changedTo);
			// The confirmed choice changed the static character type, raised CharacterTypeChanged,
			// and switched on the Raven-only path node.
			Assert.True(node.isActive);
			Assert.Equal("outro", PopUpState(elevator));
			Assert.False(elevator.confirmBtn.enabled || elevator.cancelBtn.enabled);
		}
		finally { CityCharacter.CharacterTypeChanged -= onChange; }
	}

	[Fact]
	public void Elevator_CancelAndClosePlayTheOutroAndLockTheButtons()
	{
		Game();
		var elevator = Prefab<CharacterSelectElevator>("CharacterSelectElevator");
		int selected = 0;
		elevator.CharacterSelected += () => selected++;
		// Running 1 s lets the banner finish before the first portrait tap.
		EngineHost.Run(1f);
		foreach (var close in new[] { elevator.cancelBtn, elevator.closeBtn, elevator.outerCloseBtn })
		{
			EngineHost.Tap(elevator.cyborgUIItem);
			EngineHost.Run(0.6f);
			Assert.True(elevator.confirmBtn.enabled && elevator.cancelBtn.enabled);
			EngineHost.Tap(close);
			Assert.Equal("outro", PopUpState(elevator));
			Assert.False(elevator.confirmBtn.enabled || elevator.cancelBtn.enabled);
			EngineHost.Tap(elevator.confirmBtn);
		}
		Assert.Equal(0, selected);
		Assert.Equal(CityCharacterType.Robin, CityCharacter.characterType);
	}

	[Fact]
	public void Elevator_ANewSelectionLineStopsThePreviousOne()
	{
		Game();
		var elevator = Prefab<CharacterSelectElevator>("CharacterSelectElevator");
		EngineHost.Run(1f);
		EngineHost.Tap(elevator.starfireUIItem);
		var starfire = elevator.characterAnimators.Single(a => a.characterType == CityCharacterType.Starfire);
		Assert.Single(starfire.characterSelectedClips, Playing);
		EngineHost.Tap(elevator.beastBoyUIItem);
		// Tapping another portrait stops every line that Starfire's selection had started, and the
		// name switches to Beast Boy.
		Assert.DoesNotContain(starfire.characterSelectedClips, Playing);
		Assert.Equal("Beast Boy", elevator.characterNameTextMesh.text);
	}

	[Fact]
	public void Elevator_RareIdleIsNeverTheSameCharacterTwiceInARowAndReturnsToIdle()
	{
		Game();
		// A fixed seed makes the sequence of rare idle picks the same on every run.
		UnityEngine.Random.InitState(7);
		var elevator = Prefab<CharacterSelectElevator>("CharacterSelectElevator");
		EngineHost.SetField(elevator, "rareIdleRate", new RangedFloat { minValue = 3f, maxValue = 4f });
		Func<CharacterSelectElevator.CharacterElevatorAnimator[]> rare = () => elevator.characterAnimators.Where(a => a.animator.currentClip.name == "idleRare").ToArray();
		EngineHost.Frame();
		Assert.Empty(rare());

		var last = CityCharacterType.None;
		for (int i = 0; i < 8; i++)
		{
			RunUntil(() => rare().Length > 0, 4.1f);
			var played = Assert.Single(rare());
			Assert.NotEqual(last, played.characterType);
			Assert.True(Playing(played.clip));
			// The clip is found among the audio manager's own sources, which must hold exactly one
			// source with it.
			var source = GFAudioManager.instance.GetComponents<AudioSource>().Single(s => s.clip == played.clip);
			Assert.Equal(128, source.priority);
			// idleRare (2 s) is followed by the queued idle.
			RunUntil(() => rare().Length == 0, 2.1f);
			Assert.Equal("idle", played.animator.currentClip.name);
			// The character that just played is remembered, so the next pass can require a
			// different one.
			last = played.characterType;
		}
	}

	[Fact]
	public void SkinManager_AppliesTheNamedSkinAndIgnoresANameThatIsNoCharacter()
	{
		Game();
		var banner = new GameObject("Banner").AddComponent<tk2dSprite>();
		EngineHost.SetField(GameSkinManager.instance, "_skins", new[] { new GameSkinManager.GameSkin { name = "BEASTBOY",
			sprites = new[] { new GameSkinManager.SkinnedSprite { sprite = banner, spriteName = "gui_banner_beastboy" } } } });
		// "TITAN" names no skin and no character, so the city character stays Robin.
		GameSkinManager.instance.ChangeGameSkin("TITAN");
		Assert.Equal(CityCharacterType.Robin, CityCharacter.characterType);
		GameSkinManager.instance.ChangeGameSkin("BEASTBOY");
		Assert.Equal(CityCharacterType.BeastBoy, CityCharacter.characterType);
		// The BEASTBOY skin both sets the city character and swaps the banner sprite to the sprite
		// name given in the skin.
		Assert.Equal("gui_banner_beastboy", banner.CurrentSprite.name);
	}

	[Theory]
	[InlineData(LanguageCode.EN, false, -10f, 60f, "Raven")]
	[InlineData(LanguageCode.TR, true, -10f, 60f, "Raven")]
	[InlineData(LanguageCode.PT, false, -20f, 40f, "Ravena")]
	[InlineData(LanguageCode.ES, false, -20f, 40f, "Raven")]
	public void Elevator_HeaderFollowsTheLanguage(LanguageCode language, bool turkishHeader, float titleY, float titleHeight, string ravenName)
	{
		Game();
		Language.SwitchLanguage(language);
		var elevator = Prefab<CharacterSelectElevator>("CharacterSelectElevator");
		elevator.transform.position = new Vector3(3f, 0f, 0f);    // shown away from the origin: the title only moves down
		EngineHost.Frame();
		// With Turkish, the separate TR header is shown and the other two headers are hidden. With
		// any other language it is the other way round.
		Assert.Equal(turkishHeader, elevator.headerTR.activeSelf);
		Assert.Equal(0f, elevator.headerTitanText.transform.localPosition.x);
		Assert.Equal(!turkishHeader, elevator.headerText.activeSelf && elevator.headerTitanText.activeSelf);
		Assert.Equal(titleY, elevator.headerTitanText.transform.localPosition.y);
		Assert.Equal(titleHeight, ((RectTransform)elevator.headerTitanText.transform).sizeDelta.y);
		// The Raven name is only checked after the banner's 1 s, since earlier taps on a portrait
		// do nothing.
		EngineHost.Run(1f);
		EngineHost.Tap(elevator.ravenUIItem);
		Assert.Equal(ravenName, elevator.characterNameTextMesh.text);
	}
}
