/*
 * Tests of the tower's accessory list and combine screens, both alone and under the tutorials that
 * lead through them. Start writes a save and the done tutorial steps to PlayerPrefs, then reaches
 * the tower either directly or through the city that TutorialTests.BuildCity builds. Each test
 * then drives the tower with taps, swipes and timed runs on EngineHost. Shown reads whichever
 * PopUpBubble is up as its text plus its rounded position, so one string checks both what a
 * tutorial says and where it points. Dispose fails any test that leaves entries in
 * EngineHost.Exceptions.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The tower's accessory and combine screens and their tutorials.
public class TowerAccessoryTests : IDisposable
{
	public void Dispose() { Assert.Empty(EngineHost.Exceptions); }

	/// <summary>
	/// Save entries for single figures, by uid and level; tests join them with commas into the
	/// characters array.
	/// </summary>
	const string Beastboy5 = "{\"_uid\":1,\"_level\":5}", Cyborg2 = "{\"_uid\":4,\"_level\":2}";
	/// <summary>
	/// Start marks every one of these steps done except the one under test, so no other tutorial
	/// can take the screen first.
	/// </summary>
	static readonly string[] Steps = { "Enhance Figure City Step", "Equip New ModChip", "Mod Chip Tower Equip", "Customize Abilities", "Accessory Tower Equip", "Enhance Fig Tower",
		"Accessory PreBattle Equip and Usage", "Accessory Battle How to Charge", "Accessory Battle Use At 100%" };

	// The save (three accessories, Smoke Bomb on; the figures), the other steps done, the city of the tutorial tests or the
	// tower past its intro; the tutorial manager when a tutorial plays (fourStep: just Tutorial_AccessoryEquip).
	static TitanTowerController Start(string figures, string tutorial = null, bool city = false, bool fourStep = false)
	{
		EngineHost.Reset();
		// activeAccessories lists one of the three items; the tests without a tutorial see it as
		// SmokeBomb, already equipped.
		PlayerPrefs.SetString("Player", "{\"characters\":[" + figures + "],\"items\":[{\"itemUID\":400,\"count\":1},{\"itemUID\":401,\"count\":1},{\"itemUID\":402,\"count\":1}],\"activeAccessories\":[401]}");
		foreach (string step in Steps.Where(s => s != tutorial)) PlayerPrefs.SetInt("TutorialStepDone_" + step, 1);
		// BuildCity is private to TutorialTests, so it is reached by reflection. Its argument
		// closes the title screen except in the four-step case, which must swap the tutorial list
		// while the title is still up.
		var c = city ? (CityController)typeof(TutorialTests).GetMethod("BuildCity", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { !fourStep }) : null;
		// Follows BuildCity, which registers a bare "Tower" object under the same name; the tests
		// here need the real tower prefab.
		EngineHost.RegisterScene("TitanTower", () => UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/Tower/TitanTower")));
		if (city)
		{
			if (fourStep)
			{
				// While the title is up, the four-step tutorial must show nothing; closing the
				// title lets it start.
				FourStep();
				EngineHost.Run(1f);
				Assert.Null(Shown());
				EngineHost.Tap(GameObject.Find("StartButton").GetComponent<tk2dUIItem>());
			}
			EngineHost.Run(1f);
			// The city tutorial that points at the tower must be showing, with the walking
			// character's input taken.
			Assert.True(!c.cityCharacter.AllowInput && Shown() != null);
			EngineHost.Tap(c.titanTowerBtnObj.GetComponent<tk2dUIItem>());
			// Tapping the tower button gives input back before the load.
			Assert.True(c.cityCharacter.AllowInput);
			// Two seconds let the load finish, so TitanTowerController.instance is the new tower.
			EngineHost.Run(2f);
			return TitanTowerController.instance;
		}
		// Without the city, these persistent objects would be missing, so they are made before the
		// tower scene loads.
		new GameObject("GameManager").AddComponent<GameManager>();
		new GameObject("Player").AddComponent<Player>();
		EngineHost.LoadScene("TitanTower");
		// One second carries the top menu past its intro.
		EngineHost.Run(1f);
		// The tutorial manager arrives only after the tower has loaded. In the four-step case its
		// list is swapped in the same frame, before the run.
		if (tutorial != null) { new GameObject("Tutorials").AddComponent<TutorialManager>(); if (fourStep) FourStep(); EngineHost.Run(1f); }
		return TitanTowerController.instance;
	}

	/// <summary>
	/// Makes Tutorial_AccessoryEquip the manager's only tutorial, with its main-menu bubble 40
	/// units below its anchor. TutorialManager.instance must already exist.
	/// </summary>
	static void FourStep()
	{
		var t = ScriptableObject.CreateInstance<Tutorial_AccessoryEquip>();
		EngineHost.SetField(t, "mainMenuBubblePositionOffset", new Vector3(0f, -40f, 0f));
		EngineHost.SetField(TutorialManager.instance, "_tutorials", new System.Collections.Generic.List<Tutorial> { t });
	}

	/// <summary>
	/// Returns null when no bubble is up. Otherwise it returns the bubble's text passed through
	/// Language.Get, then "@" and the position rounded to whole units, e.g. "Tap here to see your
	/// accessories.@-100,-40".
	/// </summary>
	static string Shown()
	{
		PopUpBubble b = UnityEngine.Object.FindObjectOfType<PopUpBubble>();
		return b != null && b.IsShowing ? Language.Get(b.GetComponentInChildren<TMPro.TextMeshPro>().text, "") + "@" + Mathf.Round(b.transform.position.x) + "," + Mathf.Round(b.transform.position.y) : null;
	}

	/// <summary>
	/// Presses the area, drags the pointer to screen point (0, 384) and lets go; the page
	/// controller takes this as a page swipe when paging is allowed.
	/// </summary>
	static void Swipe(tk2dUIItem area) { EngineHost.Press(area); EngineHost.Move(new Vector2(0f, 384f)); EngineHost.Release(); }
	static string[] Equipped() { return Player.instance.activeAccessories.Select(a => a.name).ToArray(); }
	static string Sprite(Component c) { return c.GetComponent<tk2dSprite>().CurrentSprite.name; }

	/// <summary>
	/// The rows cover the tower alone, the city with a late and with an early equip tap, and the
	/// four-step form from the city and from the tower alone.
	/// </summary>
	[Theory]
	[InlineData(false, false, false)]
	[InlineData(true, true, false)]
	[InlineData(true, false, false)]
	[InlineData(true, false, true)]
	[InlineData(false, true, true)]
	public void AccessoryTowerEquip_AndStep0OfAccessoryEquip_LeadToTheAccessoriesTheFirstPortraitAndEquipThenUnlock(bool fromCity, bool lateTap, bool fourStep)
	{
		TitanTowerController tower = Start(Beastboy5, "Accessory Tower Equip", fromCity, fourStep);
		// Arriving from the city needs one more second before the first bubble is up.
		if (fromCity) EngineHost.Run(1f);
		Assert.Equal("Tap here to see your accessories.@-100,-40", Shown());
		Assert.True(!tower.exitButton.enabled && !tower.toyboxButton.enabled && !tower.awardsButton.enabled && !tower.riddlerShopButton.gameObject.activeSelf);
		// While the tutorial runs, no accessory shows as equipped, though the save holds one
		// active.
		Assert.Empty(Equipped());
		EngineHost.Tap(tower.accessoriesButton);
		EngineHost.Frame();
		AccessoryPageController pages = tower.accessorySelect.accessoryPageController;
		// Opening the list gives back the toybox button and greys the equip bar until an accessory
		// is open.
		Assert.True(tower.toyboxButton.enabled && tower.accessoryEquipBar.backgroundSprite.color == Color.gray);
		Assert.Equal(new[] { "Boomtube", "SmokeBomb" }, pages.pages[0].items.Select(p => Sprite(p)));
		Assert.Equal("Tap an accessory to look at it.@-300,0", Shown());
		// The swipe is ignored while the tutorial runs, so the list stays on its first page.
		Swipe(pages.uiItem);
		Assert.Equal(0, pages.pageIndex);
		EngineHost.Tap(pages.pages[0].items[0].uiItem);
		EngineHost.Frame();
		Assert.True(tower.CurPage == "accessoriesView" && tower.accessoryEquipBar.backgroundSprite.color == Color.white);
		Assert.Equal("Tap here to equip it.@300,-150", Shown());
		// In the late case the bubble has already hidden after 1.6 s, yet the equip tap still
		// completes the step.
		if (lateTap) { EngineHost.Run(1.6f); Assert.Null(Shown()); }
		EngineHost.Tap(tower.accessoriesView.equipButton);
		EngineHost.Frame();
		Assert.Equal(new[] { "Boomtube" }, Equipped());
		// Equipping ends the lock: exit is back and white, the shop returns, and the screen goes
		// back to the list.
		Assert.True(tower.exitButton.enabled && tower.exitButton.GetComponent<tk2dSprite>().color == Color.white && tower.riddlerShopButton.gameObject.activeSelf && tower.CurPage == "accessorySelect");
		Assert.Equal("Your equipped accessories show up here.@-300,0", Shown());
		// The last bubble stays up for at least 1.5 s and is gone within one more second; by then
		// the step is saved as done.
		EngineHost.Run(1.5f);
		Assert.NotNull(Shown());
		EngineHost.Run(1f);
		Assert.Null(Shown());
		Assert.Equal(1, PlayerPrefs.GetInt("TutorialStepDone_Accessory Tower Equip"));
		// The list pages again once it opens again.
		EngineHost.Tap(tower.exitButton);
		// 0.6 s lets the screen leave before the accessories button is tapped again.
		EngineHost.Run(0.6f);
		EngineHost.Tap(tower.accessoriesButton);
		Swipe(pages.uiItem);
		Assert.Equal(1, pages.pageIndex);
	}

	[Fact]
	public void AccessoryScreens_ListThePlayersAccessoriesInPagesShowTheTappedOneAndEquipIt()
	{
		TitanTowerController tower = Start(Beastboy5);
		EngineHost.Tap(tower.accessoriesButton);
		AccessoryPageController pages = tower.accessorySelect.accessoryPageController;
		// The three saved accessories fill two pages, two on the first and one on the second.
		Assert.Equal(new[] { 2, 1 }, pages.pages.Select(p => p.items.Count));
		Swipe(pages.uiItem);
		AccessorySelectPortrait jetBoots = pages.pages[1].items[0];
		// After a swipe, only the second page's portraits are active.
		Assert.True(jetBoots.gameObject.activeInHierarchy && !pages.pages[0].items[0].gameObject.activeInHierarchy);
		AccessoryItemDefinition selected = null;
		// The event hands over the tapped accessory's definition.
		pages.AccessorySelected += a => selected = a;
		EngineHost.Tap(jetBoots.uiItem);
		Assert.Equal("JetBoots", selected.name);
		Assert.Equal("JetBoots", Sprite(tower.accessoriesView.transform.Find("Accessory")));
		EngineHost.Tap(tower.accessoriesView.equipButton);
		// JetBoots is added after SmokeBomb, which the save already had active, and it shows in
		// the bar's Slot1.
		Assert.Equal(new[] { "SmokeBomb", "JetBoots" }, Equipped());
		// Equipping returns from the view to the list.
		Assert.True(tower.accessorySelect.gameObject.activeSelf && !tower.accessoriesView.gameObject.activeSelf);
		Assert.Equal("JetBoots", Sprite(tower.accessoryEquipBar.transform.Find("Slot1")));
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void EnhanceFigureTower_LeadsThroughTheCombineScreenFeedingTheGivenFigureAndUnlocksAtTheEnd(bool fromCity)
	{
		// Cyborg is saved first, yet the character view opens on Beast Boy.
		TitanTowerController tower = Start(Cyborg2 + "," + Beastboy5, "Enhance Fig Tower", fromCity);
		CharacterView view = tower.characterView;
		CombineScreen combine = tower.combineScreen;
		Assert.Equal("Tap here to manage your figures.@-300,-40", Shown());
		Assert.True(!tower.exitButton.enabled && !tower.accessoriesButton.enabled);
		EngineHost.Tap(tower.toyboxButton);
		EngineHost.Run(1f);
		Assert.Equal("Beast Boy", view.nameText.text);
		// Until the last bubble, the tower keeps its exits and the view's other controls off.
		Assert.True(!view.leftNavButton.enabled && !view.modChipButton.uiItem.enabled && !view.abilities.uiItems[0].enabled);
		Assert.Equal("Tap here to enhance this figure.@300,-150", Shown());
		EngineHost.Tap(view.combineButton.uiItem);
		EngineHost.Run(1f);
		Assert.Equal("combineScreen", tower.CurPage);
		// The combine screen opens with dragging, portrait picks and the cheat-sheet button off.
		Assert.True(!combine.pageController.dragEnabled && !combine.pageController.portraitSelectionEnabled && !combine.silkieButton.enabled);
		Assert.Equal("This is the figure you are enhancing.@0,-77", Shown());
		// A tap anywhere moves on from a bubble that waits for no button.
		EngineHost.Tap(Vector2.zero);
		EngineHost.Run(1f);
		Assert.Equal("Feeding figures to another figure makes it shinier.@350,90", Shown());
		EngineHost.Tap(Vector2.zero);
		EngineHost.Run(1f);
		// The tutorial appends a figure to the player's list, and that figure is the one to feed.
		// Its page lists it as Robin, ahead of Cyborg.
		Character given = Player.instance.characters.Last();
		Page page = combine.pageController.GetPageWithCharacter(given);
		Assert.Equal(new[] { "Robin", "Cyborg" }, page.items.Select(p => p.nameText.text));
		Assert.Equal("Pick the new figure to feed it.@-350,-250", Shown());
		// Tapping another portrait selects nothing. Only the given figure can be picked, and then
		// the tutorial hands appear.
		EngineHost.Tap(page.items[1].uiItem);
		Assert.Null(combine.childCombineCharacter);
		EngineHost.Tap(page.items[0].uiItem);
		EngineHost.Run(0.5f);
		Assert.True(combine.childCombineCharacter == given && UnityEngine.Object.FindObjectOfType<TutorialHands>() != null);
		EngineHost.Tap(combine.feedButton);
		// Feeding removes the fed figure from the player at once and hides the bubble.
		Assert.True(!Player.instance.characters.Contains(given) && Shown() == null);
		EngineHost.Run(1f);
		// A second later the viewed figure's shininess reads 10, and the back and slot buttons
		// stay off.
		Assert.Equal("10", combine.currentShininess.text);
		Assert.True(!combine.backButton.enabled && !combine.slotCharButton.enabled);
		Assert.Equal("Your figure got shinier!@0,200", Shown());
		EngineHost.Tap(Vector2.zero);
		EngineHost.Run(1f);
		Assert.Equal("Tap here to see how shininess works.@350,90", Shown());
		EngineHost.Tap(combine.silkieButton);
		EngineHost.Run(1f);
		Assert.Null(Shown());
		// Tapping the cheat sheet destroys it, so the field compares equal to null.
		EngineHost.Tap(combine.silkieCheatSheet.GetComponent<tk2dUIItem>());
		Assert.Null(combine.silkieCheatSheet);
		EngineHost.Run(1f);
		Assert.Equal("Shinier figures have better stats.@350,90", Shown());
		EngineHost.Tap(Vector2.zero);
		EngineHost.Run(1f);
		Assert.Equal("Come back to enhance your figures any time.@350,90", Shown());
		EngineHost.Tap(Vector2.zero);
		EngineHost.Run(1f);
		// At the end, every control the tutorial took is given back and the step is saved.
		Assert.True(tower.exitButton.enabled && tower.riddlerShopButton.gameObject.activeSelf && combine.backButton.enabled && combine.silkieButton.enabled && combine.pageController.dragEnabled && page.items[1].uiItem.enabled);
		Assert.True(view.leftNavButton.enabled && view.combineButton.uiItem.enabled && view.modChipButton.uiItem.enabled && view.abilities.uiItems[0].enabled && view.luckStat.uiItem.enabled);
		Assert.Equal(1, PlayerPrefs.GetInt("TutorialStepDone_Enhance Fig Tower"));
	}

	[Fact]
	public void Combining_FeedingAFigureRaisesTheViewedOnesShininessRemovesItAndCountsUp()
	{
		// The third figure, at level 3, is the one shown as Robin.
		TitanTowerController tower = Start(Beastboy5 + "," + Cyborg2 + ",{\"_uid\":0,\"_level\":3}");
		CombineScreen combine = tower.combineScreen;
		EngineHost.Tap(tower.toyboxButton);
		// The combine screen feeds into the figure the view shows, which is Beast Boy.
		EngineHost.Tap(tower.characterView.combineButton.uiItem);
		Page page = combine.pageController.GetPageWithCharacter(Player.instance.characters[2]);
		Assert.Equal(new[] { "Robin", "Cyborg" }, page.items.Select(p => p.nameText.text));
		// With no portrait picked, feed does nothing.
		EngineHost.Tap(combine.feedButton);
		Assert.Equal(3, Player.instance.characters.Count);
		EngineHost.Tap(page.items[0].uiItem);
		EngineHost.Tap(combine.feedButton);
		Character beastboy = Player.instance.characters[0];
		// Feeding Robin raises Beast Boy's shininess to 30 and removes Robin both from the player
		// and from the screen's list.
		Assert.Equal(30, beastboy.shininess);
		Assert.Equal(new[] { "Beast Boy", "Cyborg" }, Player.instance.characters.Select(c => c.characterDefinition.characterName));
		Assert.Equal(new[] { "Cyborg" }, combine.pageController.filteredCharacters.Select(c => c.characterDefinition.characterName));
		// The shown number counts up while back stays off. Two seconds later it has reached the
		// target, back is on, and the new shininess is in the saved JSON.
		Assert.False(combine.IsCurrentShininessAtTarget() || combine.backButton.enabled);
		EngineHost.Run(2f);
		Assert.True(combine.IsCurrentShininessAtTarget() && combine.backButton.enabled);
		Assert.Equal("30", combine.currentShininess.text);
		Assert.Contains("\"_shininess\":30", PlayerPrefs.GetString("Player"));
	}
}
