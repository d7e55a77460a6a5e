/*
 * Walks the player through customizing a character's abilities as a single-step tutorial
 * coroutine. isGameStateValid lets it start either in the city with nothing else on screen or once
 * the tower is loaded, but in both cases only when HasCharacterAtLevel(10) holds. PlayTutorial
 * locks the surrounding controls and points a pooled pop-up bubble at one button at a time. It
 * then waits on a shared continueSequence flag that a click or drag handler sets, and each handler
 * is removed as soon as its wait ends. The controls locked along the way are unlocked again near
 * the end, and CleanUp does nothing.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Tutorial_AbilityCustomization : Tutorial{

	/// <summary>
	/// The single step is built in code here, and NonSerialized keeps this array out of Unity
	/// serialization.
	/// </summary>
	[NonSerialized]
	private TutorialStep[] _tutorialSteps = new TutorialStep[]{
		new TutorialStep( "Customize Abilities"),
	};

    public override TutorialStep[] tutorialSteps{
        get{
            return _tutorialSteps;
        }

        set {
            _tutorialSteps = value;
        }
    }

    [Space]
    public Vector3 cityTowerBtnBubblePositionOffset;
    /// <summary>
    /// Added to the toybox button's backing sprite position before that point is converted from the
    /// button's camera to the bubble's camera.
    /// </summary>
    public Vector3 mainMenuBubblePositionOffset;
    #region implemented abstract members of Tutorial

    public override bool isGameStateValid{
        get {
			// The city branch needs the city loaded with no title screen, dialogue tree, mission
			// scroller, pause screen, cinema bars or rewards showing, and with character input
			// allowed. The tower branch only needs a TitanTowerController. Either branch must also
			// pass HasCharacterAtLevel(10). When CityController.instance is null, &&
			// short-circuits, so TitleScreenController is never read.
			return ((CityController.instance != null && !TitleScreenController.instance.titleScreenActive && (DialogueTree.instance == null || !DialogueTree.instance.gameObject.activeInHierarchy) &&
                !CityController.instance.communicator.MissionScrollerActive() && !CityController.instance.pauseScreen.gameObject.activeSelf &&
                !GameUI.instance.showingCinemaBars && !CityReward.instance.showingRewards && CityController.instance.cityCharacter.AllowInput) || TitanTowerController.instance != null) && Player.instance.HasCharacterAtLevel(10);
        }
    }

    public override IEnumerator PlayTutorial(int stepIndex){
        // Captured by continueSequenceAction and later by customizeContinueSequence. Each wait
        // sets it to false, subscribes a handler, yields one frame at a time until the handler
        // sets it, then unsubscribes. Resetting it before each wait keeps an earlier click from
        // skipping the next step.
        bool continueSequence;
        Action continueSequenceAction = delegate() {
            continueSequence = true;
        };

        Vector3 popUpTargetPos;

        // This block runs only when starting from the city. If the tower is already open, the
        // tutorial begins at the toybox step.
        if (CityController.instance != null && TitanTowerController.instance == null) {
            //initialize in proper position
            CityController.instance.cityCharacter.AllowInput = false;
            CityController.instance.PreventManualWayPoint(true);
            CityController.instance.communicator.pauseTime = true;
            CityController.instance.cityCharacter.StopMove();
            CityController.instance.pinchZoomer.allowPinchZoom = false;
            CityController.instance.pinchZoomer.allowPan = false;
            CityController.instance.pinchZoomer.allowDoubleClickZoomIn = false;
            CityController.instance.magnifyingGlassObj.GetComponent<BoxCollider2D>().enabled = false;
            GameUI.instance.HideMySquad();
            GameUI.instance.HideAllLandmarksBut();
            GameUI.instance.communicator.SetActive(false);
            GameUI.instance.pauseButton.SetActive(false);
            PauseManager.instance.isEnabled = false;
            
            PopUpBubble popUpBubble = ObjectPool.GetObjectFromResource<PopUpBubble>("Prefabs/GUI/PopUpBubble");
            popUpBubble.SetLayer(LayerMask.NameToLayer("UI"));
            // Target for the first bubble is the city tower button, the only control the player is
            // meant to press here.
            popUpTargetPos = CityController.instance.titanTowerBtnObj.transform.position + cityTowerBtnBubblePositionOffset;
            popUpBubble.Init(Language.Get("TUTORIAL_CUSTOMIZE1", "TUTORIALS"), popUpTargetPos, GUICamera.instance.camera, PopUpBubble.BubbleType.UpsideDown, true);

            tk2dUIItem towerBtnUIItem = CityController.instance.titanTowerBtnObj.GetComponent<tk2dUIItem>();
            continueSequence = false;
            towerBtnUIItem.OnClick += continueSequenceAction;

            while(!continueSequence){
                yield return null;
            }
            // Unsubscribed straight after the click so later clicks on the tower button no longer
            // touch the flag.
            towerBtnUIItem.OnClick -= continueSequenceAction;

            //finish initialization in proper position
            CityController.instance.cityCharacter.AllowInput = true;
            CityController.instance.PreventManualWayPoint(false);
            CityController.instance.communicator.pauseTime = false;
            CityController.instance.pinchZoomer.allowPinchZoom = true;
            CityController.instance.pinchZoomer.allowPan = true;
            CityController.instance.pinchZoomer.allowDoubleClickZoomIn = true;
            CityController.instance.magnifyingGlassObj.GetComponent<BoxCollider2D>().enabled = true;
            GameUI.instance.ShowMySquad();
            GameUI.instance.ShowAllLandmarks();
            GameUI.instance.communicator.SetActive(true);
            GameUI.instance.pauseButton.SetActive(true);
            PauseManager.instance.isEnabled = true;

            // Tower objects are read right after this loop, so it waits until a
            // TitanTowerController exists and LoadingScreenCover.allowInit is true.
            while(TitanTowerController.instance == null || !LoadingScreenCover.allowInit){
                yield return null;
            }

        }

        // Both entry paths continue from here with the same tower controller reference.
        TitanTowerController towerController = TitanTowerController.instance;

        // Gray tints the locked buttons and white restores them at the end.
        Color gray = Color.gray;
        Color white = Color.white;

        // Exit and the other menu buttons are locked so the toybox is the only choice.
        // Accessories, library and awards come back after the toybox click, exit and the riddler
        // shop button at the end.
        towerController.exitButton.enabled = false;
        // The exit button's child sprite is tinted to show that it is locked, and the same
        // reference is set back to white at the end.
        tk2dSprite exitSprite = towerController.exitButton.GetComponentInChildren<tk2dSprite>();
        exitSprite.color = gray;

        TowerMainMenuButton accessoriesBtn = towerController.accessoriesButton.GetComponent<TowerMainMenuButton>();
        accessoriesBtn.SetButtonEnabled(false);
        TowerMainMenuButton libraryBtn = towerController.libraryButton.GetComponent<TowerMainMenuButton>();
        libraryBtn.SetButtonEnabled(false);
        TowerMainMenuButton awardsBtn = towerController.awardsButton.GetComponent<TowerMainMenuButton>();
        awardsBtn.SetButtonEnabled(false);
        // The riddler shop button is hidden rather than disabled, and it is shown again at the
        // end.
        towerController.riddlerShopButton.gameObject.SetActive(false);

        //allow to load
        yield return new WaitForSeconds(0.5f);

        TowerMainMenuButton toyboxBtn = towerController.toyboxButton.GetComponent<TowerMainMenuButton>();
        // The toybox button and the bubble are found on different cameras, so the bubble's target
        // is converted from one camera's space to the other.
        Camera toyBoxBtnCamera = CameraUtility.GetCameraRenderingObject(toyboxBtn.backingSprite.gameObject);
        
        PopUpBubble popupBubble = ObjectPool.GetObjectFromResource<PopUpBubble>("Prefabs/GUI/PopUpBubble");
        // The layer is set first, so the rendering-camera lookup that follows is done with the
        // bubble on UI4.
        popupBubble.SetLayer(LayerMask.NameToLayer("UI4"));
        Camera popupCamera = CameraUtility.GetCameraRenderingObject(popupBubble.gameObject);

        popUpTargetPos = CameraUtility.GetWorldPositionInCamera(toyboxBtn.backingSprite.transform.position + mainMenuBubblePositionOffset, toyBoxBtnCamera, popupCamera);
        popupBubble.Init(Language.Get("TUTORIAL_CUSTOMIZE2", "TUTORIALS"), popUpTargetPos, GUICamera.instance.camera, PopUpBubble.BubbleType.UpsideDown);

        //ensure the button is focused before pressing it
        while (towerController.topMenuAnimator.IsPlaying()) {
            yield return null;
        }

        continueSequence = false;
        // Only a toybox click moves the tutorial on, because the other menu buttons are locked
        // above.
        towerController.toyboxButton.OnClick += continueSequenceAction;

        while(!continueSequence){
            yield return null;
        }
        towerController.toyboxButton.OnClick -= continueSequenceAction;

        // Accessories, library and awards are unlocked as soon as the toybox is chosen.
        accessoriesBtn.SetButtonEnabled(true);
        libraryBtn.SetButtonEnabled(true);
        awardsBtn.SetButtonEnabled(true);

        CharacterView characterView = towerController.characterView;
        // List.Find returns the first character in list order whose level is 10 or above, or null
        // if there is none. The next line dereferences it, so this step relies on the
        // HasCharacterAtLevel(10) gate in isGameStateValid.
        Character level10Character = Player.instance.characters.Find(character => character.level >= 10);
        Debug.Log("Level 10 Character Found: " + level10Character.characterDefinition.characterName);

        // The character view opens on that character, with the whole roster passed in as well.
        characterView.Init(level10Character, Player.instance.characters, Player.instance);
        towerController.ShowPage("characterView", false);

        // Every control disabled or grayed from here to the mySquad line, the customize button not
        // among them, is unlocked again after the drag step.
        characterView.combineButton.SetEnabled(false);
        characterView.modChipButton.SetEnabled(false);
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

        // Waits one frame after the page is shown before the customize button's camera and
        // position are read.
        yield return null;

        Camera customizeBtnCamera = CameraUtility.GetCameraRenderingObject(characterView.customizeButton.gameObject);

        popUpTargetPos = CameraUtility.GetWorldPositionInCamera(characterView.customizeButton.transform.position, customizeBtnCamera, popupCamera);
        popupBubble.Init(Language.Get("TUTORIAL_CUSTOMIZE3", "TUTORIALS"), popUpTargetPos, GUICamera.instance.camera, PopUpBubble.BubbleType.None, false, true);
        
        continueSequence = false;
        characterView.customizeButton.uiItem.OnClick += continueSequenceAction;

        while (!continueSequence) {
            yield return null;
        }
        characterView.customizeButton.uiItem.OnClick -= continueSequenceAction;
        // Close and factory reset stay locked until a drag starts, so the player cannot leave the
        // customization screen mid-step.
        characterView.abilityCustomization.SetCloseButtonInteractive(false);
        characterView.abilityCustomization.SetFactoryResetInteractive(false);

        // Points at the third drop slot (index 2). Both camera arguments are guiCamera4b's screen
        // camera, so the position is converted within a single camera.
        popUpTargetPos = CameraUtility.GetWorldPositionInCamera(characterView.abilityCustomization.dropSlots[2].transform.position, towerController.guiCamera4b.ScreenCamera, towerController.guiCamera4b.ScreenCamera);

        // The bubble is shrunk to 75% for this step, and nothing here scales it back.
        popupBubble.transform.localScale = Vector3.one * 0.75f;
        popupBubble.Init(Language.Get("TUTORIAL_CUSTOMIZE4", "TUTORIALS"), popUpTargetPos, GUICamera.instance.camera, PopUpBubble.BubbleType.UpsideDown);

        continueSequence = false;
        // DragStarted passes the dragged button, but the argument is ignored, so a drag of any
        // ability counts.
        Action<AbilityCustomizationAbilityButton> customizeContinueSequence = delegate(AbilityCustomizationAbilityButton button) {
            continueSequence = true;
        };

        characterView.abilityCustomization.DragStarted += customizeContinueSequence;
        while (!continueSequence) {
            yield return null;
        }
        characterView.abilityCustomization.DragStarted -= customizeContinueSequence;
        characterView.abilityCustomization.SetCloseButtonInteractive(true);
        characterView.abilityCustomization.SetFactoryResetInteractive(true);

        // The bubble is dismissed once a drag begins, and then every remaining lock is lifted.
        popupBubble.OutroBubble(0f, true);

        towerController.exitButton.enabled = true;
        exitSprite.color = white;
        towerController.riddlerShopButton.gameObject.SetActive(true);
        characterView.combineButton.SetEnabled(true);
        characterView.modChipButton.SetEnabled(true);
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

    /// <summary>
    /// Nothing to undo here; the locks set in PlayTutorial are lifted only when that coroutine
    /// reaches its end.
    /// </summary>
    public override void CleanUp(){

    }
    #endregion
}
