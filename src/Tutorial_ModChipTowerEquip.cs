/*
 * Runs a one-step tutorial that takes the player from the tower's top menu or character view to
 * the mod chip screen of the first character with a mod chip unlocked. isGameStateValid decides
 * when it may start, and PlayTutorial then does the work as one coroutine. The coroutine greys out
 * and disables most tower and character view controls, then moves a single reused pop-up bubble
 * between targets. At each stage it waits on a button click, a drag, a mouse press or a tap,
 * driven by one local flag that the event delegates set. All controls are re-enabled only in the
 * coroutine's final statements, since CleanUp is empty.
 */
using System.Collections;
using UnityEngine;

public class Tutorial_ModChipTowerEquip : Tutorial
{
    /// <summary>
    /// Holds the tutorial's single step, so PlayTutorial never reads its stepIndex argument.
    /// </summary>
    private TutorialStep[] _tutorialSteps = new TutorialStep[]
    {
        new TutorialStep("Mod Chip Tower Equip")
    };
    public override TutorialStep[] tutorialSteps
    {
        get { return _tutorialSteps; }
        set { _tutorialSteps = value; }
    }
    public override bool isGameStateValid
    {
        get
        {
            // The null check comes first so the later member reads cannot hit a missing
            // controller; the page test matches the only two starting pages the coroutine handles.
            return TitanTowerController.instance != null &&
                Player.instance.HasCharacterAtLevelAndModChipUnlocked(5) &&
                (TitanTowerController.instance.CurPage == "topMenu" ||
                 TitanTowerController.instance.CurPage == "characterView");
        }
    }

    [Space]
    public Vector3 cityTowerBtnBubblePositionOffset;
    /// <summary>
    /// Added to the toy box button's world position before that point is converted into the pop-up
    /// camera's space.
    /// </summary>
    public Vector3 mainMenuBubblePositionOffset;

