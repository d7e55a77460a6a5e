/*
 * Runs an accessory tutorial as four coroutine steps that each wait for a game state, point a
 * pop-up bubble at one control and block progress until the player uses it. PlayTutorial maps a
 * step index to one sequence and runs it on TutorialManager, so the caller's yield resumes only
 * when the whole step is finished. Every wait follows one pattern: a captured flag is reset to
 * false, a delegate that sets it is added to an event, the coroutine yields each frame until the
 * flag flips, and then the delegate is removed. Controls that are disabled or grayed out for a
 * step are enabled again before the sequence ends.
 */
using System;
using System.Collections;
using UnityEngine;

public class Tutorial_AccessoryEquip : Tutorial {
    [Space]
    public Vector3 cityTowerBtnBubblePositionOffset;
    public Vector3 mainMenuBubblePositionOffset;
    public Vector3 accessoryViewBubblePositionOffset;
    public Vector3 accessorySelectDragBubblePositionOffset;

    /// <summary>
    /// The step names are listed in the order PlayTutorial dispatches them, so index 0 here is case
    /// 0 there; reordering one requires reordering the other.
    /// </summary>
    [NonSerialized]
    private TutorialStep[]    _tutorialSteps = new TutorialStep[]
    {
        new TutorialStep("Accessory Tower Equip"),
        new TutorialStep("Accessory PreBattle Equip and Usage"),
        new TutorialStep("Accessory Battle How to Charge"),
        new TutorialStep("Accessory Battle Use At 100%"),

    };

    /// <summary>
    /// Yielding the coroutine started on TutorialManager makes this enumerator finish only after
    /// the chosen sequence completes. An index outside 0 to 3 logs an error and ends at once,
    /// without running any sequence.
    /// </summary>
    public override IEnumerator  PlayTutorial(int stepIndex) {
        Debug.LogFormat("PLAY TUTORIAL, Tutorial Accessory Equip, step: {0}", stepIndex);
        switch (stepIndex) {
            case 0:
                yield return TutorialManager.instance.StartCoroutine(TowerEquipSequence());
                break;
            case 1:
                yield return TutorialManager.instance.StartCoroutine(PrebattleEquipSequence());
                break;
            case 2:
                yield return TutorialManager.instance.StartCoroutine(BattleHowtoUseSequence());
                break;
            case 3:
                yield return TutorialManager.instance.StartCoroutine(Battle100PercentUseSequence());
                break;
            default:
                Debug.LogErrorFormat("Attempting to play tutorial, {0}, at step index {1}. Step Index out of range...", GetType(), stepIndex);
                break;
        }
    }

