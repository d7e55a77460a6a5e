/*
 * Tests of the tower's top menu, character view, mod chip screen and ability customization, both
 * with and without the tutorials that lock them. Tower writes a save and the done tutorial steps
 * to PlayerPrefs, creates the persistent objects and loads the tower scene. A test then adds the
 * tutorial manager when it wants a tutorial to play, and steps time and input through EngineHost.
 * Locked and Unlocked check the same view controls in both states. Shown and Lines turn a bubble,
 * or a drop slot's text, into strings to compare. Dispose fails any test that leaves entries in
 * EngineHost.Exceptions.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The tower's top menu, the character view, mod chips and ability customization.
public class TowerTests : IDisposable
{
	public void Dispose() { Assert.Empty(EngineHost.Exceptions); }

	/// <summary>
	/// Beast Boy is saved with his mod chip unlocked.
	/// </summary>
	const string Beastboy5 = "{\"_uid\":1,\"_level\":5,\"_modChipUnlocked\":true}", Cyborg10 = "{\"_uid\":4,\"_level\":10}";

	// A save with the figures (and a mod chip), the objects that live across scenes (the tutorial manager
	// when a tutorial plays: the other steps are done), and the tower, loaded and past its top menu's intro.
	static TitanTowerController Tower(string figures, string tutorial = null, bool pastIntro = true)
	{
		EngineHost.Reset();
		PlayerPrefs.SetString("Player", "{\"characters\":[" + figures + "],\"items\":[{\"itemUID\":300,\"count\":1}]}");
		// Every step here other than the one under test is marked done.
		foreach (string step in new[] { "Equip New ModChip", "Enhance Fig City", "Mod Chip Tower Equip", "Customize Abilities" }.Where(s => s != tutorial))
			PlayerPrefs.SetInt("TutorialStepDone_" + step, 1);
		EngineHost.RegisterScene("TitanTower", () => UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/Tower/TitanTower")));
		new GameObject("GameManager").AddComponent<GameManager>();
		new GameObject("Player").AddComponent<Player>();
		new GameObject("Audio").AddComponent<GFAudioManager>();
		EngineHost.LoadScene("TitanTower");
		// With pastIntro false, the top menu is left in its intro, which takes no taps.
		if (pastIntro) EngineHost.Run(1f);
		return TitanTowerController.instance;
	}

	/// <summary>
	/// The manager exists only once a test calls this, after the tower has loaded and after any
	/// taps the test wants done first.
	/// </summary>
	static void Tutorials() { new GameObject("Tutorials").AddComponent<TutorialManager>(); }

	/// <summary>
	/// A component's world position as a screen point through the tower's GUI camera, used for
	/// pointer moves.
	/// </summary>
	static Vector2 Screen(Component c) { return TitanTowerController.instance.guiCamera4b.ScreenCamera.WorldToScreenPoint(c.transform.position); }

	/// <summary>
	/// Presses the button in one drop slot, moves the pointer onto another slot and releases there.
	/// </summary>
	static void Drag(AbilityCustomization custom, int from, int to)
	{
		EngineHost.Press(custom.dropSlots[from].button.uiItem);
		EngineHost.Move(Screen(custom.dropSlots[to]));
		EngineHost.Release();
	}

	/// <summary>
	/// Unlike the accessory tests' version, this uses the bubble's text as it is, without
	/// Language.Get.
	/// </summary>
	static string Shown()
	{
		PopUpBubble b = UnityEngine.Object.FindObjectOfType<PopUpBubble>();
		return b != null && b.IsShowing ? b.GetComponentInChildren<TMPro.TextMeshPro>().text + "@" + Mathf.Round(b.transform.position.x) + "," + Mathf.Round(b.transform.position.y) : null;
	}

	/// <summary>
	/// Active text lines of a slot, each tagged " green" when its colour's green exceeds its red,
	/// and " red" otherwise.
	/// </summary>
	static string[] Lines(AbilityCustomizationDropSlot slot)
	{
		return slot.textLines.Where(t => t.gameObject.activeSelf).Select(t => t.text + (t.color.g > t.color.r ? " green" : " red")).ToArray();
	}

	/// <summary>
	/// Locked leaves the combine button and the shop unchecked; Unlocked requires both.
	/// </summary>
	static bool Locked(TitanTowerController tower)
	{
		CharacterView view = tower.characterView;
		return !tower.exitButton.enabled && tower.exitButton.GetComponent<tk2dSprite>().color == Color.gray && !view.leftNavButton.enabled && !view.equipButton.enabled
			&& !view.favoriteButton.toggleButton.uiItem.enabled && !view.luckStat.uiItem.enabled && !view.abilities.uiItems[0].enabled && !view.modChipSlot.uiItem.enabled;
	}

	static bool Unlocked(TitanTowerController tower)
	{
		CharacterView view = tower.characterView;
		return tower.exitButton.enabled && tower.exitButton.GetComponent<tk2dSprite>().color == Color.white && tower.riddlerShopButton.gameObject.activeSelf && view.leftNavButton.enabled && view.equipButton.enabled && view.combineButton.uiItem.enabled
			&& view.favoriteButton.toggleButton.uiItem.enabled && view.luckStat.uiItem.enabled && view.abilities.uiItems[0].enabled && view.modChipSlot.uiItem.enabled;
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void ModChipTowerEquip_LeadsFromTheToyboxOrTheViewToTheFirstModChipAndUnlocksAtTheEnd(bool fromCharacterView)
	{
		// Beast Boy, the mod-chip figure, is saved after a level 7 figure, yet the view opens on
		// him.
		TitanTowerController tower = Tower("{\"_uid\":0,\"_level\":7}," + Beastboy5, "Mod Chip Tower Equip");
		// In the view case the toybox is tapped before the manager exists, so the tutorial starts
		// on the character view.
		if (fromCharacterView) EngineHost.Tap(tower.toyboxButton);
		Tutorials();
		EngineHost.Run(1f);
		Assert.False(tower.exitButton.enabled);
		if (!fromCharacterView)
		{
			Assert.Equal("Tap here to manage your figures.@-300,-40", Shown());
			Assert.False(tower.riddlerShopButton.gameObject.activeSelf);
			// The awards tap is ignored while the bubble points at the toybox; after the toybox
			// tap, awards is on again.
			EngineHost.Tap(tower.awardsButton);
			Assert.Null(UnityEngine.Object.FindObjectOfType<AchievementScreen>());
			EngineHost.Tap(tower.toyboxButton);
			Assert.True(tower.awardsButton.enabled);
		}
		EngineHost.Run(1f);
		Assert.Equal("characterView", tower.CurPage);
		Assert.Equal("Beast Boy", tower.characterView.nameText.text);
		Assert.True(Locked(tower));
		// Besides the usual lock, the customize button is off too.
		Assert.False(tower.characterView.customizeButton.uiItem.enabled);
		Assert.Equal("Tap here to see this figure's mod chip.@300,-50", Shown());
		EngineHost.Tap(tower.characterView.modChipButton.uiItem);
		EngineHost.Run(1f);
		ModChipScreen screen = tower.modChipScreen;
		Assert.Equal("modChipScreen", tower.CurPage);
		// The selector starts with portrait dragging ignored and the drop target off.
		Assert.True(screen.modChipSelector.ignorePortraitDragging && !screen.dropTarget.enabled);
		ModChipSelectPortrait portrait = screen.modChipSelector.pages[0].items[0];
		Assert.Equal("Overclock Mod Chip", portrait.nameText.text);
		Assert.Equal("Drag a mod chip onto your figure to equip it.@-300,-250", Shown());
		// A short drag of the first mod chip, 50 px to the right, moves the tutorial on to the
		// drop bubble.
		EngineHost.Press(portrait.uiItem);
		EngineHost.Move(Screen(portrait) + new Vector2(50f, 0f));
		EngineHost.Release();
		EngineHost.Run(1f);
		// The drop target (2000, -1) seen through the model viewer camera (at x 2000, 5 units a half screen), on the GUI camera.
		Assert.Equal("Drop the mod chip here.@0,-77", Shown());
		Assert.False(screen.dropTarget.enabled);
		// The drop target stays off until a tap anywhere ends the step; then dragging is back and
		// the tower is unlocked.
		EngineHost.Tap(new Vector2(100f, 100f));
		EngineHost.Frame();
		Assert.True(screen.dropTarget.enabled && !screen.modChipSelector.ignorePortraitDragging && !screen.modChipSelector.ignorePageDragging);
		Assert.True(Unlocked(tower));
		Assert.Equal(1, PlayerPrefs.GetInt("TutorialStepDone_Mod Chip Tower Equip"));
	}

	// The top menu takes no tap while its intro plays, so the tutorial that waits for the intro gets the toybox's.
	[Fact]
	public void ModChipTowerEquip_AToyboxTapDuringTheTopMenusIntroIsIgnored()
	{
		TitanTowerController tower = Tower(Beastboy5, "Mod Chip Tower Equip", false);
		Tutorials();
		EngineHost.Tap(tower.toyboxButton);
		// The first tap leaves the tower on its top menu; the second, after the intro, opens the
		// view.
		Assert.Equal("topMenu", tower.CurPage);
		EngineHost.Run(1f);
		EngineHost.Tap(tower.toyboxButton);
		EngineHost.Run(1f);
		Assert.Equal("Tap here to see this figure's mod chip.@300,-50", Shown());
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void AbilityCustomizationTutorial_FromTheCityOrTheTowerLeadsToTheFirstLevel10FigureAndEndsOnTheFirstDrag(bool fromCity)
	{
		TitanTowerController tower = null;
		if (fromCity)
		{
			EngineHost.Reset();
			// A level 9 figure comes first and Cyborg at level 10 second; Customize Abilities is
			// the only step not done.
			PlayerPrefs.SetString("Player", "{\"characters\":[{\"_uid\":0,\"_level\":9}," + Cyborg10 + "]}");
			foreach (string step in new[] { "Equip New ModChip", "Enhance Figure City Step", "Mod Chip Tower Equip" })
				PlayerPrefs.SetInt("TutorialStepDone_" + step, 1);
			// The city of the tutorial tests, whose tower button loads the tower.
			CityController city = (CityController)typeof(TutorialTests).GetMethod("BuildCity", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, new object[] { true });
			EngineHost.RegisterScene("TitanTower", () => UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/Tower/TitanTower")));
			EngineHost.Run(1f);
			// The city tutorial takes the character's input and pausing away, and its bubble
			// points at the tower.
			Assert.False(city.cityCharacter.AllowInput || PauseManager.instance.isEnabled);
			Assert.StartsWith("Tap here to go to your tower and customize", Shown());
			EngineHost.Tap(city.titanTowerBtnObj.GetComponent<tk2dUIItem>());
			// The tower tap gives every city control back before the load.
			Assert.True(city.cityCharacter.AllowInput && PauseManager.instance.isEnabled && city.pinchZoomer.allowPan && city.pinchZoomer.allowDoubleClickZoomIn
				&& city.magnifyingGlassObj.GetComponent<BoxCollider2D>().enabled);
			EngineHost.Run(2f);
			tower = TitanTowerController.instance;
		}
		else
		{
			tower = Tower("{\"_uid\":0,\"_level\":9}," + Cyborg10, "Customize Abilities");
			Tutorials();
			EngineHost.Run(1f);
		}
		// Until the toybox is tapped, the library button is off along with exit and the shop.
		Assert.True(!tower.exitButton.enabled && !tower.libraryButton.enabled && !tower.riddlerShopButton.gameObject.activeSelf);
		EngineHost.Tap(tower.toyboxButton);
		EngineHost.Run(0.5f);
		// The view opens on Cyborg, the level 10 figure, not on the first saved one.
		Assert.Equal("Cyborg", tower.characterView.nameText.text);
		Assert.True(Locked(tower) && !tower.characterView.modChipButton.uiItem.enabled && tower.libraryButton.enabled);
		EngineHost.Tap(tower.characterView.customizeButton.uiItem);
		EngineHost.Run(0.5f);
		AbilityCustomization custom = tower.characterView.abilityCustomization;
		// The panel's Close button is off while the tutorial runs.
		Assert.True(custom.gameObject.activeInHierarchy && !custom.transform.Find("Close").GetComponent<tk2dUIItem>().enabled);
		Assert.Equal("Drag an ability into another slot to change its strength.@-50,0", Shown());
		// A press and release on the first slot, without moving, counts as the drag that ends the
		// step.
		EngineHost.Press(custom.dropSlots[0].button.uiItem);
		EngineHost.Release();
		EngineHost.Frame();
		Assert.True(Unlocked(tower) && tower.characterView.modChipButton.uiItem.enabled && custom.transform.Find("Close").GetComponent<tk2dUIItem>().enabled);
		Assert.Equal(1, PlayerPrefs.GetInt("TutorialStepDone_Customize Abilities"));
	}

	[Fact]
	public void AbilityCustomization_MovedAbilitiesShowTheirLinesUpOrDownALockedEmptySlotTakesNoneAndResetPutsThemBack()
	{
		TitanTowerController tower = Tower(Cyborg10);
		EngineHost.Tap(tower.toyboxButton);
		EngineHost.Tap(tower.characterView.customizeButton.uiItem);
		AbilityCustomization custom = tower.characterView.abilityCustomization;
		AbilityCustomizationDropSlot[] slots = custom.dropSlots;
		// Six slots, with only the last one locked.
		Assert.Equal(new[] { false, false, false, false, false, true }, slots.Select(s => s.isLocked));
		Assert.Equal("Poison", slots[2].button.abilityData.statusEffect.ToString());
		AbilityCustomizationAbilityButton dragged = null;
		// DragStarted hands over the button being dragged.
		custom.DragStarted += b => dragged = b;
		EngineHost.Press(slots[2].button.uiItem);
		EngineHost.Move(Screen(slots[4]));
		// While over slot 4, that slot is highlighted and the dragged button follows the pointer.
		Assert.True(slots[4].isHighlighted && !slots[2].isHighlighted);
		Assert.Equal(Screen(slots[4]), Screen(dragged));
		EngineHost.Release();
		Assert.False(slots[4].isHighlighted);
		// Dropping onto the empty slot 4 moves the button and leaves slot 2 empty. Its lines then
		// show Damage and Stun going up, in green.
		Assert.Null(slots[2].button);
		Assert.Equal(new[] { "Damage <sprite name=\"arrow_up\" tint=1> green", "Stun <sprite name=\"arrow_up\" tint=1> green" }, Lines(slots[4]));
		// Moving slot 3's ability into the now empty slot 2 shows Buff going down, in red. An
		// ability still in its own slot shows no lines.
		Drag(custom, 3, 2);
		Assert.Equal(new[] { "Buff <sprite name=\"arrow_down\" tint=1> red" }, Lines(slots[2]));
		Assert.Empty(Lines(slots[0]));
		// The locked slot 5 refuses the drop: the button keeps position 0 and returns onto slot 0.
		Drag(custom, 0, 5);
		Assert.Equal(0, slots[0].button.position);
		Assert.Equal(Screen(slots[0]), Screen(slots[0].button));
		// Factory reset puts the first four abilities back in slots 0 to 3, empties slot 4 and
		// clears every line.
		EngineHost.Tap(custom.transform.Find("FactoryReset").GetComponent<tk2dUIItem>());
		Assert.Equal(new[] { 0, 1, 2, 3 }, slots.Take(4).Select(s => s.button.position));
		Assert.Null(slots[4].button);
		Assert.Empty(slots.SelectMany(Lines));
	}

	[Fact]
	public void TopMenu_AwardsShowsTheAchievementsExitGoesBackAPageThenToTheCity()
	{
		TitanTowerController tower = Tower(Cyborg10);
		bool city = false;
		// The City scene is registered as a callback that only sets a flag.
		EngineHost.RegisterScene("City", () => city = true);
		EngineHost.Tap(tower.awardsButton);
		Assert.True(UnityEngine.Object.FindObjectOfType<AchievementScreen>().animGroup.activeInHierarchy);
		// The toybox still opens the view while the achievement screen is up.
		EngineHost.Tap(tower.toyboxButton);
		Assert.Equal("Cyborg", tower.characterView.nameText.text);
		// Exit first goes back from the view to the top menu. A second exit loads the city, and
		// two seconds later the tower is gone.
		EngineHost.Tap(tower.exitButton);
		Assert.True(tower.topMenu.activeSelf && !tower.characterView.gameObject.activeSelf);
		EngineHost.Tap(tower.exitButton);
		EngineHost.Run(2f);
		Assert.True(city && TitanTowerController.instance == null);
	}
}
