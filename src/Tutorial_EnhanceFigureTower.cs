/*
 * Runs a scripted coroutine that leads the player from the city into the tower and through
 * enhancing a figure. If it starts in the city, it locks city input, waits for a click on the
 * tower button, and restores input. In the tower it switches off most menus, so that only the toy
 * box, then the combine button, then one portrait and the feed button respond in turn. Every click
 * wait shares one flag and one lambda, subscribed to a single button's OnClick and unsubscribed
 * right after. One pooled bubble serves the city prompt and a second one is re-initialised for
 * every tower prompt. Controls switched off in the tower are switched back on after the last
 * prompt.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Tutorial_EnhanceFigureTower : Tutorial
{

	[Space]
	public Vector3 cityTowerBtnBubblePositionOffset;
	/// <summary>
	/// Offset added to the toy box button's backing sprite position, before it is mapped into the
	/// bubble camera.
	/// </summary>
	public Vector3 mainMenuBubblePositionOffset;
	/// <summary>
	/// Offset added to the silkie animator's position for each bubble aimed at it. Unlike the other
	/// two offsets, it is added with no camera conversion.
	/// </summary>
	public Vector3 silkieBubblePositionOffset;
	/// <summary>
	/// Pointing hand currently shown by ShowArrow, or null. RemoveArrow returns it to the pool and
	/// clears this field.
	/// </summary>
	private TutorialHands activeArrow;

	/// <summary>
	/// A single step covers the whole sequence in PlayTutorial.
	/// </summary>
	private TutorialStep[] _tutorialSteps = new TutorialStep[]
	{
        new TutorialStep("Enhance Fig Tower")
	};

	public override TutorialStep[] tutorialSteps
	{
		get
		{
			return _tutorialSteps;
		}
		set
		{
			_tutorialSteps = value;
		}
	}

	/// <summary>
	/// True when the city is idle or the tower is already loaded, and in either case only if
	/// HasCharacterAtLevel(5) holds.
	/// </summary>
	public override bool isGameStateValid
	{
		get
		{
			// Idle means no title screen, dialogue, mission scroller, pause screen, cinema bars or
			// rewards, and the city character accepts input. The first check short-circuits, so
			// with no city controller no city member is read and the result rests on the tower
			// test.
			bool isCityIdle = CityController.instance != null && !TitleScreenController.instance.titleScreenActive && (DialogueTree.instance == null || !DialogueTree.instance.gameObject.activeInHierarchy) && 
					!CityController.instance.communicator.MissionScrollerActive() && !CityController.instance.pauseScreen.gameObject.activeSelf && !GameUI.instance.showingCinemaBars && !CityReward.instance.showingRewards && CityController.instance.cityCharacter.AllowInput;
			return (isCityIdle || TitanTowerController.instance != null) && Player.instance.HasCharacterAtLevel(5);
		}
	}

	public override IEnumerator PlayTutorial(int stepIndex)
	{
		bool continueSequence;
		// Each click wait sets continueSequence to false, subscribes this lambda to one button's
		// OnClick, polls every frame and then unsubscribes, so later clicks on that button no
		// longer set the flag.
		System.Action continueSequenceAction = () => { continueSequence = true; };
		PopUpBubble popUpBubble;
		Camera popupCamera;
		Vector3 popUpTargetPos;

		// The city part runs only when the coroutine starts in the city with no tower loaded.
		// Otherwise it goes straight to the WaitUntil for the tower controller.
		if (CityController.instance != null && TitanTowerController.instance == null)
		{
			CityController cityController = CityController.instance;

			//Disable input
			cityController.cityCharacter.AllowInput = false;
			cityController.PreventManualWayPoint(true);
			cityController.communicator.pauseTime = true;
			cityController.cityCharacter.StopMove();
			cityController.pinchZoomer.allowPinchZoom = false;
			cityController.pinchZoomer.allowPan = false;
			cityController.pinchZoomer.allowDoubleClickZoomIn = false;
			cityController.magnifyingGlassObj.GetComponent<BoxCollider2D>().enabled = false;
			GameUI.instance.HideMySquad();
			GameUI.instance.HideAllLandmarksBut(null);
			GameUI.instance.communicator.SetActive(false);
			GameUI.instance.pauseButton.SetActive(false);
			PauseManager.instance.isEnabled = false;

			// The layer is set before the bubble's rendering camera is looked up two lines below.
			popUpBubble = ObjectPool.GetObjectFromResource<PopUpBubble>("Prefabs/GUI/PopUpBubble", Vector3.zero);
			popUpBubble.SetLayer(LayerMask.NameToLayer("UI"));
			Camera titanTowerBtnCamera = CityController.instance.titanTowerBtnObj.GetCameraRenderingObject();
			popupCamera = popUpBubble.gameObject.GetCameraRenderingObject();
			// GetWorldPositionInCamera maps the offset button position from the button's camera
			// into the bubble's camera.
			popUpTargetPos = CameraUtility.GetWorldPositionInCamera(CityController.instance.titanTowerBtnObj.transform.position + cityTowerBtnBubblePositionOffset, titanTowerBtnCamera, popupCamera);
			popUpBubble.Init(Language.Get("TUTORIAL_SHORTCUTTOWER", "TUTORIALS"), popUpTargetPos, GUICamera.instance.camera, PopUpBubble.BubbleType.UpsideDown, true, false);

			// The tower button stays unclickable while the bubble plays its intro, and is enabled
			// only after WaitUntilIntroComplete.
			tk2dUIItem towerBtnUIItem = CityController.instance.titanTowerBtnObj.GetComponent<tk2dUIItem>();
			towerBtnUIItem.enabled = false;

			yield return popUpBubble.WaitUntilIntroComplete();

			//Allow Tower Entrance
			towerBtnUIItem.enabled = true;
			continueSequence = false;
			towerBtnUIItem.OnClick += continueSequenceAction;
			while (!continueSequence) yield return null;
			towerBtnUIItem.OnClick -= continueSequenceAction;

			// The outro is not awaited, so input is restored while it plays.
			popUpBubble.OutroBubble();

			//Re-enable input
			PauseManager.instance.isEnabled = true;
			cityController.cityCharacter.AllowInput = true;
			cityController.PreventManualWayPoint(false);
			cityController.communicator.pauseTime = false;
			cityController.pinchZoomer.allowPinchZoom = true;
			cityController.pinchZoomer.allowPan = true;
			cityController.pinchZoomer.allowDoubleClickZoomIn = true;
			cityController.magnifyingGlassObj.GetComponent<BoxCollider2D>().enabled = true;
			GameUI.instance.ShowMySquad();
			GameUI.instance.ShowAllLandmarks();
			GameUI.instance.communicator.SetActive(true);
			GameUI.instance.pauseButton.SetActive(true);
		}

		// Both paths reach this point, and it waits frame by frame until a tower controller
		// exists.
		yield return new WaitUntil(() => TitanTowerController.instance != null);
        TitanTowerController towerController = TitanTowerController.instance;
		// First make sure we're in TopMenu, or else buttons will not be on yet
		while (towerController.CurPage != "topMenu") yield return null;
		Color gray = Color.gray;

		//Disable tower controls
		towerController.exitButton.enabled = false;
		// The exit button is greyed by tinting its child sprite. This reference and leftNavSprite
		// and rightNavSprite are kept so the same sprites can be set back to white at the end.
		tk2dSprite exitSprite = towerController.exitButton.GetComponentInChildren<tk2dSprite>();
		exitSprite.color = gray;
		TowerMainMenuButton accessoryBtn = towerController.accessoriesButton.GetComponent<TowerMainMenuButton>();
		accessoryBtn.SetButtonEnabled(false);
		TowerMainMenuButton libraryBtn = towerController.libraryButton.GetComponent<TowerMainMenuButton>();
		libraryBtn.SetButtonEnabled(false);
		TowerMainMenuButton awardsBtn = towerController.awardsButton.GetComponent<TowerMainMenuButton>();
		awardsBtn.SetButtonEnabled(false);
		// The riddler shop button is hidden instead of disabled, and is shown again at the end.
		towerController.riddlerShopButton.gameObject.SetActive(false);
		// The toy box is the one top-menu button left untouched. Its backing sprite anchors the
		// intro bubble.
		TowerMainMenuButton toyBoxBtn = towerController.toyboxButton.GetComponent<TowerMainMenuButton>();

		//Show Intro Bubble
		Camera toyBoxBtnCamera = toyBoxBtn.backingSprite.gameObject.GetCameraRenderingObject();
		// A fresh pooled bubble for the tower. Every later prompt reuses this instance by calling
		// Init again with new text and target.
		popUpBubble = ObjectPool.GetObjectFromResource<PopUpBubble>("Prefabs/GUI/PopUpBubble", Vector3.zero);
		popUpBubble.SetLayer(LayerMask.NameToLayer("UI4"));
		// The camera is looked up again after the layer change to UI4. It is kept for mapping the
		// enhance button's position below.
		popupCamera = popUpBubble.gameObject.GetCameraRenderingObject();
		popUpTargetPos = CameraUtility.GetWorldPositionInCamera(toyBoxBtn.backingSprite.transform.position + mainMenuBubblePositionOffset, toyBoxBtnCamera, popupCamera);
		popUpBubble.Init(Language.Get("TUTORIAL_MANAGEFIGS", "TUTORIALS"), popUpTargetPos, GUICamera.instance.camera, PopUpBubble.BubbleType.UpsideDown, false, false);

		//Enable Only Toy Box
		while (towerController.topMenuAnimator.IsPlaying()) yield return null;
		continueSequence = false;
		towerController.toyboxButton.OnClick += continueSequenceAction;
		while (!continueSequence) yield return null;
		towerController.toyboxButton.OnClick -= continueSequenceAction;
		Debug.Log("ToyBox Button Clicked"); 
		// The other menu buttons are re-enabled once the toy box is clicked, because the coroutine
		// now opens the character view itself.
		accessoryBtn.SetButtonEnabled(true);
		libraryBtn.SetButtonEnabled(true);
		awardsBtn.SetButtonEnabled(true);
		popUpBubble.OutroBubble();

		//Need a character of level 5 or higher
		Character enhanceCharacter = Player.instance.characters.Find(character => character.level >= 5 );

		//Setup Figure to Use and Switch To Character View
		CharacterView characterView = towerController.characterView;
		characterView.Init(enhanceCharacter, Player.instance.characters, Player.instance);
		towerController.ShowPage("characterView", false);

		//Disable CharacterView Controls
		characterView.modChipButton.SetEnabled(false);
		characterView.customizeButton.SetEnabled(false);
		characterView.leftNavButton.enabled = false;
		tk2dSprite leftNavSprite = characterView.leftNavButton.GetComponentInChildren<tk2dSprite>();
		leftNavSprite.color = gray;
		characterView.rightNavButton.enabled = false;
		tk2dSprite rightNavSprite = characterView.rightNavButton.GetComponentInChildren<tk2dSprite>();
		rightNavSprite.color = gray;
		characterView.equipButton.enabled = false;
		characterView.equipArrowSprite.color = gray;
		characterView.equipText.color = gray;
		characterView.favoriteButton.toggleButton.uiItem.enabled = false;
		characterView.repaintButton.enabled = false;
		characterView.scrapButton.enabled = false;
		characterView.viewInLibraryButton.enabled = false;
		characterView.attackStat.uiItem.enabled = false;
		characterView.dodgeStat.uiItem.enabled = false;
		characterView.healthStat.uiItem.enabled = false;
		characterView.luckStat.uiItem.enabled = false;
		characterView.abilities.SetInteractive(false);
		characterView.modChipSlot.uiItem.enabled = false;
		characterView.classIconButton.enabled = false;
		towerController.mySquad.SetInteractive(false);

		// Waits for the toy box bubble's outro and then one more frame before the same bubble is
		// initialised at the enhance button.
		yield return popUpBubble.WaitUntilOutroComplete();
		yield return null;
		
		//Highlight Enhance Button
		Camera enhanceBtnCamera = characterView.combineButton.gameObject.GetCameraRenderingObject();
		// Maps from the enhance button's camera into popupCamera, which is still the camera found
		// for the tower bubble.
		popUpTargetPos = CameraUtility.GetWorldPositionInCamera(characterView.combineButton.transform.position, enhanceBtnCamera, popupCamera);
		popUpBubble.Init(Language.Get("TUTORIAL_ENHANCE1", "TUTORIALS"), popUpTargetPos, GUICamera.instance.camera, PopUpBubble.BubbleType.None, false, true);

		continueSequence = false;
		characterView.combineButton.uiItem.OnClick += continueSequenceAction;
		while (!continueSequence) yield return null;
		characterView.combineButton.uiItem.OnClick -= continueSequenceAction;
		popUpBubble.OutroBubble();

		yield return popUpBubble.WaitUntilOutroComplete();

		//Disable Sequence UI
		CombineScreen combineScreen = towerController.combineScreen;
		combineScreen.pageController.dragEnabled = false;
		combineScreen.pageController.dragNavigationEnabled = false;
		combineScreen.pageController.dotNavigationEnabled = false;
		combineScreen.pageController.portraitSelectionEnabled = false;
		combineScreen.silkieButton.enabled = false;

		//Get Model Viewer Position
		Vector3 modelScrPos = towerController.modelViewerCamera.camera.WorldToScreenPoint(towerController.modelViewer.transform.position);
		Vector3 worldPos = GUICamera.instance.camera.ScreenToWorldPoint(modelScrPos);

		//Show Model Viewer Intro Bubble
		popUpTargetPos = worldPos;
		popUpBubble.Init(Language.Get("TUTORIAL_ENHANCE2B", "TUTORIALS"), popUpTargetPos, GUICamera.instance.camera, PopUpBubble.BubbleType.UpsideDown, false, true);
		yield return popUpBubble.WaitUntilIntroComplete();
		// After the tap, the next Init replaces the text and target of the visible bubble without
		// an outro in between.
		yield return new WaitForTap();

		popUpTargetPos = combineScreen.silkieAnimator.transform.position + silkieBubblePositionOffset;
		popUpBubble.Init(Language.Get("TUTORIAL_ENHANCE2", "TUTORIALS"), popUpTargetPos, GUICamera.instance.camera, PopUpBubble.BubbleType.UpsideDown, true, true);
		yield return popUpBubble.WaitUntilIntroComplete();
		yield return new WaitForTap();

		popUpBubble.OutroBubble();

		//Silkie
		Player.instance.AddCharacter(GameManager.instance.characterDatabase.GetCharacter(0), 1);
		Character testFigure = Player.instance.characters.GetLastItem();

		//Reset Figures in Page Controller for Easier Navigation

		List<Character> characters = new List<Character>(combineScreen.pageController.filteredCharacters);
		characters.Remove(testFigure);
		characters.Insert(0, testFigure);
		combineScreen.pageController.SetList(characters, PageController.ViewMode.Single, false, false);
		combineScreen.pageController.portraitSelectionEnabled = true;
		Page page = combineScreen.pageController.GetPageWithCharacter(testFigure);
		// len is kept and reused at the end to re-enable the same portraits, so the page must keep
		// its item count until then.
		int len = page.items.Count;
        for (int i = 0; i < len; i++)
        {
			// Every other portrait on that page is made unclickable, so only the new figure can be
			// chosen.
			if (page.items[i].character != testFigure) { page.items[i].uiItem.enabled = false; }
		}
		
		//Show Enhance Intro Bubble
		CharacterSelectPortrait portrait = page.items.Find(x => x.character == testFigure);
		popUpTargetPos = portrait.transform.position;
		popUpBubble.Init(Language.Get("TUTORIAL_ENHANCE3", "TUTORIALS"), popUpTargetPos, GUICamera.instance.camera, PopUpBubble.BubbleType.None, false, true);
		while(combineScreen.childCombineCharacter == null) yield return null;
		popUpBubble.OutroBubble();
		
		// The arrow points up at the feed button. The offset of (0, -15) is added in the arrow
		// camera's world units, so the arrow is placed 15 units below the button's mapped
		// position.
		ShowArrow(combineScreen.feedButton.transform, TutorialArrowDirection.Up, new Vector3(0f, -15f));
		continueSequence = false;
		combineScreen.feedButton.OnClick += continueSequenceAction;
		// Same flag pattern as the other click waits, here with WaitUntil instead of a polling
		// loop.
		yield return new WaitUntil(()=> continueSequence);
		combineScreen.feedButton.OnClick -= continueSequenceAction;
		RemoveArrow();
		while (!combineScreen.backButton.enabled) yield return null;
		combineScreen.backButton.enabled = false;
		combineScreen.pageController.dotNavigationEnabled = false;
		combineScreen.pageController.dragEnabled = false;
		combineScreen.pageController.dragNavigationEnabled = false;
		combineScreen.pageController.portraitSelectionEnabled = false;
		combineScreen.EnableSortButtons(false);
		combineScreen.slotCharButton.enabled = false;


		yield return new WaitUntil(() => combineScreen.IsCurrentShininessAtTarget());
		popUpTargetPos = combineScreen.currentShininess.transform.position;
		popUpBubble.Init(Language.Get("TUTORIAL_ENHANCE4", "TUTORIALS"), popUpTargetPos, GUICamera.instance.camera, PopUpBubble.BubbleType.None, false, true);
		yield return popUpBubble.WaitUntilIntroComplete();
		yield return new WaitForTap();

		// The silkie button is enabled only while silkieCheatSheet appears and is closed again.
		// The coroutine waits for it to become non-null, then null, before disabling the button.
		combineScreen.silkieButton.enabled = true;
		popUpTargetPos = combineScreen.silkieAnimator.transform.position + silkieBubblePositionOffset;
		popUpBubble.Init(Language.Get("TUTORIAL_ENHANCE5", "TUTORIALS"), popUpTargetPos, GUICamera.instance.camera, PopUpBubble.BubbleType.UpsideDown, true, true);
		while (combineScreen.silkieCheatSheet == null) yield return null;
		yield return popUpBubble.WaitUntilIntroComplete();
		// The outro starts while the cheat sheet is still open.
		popUpBubble.OutroBubble();
		while (combineScreen.silkieCheatSheet != null) yield return null;
		combineScreen.silkieButton.enabled = false;

		popUpTargetPos = combineScreen.silkieAnimator.transform.position + silkieBubblePositionOffset;
		popUpBubble.Init(Language.Get("TUTORIAL_ENHANCE6B", "TUTORIALS"), popUpTargetPos, GUICamera.instance.camera, PopUpBubble.BubbleType.UpsideDown, true, true);
		yield return popUpBubble.WaitUntilIntroComplete();
		yield return new WaitForTap();

		popUpTargetPos = combineScreen.silkieAnimator.transform.position + silkieBubblePositionOffset;
		popUpBubble.Init(Language.Get("TUTORIAL_ENHANCE8", "TUTORIALS"), popUpTargetPos, GUICamera.instance.camera, PopUpBubble.BubbleType.UpsideDown, true, true);
		yield return popUpBubble.WaitUntilIntroComplete();
		yield return new WaitForTap();

		popUpBubble.OutroBubble();

		// Re-enables every portrait on the page, including the new figure's, using the count taken
		// before the earlier loop.
		for (int i = 0; i < len; i++)
		{
			page.items[i].uiItem.enabled = true;
		}

		//Re-enable FIgures View UI
		combineScreen.silkieButton.enabled = true;
		combineScreen.showWarning = true;
		combineScreen.backButton.enabled = true;
		combineScreen.EnableSortButtons(true);
		combineScreen.slotCharButton.enabled = true;
		combineScreen.pageController.dragEnabled = true;
		combineScreen.pageController.dragNavigationEnabled = true;
		combineScreen.pageController.dotNavigationEnabled = true;
		combineScreen.pageController.portraitSelectionEnabled = true;

		//Enable Tower UI
		Color white = Color.white;
		towerController.exitButton.enabled = true;
		// Restores the sprites tinted gray earlier, using the same references.
		exitSprite.color = white;
		towerController.riddlerShopButton.gameObject.SetActive(true);
		characterView.modChipButton.SetEnabled(true);
		characterView.customizeButton.SetEnabled(true);
		characterView.leftNavButton.enabled = true;
		leftNavSprite.color = white;
		characterView.rightNavButton.enabled = true;
		rightNavSprite.color = white;
		characterView.equipButton.enabled = true;
		characterView.equipArrowSprite.color = white;
		characterView.equipText.color = white;
		characterView.favoriteButton.toggleButton.uiItem.enabled = true;
		characterView.repaintButton.enabled = true;
		characterView.scrapButton.enabled = true;
		characterView.viewInLibraryButton.enabled = true;
		characterView.attackStat.uiItem.enabled = true;
		characterView.dodgeStat.uiItem.enabled = true;
		characterView.healthStat.uiItem.enabled = true;
		characterView.luckStat.uiItem.enabled = true;
		characterView.abilities.SetInteractive(true);
		characterView.modChipSlot.uiItem.enabled = true;
		characterView.classIconButton.enabled = true;
		towerController.mySquad.SetInteractive(true);
	}

	public override void CleanUp()
	{
	}

	/// <summary>
	/// Removes any earlier arrow first, so activeArrow holds at most one. It then moves the target
	/// position from screen space in the target's tk2d screen camera to world space in the arrow's
	/// camera, and adds the offset there.
	/// </summary>
	void ShowArrow(Transform target, TutorialArrowDirection direction, Vector3 offset)
	{
		Debug.Log("Show Arrow...");
		RemoveArrow();

		activeArrow = ObjectPool.GetObjectFromResource<TutorialHands>("Prefabs/GUI/Tutorial/Tutorial_Hands_Battle", Vector3.zero);
		// The layer is set on the arrow and all its children before the arrow's rendering camera
		// is looked up.
		activeArrow.gameObject.SetLayerRecursively(LayerMask.NameToLayer("UI3"));

		//Transform Target Position to Screen Position
		tk2dCamera targetCamera = target.gameObject.GetCameraRenderingObject().GetComponent<tk2dCamera>();
		tk2dCamera arrowCamera = activeArrow.gameObject.GetCameraRenderingObject().GetComponent<tk2dCamera>();

		Vector3 targetScrPos = targetCamera.ScreenCamera.WorldToScreenPoint(target.position);
		Vector3 pos = arrowCamera.ScreenCamera.ScreenToWorldPoint(targetScrPos);
		Vector3 finalPos = pos + offset;

		activeArrow.ShowArrow(finalPos, direction);
	}

	/// <summary>
	/// Does nothing when no arrow is shown, which lets ShowArrow call it before every new arrow.
	/// </summary>
	void RemoveArrow()
	{
		Debug.Log("Remove Arrow...");
		if (activeArrow != null)
		{
			ObjectPool.PoolObject(activeArrow.gameObject);
			activeArrow = null;
		}
	}
}