    /// <summary>
    /// Works from either the city or the tower: in the city it first leads the player to the tower
    /// button, and then in the tower it walks through selecting and equipping the first accessory.
    /// Waiting stops as soon as either controller exists, because the loop only continues while
    /// both are null.
    /// </summary>
    IEnumerator TowerEquipSequence() {
        Debug.Log("Tower Equip Sequence");
        while (CityController.instance == null && TitanTowerController.instance == null) {
            yield return null;
        }
        // Left unassigned here; each path assigns false before the flag is first read, and the
        // anonymous delegate writes this same local.
        bool continueSequence;
        Action continueSequenceAction = delegate {
            continueSequence = true;
        };
        PopUpBubble popUpBubble;
        Camera    popupCamera;
        Vector3   popUpTargetPos;
        // No tower controller means the player is still in the city and has to be guided to the
        // tower button first.
        if (TitanTowerController.instance == null) {
            // If the title screen is still open, the prompt waits for its close event, so the
            // bubble never appears over the title.
            if (TitleScreenController.instance != null && TitleScreenController.instance.titleScreenActive) {
                continueSequence = false;
                TitleScreenController.instance.TitleScreenClosed += continueSequenceAction;
                while (!continueSequence) {
                    yield return null;
                }
                TitleScreenController.instance.TitleScreenClosed -= continueSequenceAction;
            }
            // One extra frame after the title closes lets the city update its state before the
            // idle checks below.
            yield return null;

            // Waits until the city is idle: no dialogue, mission scroller, pause screen, cinema
            // bars or reward display, and the character accepts input. Showing the bubble while
            // any of these is up would collide with it.
            while ((DialogueTree.instance != null && DialogueTree.instance.gameObject.activeInHierarchy) ||
                      CityController.instance.communicator.MissionScrollerActive() ||
                         CityController.instance.pauseScreen.gameObject.activeSelf ||
                            GameUI.instance.showingCinemaBars ||
                               CityReward.instance.showingRewards ||
                                  !CityController.instance.cityCharacter.AllowInput) {
                yield return null;
            }

            // Locks the city down so the only useful action is tapping the tower button: character
            // input, waypoints, mission timer, camera zoom and pan, the magnifier collider, squad,
            // landmarks, communicator and pausing are all switched off.
            CityController.instance.cityCharacter.AllowInput = false;
            CityController.instance.PreventManualWayPoint(true);
            CityController.instance.communicator.pauseTime = true;
            CityController.instance.cityCharacter.StopMove(true, true);
            CityController.instance.pinchZoomer.allowPinchZoom = false;
            CityController.instance.pinchZoomer.allowPan = false;
            CityController.instance.pinchZoomer.allowDoubleClickZoomIn = false;
            CityController.instance.magnifyingGlassObj.GetComponent<BoxCollider2D>().enabled = false;
            GameUI.instance.HideMySquad();
            GameUI.instance.HideAllLandmarksBut(null);
            GameUI.instance.communicator.SetActive(false);
            GameUI.instance.pauseButton.SetActive(false);
            PauseManager.instance.isEnabled = false;

            // The bubble's target is the tower button's position plus the offset, mapped from the
            // camera that renders the button into the camera that renders the bubble, so it lines
            // up when the two cameras differ.
            popUpBubble = ObjectPool.GetObjectFromResource<PopUpBubble>("Prefabs/GUI/PopUpBubble", new Vector3());
            popUpBubble.SetLayer(LayerMask.NameToLayer("UI"));
            Camera    titanTowerBtnCamera = CameraUtility.GetCameraRenderingObject(CityController.instance.titanTowerBtnObj);
            popupCamera         = CameraUtility.GetCameraRenderingObject(popUpBubble.gameObject);
            popUpTargetPos      = CameraUtility.GetWorldPositionInCamera(CityController.instance.titanTowerBtnObj.transform.position + cityTowerBtnBubblePositionOffset, titanTowerBtnCamera, popupCamera);
            popUpBubble.Init(Language.Get("TUTORIAL_ACCESSORYEQUIP1", "TUTORIALS"), popUpTargetPos, GUICamera.instance.camera, PopUpBubble.BubbleType.UpsideDown, true);

            tk2dUIItem towerBtnUIItem = CityController.instance.titanTowerBtnObj.GetComponent<tk2dUIItem>();
            continueSequence = false;
            towerBtnUIItem.OnClick += continueSequenceAction;
            while (!continueSequence) {
                yield return null;
            }
            towerBtnUIItem.OnClick -= continueSequenceAction;

            // Restores city controls after the tap. Pan, double-click zoom and the magnifier
            // collider are set false again rather than true.
            CityController.instance.cityCharacter.AllowInput = true;
            CityController.instance.PreventManualWayPoint(false);
            CityController.instance.communicator.pauseTime = false;
            CityController.instance.pinchZoomer.allowPinchZoom = true;
            CityController.instance.pinchZoomer.allowPan = false;
            CityController.instance.pinchZoomer.allowDoubleClickZoomIn = false;
            CityController.instance.magnifyingGlassObj.GetComponent<BoxCollider2D>().enabled = false;
            GameUI.instance.ShowMySquad();
            GameUI.instance.ShowAllLandmarks();
            GameUI.instance.communicator.SetActive(true);
            GameUI.instance.pauseButton.SetActive(true);
            PauseManager.instance.isEnabled = true;

            // The tap starts the move to the tower, so the sequence waits for the tower controller
            // to exist before continuing.
            while (TitanTowerController.instance == null) {
                yield return null;
            }
        }

        // Both paths meet here; nothing in the tower is touched until the loading cover allows
        // initialisation.
        while (!LoadingScreenCover.allowInit) {
            yield return null;
        }

        TitanTowerController towerController = TitanTowerController.instance;
        Color gray = Color.gray;
        Color white = Color.white;

        // The menu buttons below are only handled once the tower shows its top menu page.
        while (towerController.CurPage != "topMenu") {
            yield return null;
        }
        // Exit, toybox, library and awards are disabled and the riddler shop is hidden, so the
        // accessories button is the only way forward; exit is grayed out by tinting its sprite.
        towerController.exitButton.enabled                      = false;
        var exitSprite                                          = towerController.exitButton.GetComponentInChildren<tk2dSprite>();
        exitSprite.color                                        = gray;

        TowerMainMenuButton toyboxBtn                   = towerController.toyboxButton.GetComponent<TowerMainMenuButton>();
        toyboxBtn.SetButtonEnabled(false);
        TowerMainMenuButton libraryBtn                  = towerController.libraryButton.GetComponent<TowerMainMenuButton>();
        libraryBtn.SetButtonEnabled(false);
        TowerMainMenuButton awardsBtn                   = towerController.awardsButton.GetComponent<TowerMainMenuButton>();
        awardsBtn.SetButtonEnabled(false);
        towerController.riddlerShopButton.gameObject.SetActive(false);

        // After half a second every accessory is unequipped, so the equip step always starts with
        // nothing equipped.
        yield return new WaitForSeconds(0.5f);
        Player.instance.UnequipAllAccessories();
        TowerMainMenuButton accessoriesBtn              = towerController.accessoriesButton.GetComponent<TowerMainMenuButton>();
        Camera    accessoriesBtnCamera                  = CameraUtility.GetCameraRenderingObject(accessoriesBtn.backingSprite.gameObject);

        // A new bubble is taken from the pool on layer UI4, and its camera is looked up again
        // because the layer can change which camera renders it.
        popUpBubble                                     = ObjectPool.GetObjectFromResource<PopUpBubble>("Prefabs/GUI/PopUpBubble", new Vector3());
        popUpBubble.SetLayer(LayerMask.NameToLayer("UI4"));
        popupCamera                                     = CameraUtility.GetCameraRenderingObject(popUpBubble.gameObject);
        popUpTargetPos                                  = CameraUtility.GetWorldPositionInCamera(accessoriesBtn.backingSprite.transform.position + mainMenuBubblePositionOffset, accessoriesBtnCamera, popupCamera);
        popUpBubble.Init(Language.Get("TUTORIAL_ACCESSORYEQUIP2", "TUTORIALS"), popUpTargetPos, GUICamera.instance.camera, PopUpBubble.BubbleType.UpsideDown, false);

        // Clicks are only listened for after the top menu animation stops, so the bubble points at
        // the button's final position.
        while (towerController.topMenuAnimator.IsPlaying()) {
            yield return null;
        }
        continueSequence                                = false;
        towerController.accessoriesButton.OnClick       += continueSequenceAction;
        while (!continueSequence) {
            yield return null;
        }
        towerController.accessoriesButton.OnClick       -= continueSequenceAction;
        Debug.Log("Accessory Button Clicked");
        // Once the accessories page is open the other menu buttons go back to enabled; the exit
        // button and riddler shop stay locked until the equip tap.
        toyboxBtn.SetButtonEnabled(true);
        libraryBtn.SetButtonEnabled(true);
        awardsBtn.SetButtonEnabled(true);

        // Graying the equip bar and turning off page dragging keeps the first portrait,
        // pages[0].items[0], in place while the bubble points at it.
        towerController.accessoryEquipBar.SetGrayedOut(true);
        towerController.accessorySelect.accessoryPageController.dragNavigationEnabled = false;
        AccessorySelectPortrait accessorySelectPortrait = towerController.accessorySelect.accessoryPageController.pages[0].items[0];
        Camera    accessorySelectPortraitCamera         = CameraUtility.GetCameraRenderingObject(accessorySelectPortrait.gameObject);
        // Offset to the bottom centre of the portrait's sprite bounds: min plus the x extent. With
        // bounds min (-1, -1) and extents (1, 1) the offset is (0, -1).
        Vector3   portraitBtnOffset                     = accessorySelectPortrait.portraitSprite.GetBounds().min + new Vector3(accessorySelectPortrait.portraitSprite.GetBounds().extents.x, 0f);
        popUpTargetPos                                  = CameraUtility.GetWorldPositionInCamera(accessorySelectPortrait.transform.position + portraitBtnOffset, accessorySelectPortraitCamera, popupCamera);
        popUpBubble.Init(Language.Get("TUTORIAL_ACCESSORYEQUIP3", "TUTORIALS"), popUpTargetPos, GUICamera.instance.camera, PopUpBubble.BubbleType.UpsideDown, false);

        continueSequence                                = false;
        // The selected definition is ignored; any selection on the page advances the step.
        Action<AccessoryItemDefinition>  accessorySelected = (x) => { continueSequence = true; };
        towerController.accessorySelect.accessoryPageController.AccessorySelected += accessorySelected;
        while (!continueSequence) {
            yield return null;
        }
        towerController.accessorySelect.accessoryPageController.AccessorySelected -= accessorySelected;

        // The equip bar is only un-grayed after a selection, so equipping can't happen before an
        // accessory is chosen.
        towerController.accessoryEquipBar.SetGrayedOut(false);
        Camera    accessoryViewArrowBtnCamera           = CameraUtility.GetCameraRenderingObject(towerController.accessoriesView.equipButton.gameObject);
        // Raises the target by half the arrow sprite's y extent; an extent of 0.4 gives an offset
        // of (0, 0.2).
        Vector3   equipBtnOffset                        = new Vector3(0f, towerController.accessoriesView.equipArrowSprite.GetBounds().extents.y * 0.5f);
        popUpTargetPos                                  = CameraUtility.GetWorldPositionInCamera(towerController.accessoriesView.equipButton.transform.position + equipBtnOffset, accessoryViewArrowBtnCamera, popupCamera);
        popUpBubble.Init(Language.Get("TUTORIAL_ACCESSORYEQUIP4", "TUTORIALS"), popUpTargetPos, GUICamera.instance.camera, PopUpBubble.BubbleType.None, false);

        continueSequence                                = false;
        towerController.accessoriesView.equipButton.OnClick += continueSequenceAction;

        // After 1.5 seconds the bubble starts its outro even without a tap, but the step still
        // waits for the equip click. outroStarted keeps the outro from being started again on
        // later frames.
        float timer = 1.5f;
        bool outroStarted = false;
        while (!continueSequence) {
            timer -= Time.deltaTime;
            if (timer <= 0 && !outroStarted) {
                outroStarted = true;
                popUpBubble.OutroBubble(0, false);
            }
            yield return null;
        }
        towerController.accessoriesView.equipButton.OnClick -= continueSequenceAction;

        // If the tap came before the timed outro, the bubble is dismissed here instead.
        if (popUpBubble.IsShowing) {
            popUpBubble.OutroBubble(0, false);
        }
        towerController.exitButton.enabled                = true;
        exitSprite.color                                  = white;
        towerController.riddlerShopButton.gameObject.SetActive(true);
        // The last hint waits for the accessory select view to be active again after equipping.
        while (!towerController.accessorySelect.gameObject.activeInHierarchy) {
            yield return null;
        }
        Camera    equipBarCamera                          = CameraUtility.GetCameraRenderingObject(towerController.accessoryEquipBar.backgroundSprite.gameObject);
        // Reuses the portrait's position and offset but converts them through the equip bar's
        // camera, so the final hint points at the equip bar area.
        popUpTargetPos                                    = CameraUtility.GetWorldPositionInCamera(accessorySelectPortrait.transform.position + portraitBtnOffset, equipBarCamera, popupCamera);
        popUpBubble.Init(Language.Get("TUTORIAL_ACCESSORYEQUIP5", "TUTORIALS"), popUpTargetPos, GUICamera.instance.camera, PopUpBubble.BubbleType.UpsideDown, false);
        // Waits while the bubble is still playing its outro, unless the top menu has already come
        // back.
        while (popUpBubble.IsOutroing && !towerController.topMenu.activeInHierarchy) {
            yield return null;
        }

		// The final hint stays up until the top menu is active or 2 seconds pass, whichever comes
		// first; then it is dismissed.
		timer = 2;
        while (!towerController.topMenu.activeInHierarchy) {
            timer -= Time.deltaTime;
            if (timer <= 0) {
                break;
            }
			yield return null;
		}
        popUpBubble.OutroBubble(0, false);
    }