    public override IEnumerator PlayTutorial(int stepIndex)
    {
        // Shared by both event delegates and the WaitUntil predicate, and reset to false before
        // every wait so an earlier click cannot end a later wait.
        bool continueSequence;
        PopUpBubble popUpBubble = null;
        Camera popupCamera = null;
        System.Action continueSequenceAction =
            delegate ()
            {
                continueSequence = true;
            };

        // Player's own tower
        TitanTowerController towerController = TitanTowerController.instance;

        Color disabledColor = Color.gray;
        CharacterView characterView = towerController.characterView;

        // The exit button stays grey and disabled for the whole sequence and is restored near the
        // end.
        tk2dSprite exitSprite = towerController.exitButton.GetComponentInChildren<tk2dSprite>();
        exitSprite.color = disabledColor;
        towerController.exitButton.enabled = false;

        Vector3 popUpTargetPos;

        // Wait for UI transition from top menu to character view
        if (towerController.CurPage == "topMenu")
        {
            // The accessories, library and awards buttons are switched off so the toy box is the
            // only usable main menu entry; they are switched back on once it is clicked.
            TowerMainMenuButton accessoryBtn = towerController.accessoriesButton.GetComponent<TowerMainMenuButton>();
            accessoryBtn.SetButtonEnabled(false);

            TowerMainMenuButton libraryBtn = towerController.libraryButton.GetComponent<TowerMainMenuButton>();
            libraryBtn.SetButtonEnabled(false);

            TowerMainMenuButton awardsBtn = towerController.awardsButton.GetComponent<TowerMainMenuButton>();
            awardsBtn.SetButtonEnabled(false);

            // Disable riddler button so player cannot access and lock accessory
            towerController.riddlerShopButton.gameObject.SetActive(false);

            TowerMainMenuButton toyBoxBtn = towerController.toyboxButton.GetComponent<TowerMainMenuButton>();
            Camera toyBoxBtnCamera = CameraUtility.GetCameraRenderingObject(toyBoxBtn.backingSprite.gameObject);

            // On the top menu path the bubble is created here; a sequence that starts in character
            // view creates it further down instead.
            popUpBubble = ObjectPool.GetObjectFromResource<PopUpBubble>("Prefabs/GUI/PopUpBubble", default(Vector3), true);
            popUpBubble.SetLayer(LayerMask.NameToLayer("UI4"));
            popupCamera = CameraUtility.GetCameraRenderingObject(popUpBubble.gameObject);
            // The toy box is drawn by its own camera, so its position is mapped into the pop-up
            // camera's world space before the bubble is placed.
            popUpTargetPos = CameraUtility.GetWorldPositionInCamera(toyBoxBtn.backingSprite.transform.position + mainMenuBubblePositionOffset, toyBoxBtnCamera, popupCamera);

            popUpBubble.Init(Language.Get("TUTORIAL_MANAGEFIGS", "TUTORIALS"),
                popUpTargetPos, GUICamera.instance.camera, PopUpBubble.BubbleType.UpsideDown, false, false);

            // Clicks are only listened for after the top menu animation has finished.
            while (towerController.topMenuAnimator.IsPlaying())
            {
                yield return null;
            }

            // Wait until player presses the toybox button
            continueSequence = false;
            towerController.toyboxButton.OnClick += continueSequenceAction;
            while (!continueSequence)
            {
                yield return null;
            }
            // Unsubscribing right after the click keeps the handler from setting the flag again
            // during later stages.
            towerController.toyboxButton.OnClick -= continueSequenceAction;


            accessoryBtn.SetButtonEnabled(true);
            libraryBtn.SetButtonEnabled(true);
            awardsBtn.SetButtonEnabled(true);

            // Only the outro is started here; the wait for it comes after the character view is
            // set up, so the two overlap.
            popUpBubble.OutroBubble(0f, false);
        }

        // Takes the first character, in list order, whose modChipUnlocked is true.
        Character firstCharacter = Player.instance.characters.Find(character => character.modChipUnlocked);

        characterView.Init(firstCharacter, Player.instance.characters, Player.instance);

        // Init runs before the page is shown, so the page opens on that character.
        towerController.ShowPage("characterView", false);

        // Disable page navigation
        characterView.combineButton.SetEnabled(false);
        characterView.customizeButton.SetEnabled(false);
        characterView.leftNavButton.enabled = false;
        tk2dSprite leftNavSprite = characterView.leftNavButton.GetComponentInChildren<tk2dSprite>();
        leftNavSprite.color = disabledColor;

        characterView.rightNavButton.enabled = false;
        tk2dSprite rightNavSprite = characterView.rightNavButton.GetComponentInChildren<tk2dSprite>();
        rightNavSprite.color = disabledColor;

        characterView.equipButton.enabled = false;
        characterView.equipArrowSprite.color = disabledColor;
        characterView.equipText.color = disabledColor;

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

        TitanTowerController.instance.mySquad.SetInteractive(false);

        // popUpBubble is still null only when the sequence began in character view.
        if (popUpBubble == null)
        {
            popUpBubble = ObjectPool.GetObjectFromResource<PopUpBubble>("Prefabs/GUI/PopUpBubble", default(Vector3), true);
            popUpBubble.SetLayer(LayerMask.NameToLayer("UI4"));
        }
        yield return popUpBubble.WaitUntilOutroComplete();

        yield return null;

        // Reuses the camera found on the top menu path when there is one.
        if (popupCamera == null)
        {
            popupCamera = CameraUtility.GetCameraRenderingObject(popUpBubble.gameObject);
        }
        Camera modChipBtnCamera = CameraUtility.GetCameraRenderingObject(characterView.modChipButton.gameObject);

        // Introduce and wait for player to press the mod chip portrait
        popUpTargetPos = CameraUtility.GetWorldPositionInCamera(characterView.modChipButton.transform.position, modChipBtnCamera, popupCamera);
        popUpBubble.Init(Language.Get("TUTORIAL_MODCHIP3", "TUTORIALS"),
            popUpTargetPos, GUICamera.instance.camera, PopUpBubble.BubbleType.None, false, true);

        continueSequence = false;

        // From here on, the mod chip button is the one control the player is meant to press.
        characterView.modChipButton.uiItem.OnClick += continueSequenceAction;

        while (!continueSequence)
        {
            yield return null;
        }
        characterView.modChipButton.uiItem.OnClick -= continueSequenceAction;


        popUpBubble.OutroBubble(0f, false);
        yield return popUpBubble.WaitUntilOutroComplete();

        // Mod chip screen
        ModChipScreen modChipScreen = towerController.modChipScreen;

        // Page and portrait dragging are ignored and the drop target is off, so no chip can be
        // equipped while it is being explained.
        modChipScreen.modChipSelector.ignorePageDragging = true;
        modChipScreen.modChipSelector.ignorePortraitDragging = true;
        modChipScreen.dropTarget.enabled = false;

        // Target the first mod chip portrait
        var modChipPages = modChipScreen.modChipSelector.pages;
        // Requires the current page to hold at least one portrait.
        ModChipSelectPortrait modChipPortrait = modChipPages[modChipScreen.modChipSelector.pageIndex].items[0];

        // Introduce and wait for player to shift the page to expose the mod chip drop target
        popUpTargetPos = modChipPortrait.transform.position;
        // Unlike the earlier targets, the portrait position is used as is, with no camera
        // conversion.
        popUpBubble.Init(Language.Get("TUTORIAL_MODCHIP4B", "TUTORIALS"),
            popUpTargetPos, GUICamera.instance.camera, PopUpBubble.BubbleType.None, false, true);

        continueSequence = false;

        System.Action<ModChipSelectPortrait> continueSequenceDrag =
            delegate (ModChipSelectPortrait unused) { continueSequence = true; };

        modChipScreen.modChipSelector.DragStarted += continueSequenceDrag;
        // The wait ends at the first left mouse press or when DragStarted fires, whichever comes
        // first.
        yield return new WaitUntil(delegate ()
        {
            // mouse click unclicks the popupbubble
            if (Input.GetMouseButtonDown(0))
                return true;
            return continueSequence;
        });

        modChipScreen.modChipSelector.DragStarted -= continueSequenceDrag;

        // Waiting for the intro first means a quick click cannot start the outro while the bubble
        // is still appearing.
        yield return popUpBubble.WaitUntilIntroComplete();

        popUpBubble.OutroBubble(0f, false);
        yield return popUpBubble.WaitUntilOutroComplete();

        // Introduce and allow the player to exit
        Vector3 scrPos = modChipScreen.modelViewerCamera.camera.WorldToScreenPoint(modChipScreen.dropTarget.transform.position);
        popUpTargetPos = GUICamera.instance.camera.ScreenToWorldPoint(scrPos);

        popUpBubble.Init(Language.Get("TUTORIAL_MODCHIP5", "TUTORIALS"),
            popUpTargetPos, GUICamera.instance.camera, PopUpBubble.BubbleType.None, false, true);

        yield return popUpBubble.WaitUntilIntroComplete();

        // Wait for the player to tap the screen
        yield return new WaitForTap();

        // The outro is not awaited, so controls come back while the bubble is still leaving.
        popUpBubble.OutroBubble(0f, false);

        // Restores the dragging and drop target that were switched off when the mod chip screen
        // opened.
        modChipScreen.modChipSelector.ignorePageDragging = false;
        modChipScreen.modChipSelector.ignorePortraitDragging = false;
        modChipScreen.dropTarget.enabled = true;

        // Reenable page navigation
        Color enabledColor = Color.white;
        // The rest mirrors the disabling steps above, resetting each control and sprite to white.
        towerController.exitButton.enabled = true;
        exitSprite.color = enabledColor;
        towerController.riddlerShopButton.gameObject.SetActive(true);

        modChipScreen.modChipSelector.uiItem.enabled = true;

        characterView.combineButton.SetEnabled(true);
        characterView.customizeButton.SetEnabled(true);
        characterView.leftNavButton.enabled = true;
        leftNavSprite.color = enabledColor;

        characterView.rightNavButton.enabled = true;
        rightNavSprite.color = enabledColor;

        characterView.equipButton.enabled = true;
        characterView.equipArrowSprite.color = enabledColor;
        characterView.equipText.color = enabledColor;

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

        TitanTowerController.instance.mySquad.SetInteractive(true);
    }

    /// <summary>
    /// Does nothing; controls are restored only by PlayTutorial reaching its end.
    /// </summary>
    public override void CleanUp() { }
}