    /// <summary>
    /// Opens with a wait for the pre-battle controller, the loading cover and at least one active
    /// accessory. It then waits out the screen's intro, points at the accessory bar, then at the
    /// first accessory, and finally waits for the go button.
    /// </summary>
    IEnumerator PrebattleEquipSequence() {
        Debug.Log("Prebattle Equip Sequence");
        while (PreBattleController.Instance == null ||
                    !LoadingScreenCover.allowInit ||
                        Player.instance.activeAccessories.Count <= 0) {
            yield return null;
        }
        // One more frame after the conditions hold, before the pre-battle controls are changed.
        yield return null;
        // Party editing and exit stay disabled until the accessory has been picked. The exit is
        // grayed out by tinting its sprite.
        PreBattleController.Instance.preBattleParty.SetInteractive(false);
        PreBattleController.Instance.exitButton.enabled = false;
        PreBattleController.Instance.exitButtonSprite.color = Color.gray;
        bool continueSequence = false;
        Action continueSequenceAction = delegate {
            continueSequence = true;
        };
        // The bubble is only shown after the screen's intro finishes, so it isn't drawn over the
        // intro.
        PreBattleController.Instance.FinishedIntro += continueSequenceAction;
        while (!continueSequence) {
            yield return null;
        }
        PreBattleController.Instance.FinishedIntro -= continueSequenceAction;
        // Party buttons are disabled for the whole accessory part of the step.
        PreBattleController.Instance.preBattleParty.EnableButtons(false);

        PopUpBubble popUpBubble = ObjectPool.GetObjectFromResource<PopUpBubble>("Prefabs/GUI/PopUpBubble", new Vector3());
        popUpBubble.SetLayer(LayerMask.NameToLayer("UI2"));
        AccessorySelectorBar accessorySelectorBar = PreBattleController.Instance.accessorySelectorBar;
        tk2dSprite  accessorySelectedSprite     = accessorySelectorBar.accessorySelectedSprite;
        Camera      accessorySelectCamera       = CameraUtility.GetCameraRenderingObject(accessorySelectedSprite.gameObject);
        Camera      popupCamera                 = CameraUtility.GetCameraRenderingObject(popUpBubble.gameObject);
        // Target is the selected-accessory sprite's position plus the max corner of its bounds,
        // converted from that sprite's camera into the bubble's camera.
        Vector3     popUpTargetPos              = CameraUtility.GetWorldPositionInCamera(accessorySelectedSprite.transform.position + accessorySelectedSprite.GetBounds().max, accessorySelectCamera, popupCamera);
        popUpBubble.Init(Language.Get("TUTORIAL_ACCESSORYBATTLE1", "TUTORIALS"), popUpTargetPos, GUICamera.instance.camera, PopUpBubble.BubbleType.None, false);

        continueSequence = false;
        accessorySelectorBar.barOpenBtn.OnClick += continueSequenceAction;
        while (!continueSequence) {
            yield return null;
        }
        accessorySelectorBar.barOpenBtn.OnClick -= continueSequenceAction;
        popUpBubble.OutroBubble(0, false);

        // After the open button is clicked, the next hint waits for the bar's opened event, so the
        // first accessory button is in its open position when its location is read.
        continueSequence = false;
        accessorySelectorBar.BarOpened += continueSequenceAction;
        while (!continueSequence) {
            yield return null;
        }
        accessorySelectorBar.BarOpened -= continueSequenceAction;

        AccessoryButton firstAccessoryBtn = accessorySelectorBar.accessoryButtons[0];
        popUpTargetPos                  = CameraUtility.GetWorldPositionInCamera(firstAccessoryBtn.transform.position + firstAccessoryBtn.accessorySprite.GetBounds().max, accessorySelectCamera, popupCamera);
        popUpBubble.Init(Language.Get("TUTORIAL_ACCESSORYBATTLE2", "TUTORIALS"), popUpTargetPos, GUICamera.instance.camera, PopUpBubble.BubbleType.None, false);

        // allowNonEquipExit is false from here until the go button is clicked, and is restored at
        // the end of the sequence.
        accessorySelectorBar.allowNonEquipExit = false;
        continueSequence = false;
        firstAccessoryBtn.uiItem.OnClick += continueSequenceAction;
        while (!continueSequence) {
            yield return null;
        }
        firstAccessoryBtn.uiItem.OnClick -= continueSequenceAction;

        popUpBubble.OutroBubble(0, false);
        PreBattleController.Instance.preBattleParty.SetInteractive(true);
        PreBattleController.Instance.exitButton.enabled = true;
        PreBattleController.Instance.exitButtonSprite.color = Color.white;
        continueSequence = false;
        PreBattleController.Instance.teamSelectScreen.goButton.OnClick += continueSequenceAction;
        while (!continueSequence) {
            yield return null;
        }
        PreBattleController.Instance.teamSelectScreen.goButton.OnClick -= continueSequenceAction;
        accessorySelectorBar.allowNonEquipExit = true;
    }

    /// <summary>
    /// Runs once a battle has started and the player's accessory button holds an accessory, meaning
    /// a uid of 0 or more. It brackets the explanation between ForceStartWaiting and
    /// ForceEndWaiting.
    /// </summary>
    IEnumerator BattleHowtoUseSequence() {
        Debug.Log("Battle How to Use Sequence");
        while (BattleController.instance == null || !BattleController.instance.battleStarted || BattleController.instance.playerAccessoryButton.accessoryUid < 0) {
            yield return null;
        }

        BattleController.instance.ForceStartWaiting();
        // The bubble is placed only once the accessory button reports it has entered, so its final
        // position is used.
        yield return new WaitUntil(() => { return BattleController.instance.playerAccessoryButton.entered; });

        PopUpBubble popUpBubble = ObjectPool.GetObjectFromResource<PopUpBubble>("Prefabs/GUI/PopUpBubble", new Vector3());
        popUpBubble.SetLayer(LayerMask.NameToLayer("UI"));
        tk2dBaseSprite accessoryBtnSprite = BattleController.instance.playerAccessoryButton.backingFillSprite;
        Camera    accessoryBtnCamera                  = CameraUtility.GetCameraRenderingObject(accessoryBtnSprite.gameObject);
        Camera    popupCamera                         = CameraUtility.GetCameraRenderingObject(popUpBubble.gameObject);
        // Points at the max corner of the button's backing fill sprite bounds, converted into the
        // bubble's camera.
        Vector3   popUpTargetPos                        = CameraUtility.GetWorldPositionInCamera(accessoryBtnSprite.transform.position + accessoryBtnSprite.GetBounds().max, accessoryBtnCamera, popupCamera);
        popUpBubble.Init(Language.Get("TUTORIAL_ACCESSORYBATTLE3", "TUTORIALS"), popUpTargetPos, GUICamera.instance.camera, PopUpBubble.BubbleType.None, false);

        // The half-second delay means a tap made while the bubble first appears doesn't count as
        // the tap that dismisses it.
        yield return new WaitForSeconds(0.5f);
        yield return new WaitForTap();
        popUpBubble.OutroBubble(0, false);
        BattleController.instance.ForceEndWaiting();
    }

    /// <summary>
    /// Waits until the accessory button is fully charged (fill amount of 1 or more) and the battle
    /// isn't already waiting. It then holds the battle and prompts the player to tap the button.
    /// </summary>
    IEnumerator Battle100PercentUseSequence() {
        Debug.Log("Battle 100% Use Sequence");
        while (BattleController.instance == null || !BattleController.instance.battleStarted || BattleController.instance.playerAccessoryButton.accessoryUid < 0 || BattleController.instance.playerAccessoryButton.currentFillAmount < 1 || BattleController.instance.waiting) {
            yield return null;
        }
        Debug.Log("Tutorial, Force Start Waiting");
        BattleController.instance.ForceStartWaiting();

        PopUpBubble popUpBubble = ObjectPool.GetObjectFromResource<PopUpBubble>("Prefabs/GUI/PopUpBubble", new Vector3());
        popUpBubble.SetLayer(LayerMask.NameToLayer("UI"));
        tk2dBaseSprite accessoryBtnSprite = BattleController.instance.playerAccessoryButton.backingFillSprite;
        Camera    accessoryBtnCamera                  = CameraUtility.GetCameraRenderingObject(accessoryBtnSprite.gameObject);
        Camera    popupCamera                         = CameraUtility.GetCameraRenderingObject(popUpBubble.gameObject);
        Vector3   popUpTargetPos                        = CameraUtility.GetWorldPositionInCamera(accessoryBtnSprite.transform.position + accessoryBtnSprite.GetBounds().max, accessoryBtnCamera, popupCamera);
        popUpBubble.Init(Language.Get("TUTORIAL_ACCESSORYBATTLE4", "TUTORIALS"), popUpTargetPos, GUICamera.instance.camera, PopUpBubble.BubbleType.None, false);

        bool continueSequence = false;
        Action  continueSequenceAction = delegate {
            continueSequence = true;
        };
        BattleController.instance.playerAccessoryButton.uiItem.OnClick += continueSequenceAction;
        while (!continueSequence) {
            yield return null;
        }
        BattleController.instance.playerAccessoryButton.uiItem.OnClick -= continueSequenceAction;
        // The tap only ends the wait; the accessory is then activated explicitly through
        // ForceActivateAccessory.
        BattleController.instance.playerAccessoryButton.ForceActivateAccessory();
        popUpBubble.OutroBubble(0, false);
    }

    /// <summary>
    /// Only logs. Each sequence removes its own handlers and re-enables its own controls before it
    /// finishes.
    /// </summary>
    public override void CleanUp() {
        Debug.Log("Tutorial Accessory equip CLEAN UP");
    }

    public override TutorialStep[] tutorialSteps {
            get {return _tutorialSteps;}
            set {_tutorialSteps = value;}
    }

    /// <summary>
    /// Always true, so this tutorial never rejects the current state; each sequence waits for its
    /// own conditions instead.
    /// </summary>
    public override bool isGameStateValid {
        get {
            return true;
        }
    }
}
