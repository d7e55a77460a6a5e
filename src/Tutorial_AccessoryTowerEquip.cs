/*
 * Walks the player from the city, into the tower, and through equipping an accessory, as one
 * coroutine that pauses on clicks and UI state. If the city is loaded and the tower is not, it
 * locks the city's input and HUD, points a bubble at the tower button, and waits for a click. It
 * then restores the city controls and waits for the tower controller and the loading cover. Inside
 * the tower, one bubble is moved by repeated Init calls: to the accessories button, to the first
 * portrait, to the equip button, and back to the portrait. A captured flag, set by short-lived
 * event handlers, ends each wait loop.
 */
using UnityEngine;
using System;
using System.Collections;

public class Tutorial_AccessoryTowerEquip : Tutorial
{
    [Space]
    public Vector3 cityTowerBtnBubblePositionOffset;
    /// <summary>
    /// Added to the accessories button's backing sprite position, in that button's camera, before
    /// conversion for the second bubble.
    /// </summary>
    public Vector3 mainMenuBubblePositionOffset;

    [NonSerialized]
    private TutorialStep[] _tutorialSteps = new TutorialStep[]{
        new TutorialStep ("Accessory Tower Equip"),
    };

    public override IEnumerator PlayTutorial(int stepIndex)
    { 
        Debug.Log("Tower Equip Sequence");
        bool continueSequence = false;
        // Used by every click wait below. Each wait sets continueSequence back to false before
        // subscribing, so a click from an earlier stage cannot end a later wait.
        Action continueSequenceAction = () => {
            continueSequence = true;
        };

        // This branch runs only when starting from the city with no tower open. If the tower is
        // already open, the sequence starts directly at the top-menu wait.
        if (CityController.instance != null && TitanTowerController.instance == null)
        {
            // Locks movement, waypoints, time, camera gestures, the HUD and pausing, so the tower
            // button is left as the target of the bubble.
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
            
            PopUpBubble popUpBubble = ObjectPool.GetObjectFromResource<PopUpBubble>("Prefabs/GUI/PopUpBubble", new Vector3());

            popUpBubble.SetLayer(LayerMask.NameToLayer("UI"));
            Camera titanTowerBtnCamera = CameraUtility.GetCameraRenderingObject(CityController.instance.titanTowerBtnObj);
            Camera popupCamera = CameraUtility.GetCameraRenderingObject(popUpBubble.gameObject);
            // The button and the bubble may be drawn by different cameras. The point is converted
            // from the button's camera into the bubble's camera so the bubble lines up on screen.
            Vector3 popUpTargetPos = CameraUtility.GetWorldPositionInCamera(CityController.instance.titanTowerBtnObj.transform.position + cityTowerBtnBubblePositionOffset, titanTowerBtnCamera, popupCamera);
            popUpBubble.Init(Language.Get("TUTORIAL_ACCESSORYEQUIP1", "TUTORIALS"), popUpTargetPos, GUICamera.instance.camera, PopUpBubble.BubbleType.UpsideDown, true);

            tk2dUIItem towerBtnUIItem = CityController.instance.titanTowerBtnObj.GetComponent<tk2dUIItem>();

            continueSequence = false;
            towerBtnUIItem.OnClick += continueSequenceAction;

            while (!continueSequence)
            {
                yield return null;
            }

            // Removed before the city is unlocked, so later taps on the tower button no longer
            // touch the flag.
            towerBtnUIItem.OnClick -= continueSequenceAction;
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

            // The tower loads after the click. Continuing before TitanTowerController.instance
            // exists would leave towerController null below.
            while (TitanTowerController.instance == null || !LoadingScreenCover.allowInit)
            {
                yield return null;
            }
        }

        TitanTowerController towerController = TitanTowerController.instance;

        Color gray = Color.gray;
        Color white = Color.white;

        // Waits until the controller reports the "topMenu" page. Nothing can be greyed out or
        // pointed at before that.
        while (towerController.CurPage != "topMenu")
        {
            yield return null;
        }

        // Exit is greyed and disabled, three menu buttons are disabled, and the shop is hidden.
        // The three buttons return after the accessories click. Exit and the shop return after
        // equipping.
        towerController.exitButton.enabled = false;
        tk2dSprite exitSprite = towerController.exitButton.GetComponentInChildren<tk2dSprite>();
        exitSprite.color = gray;

        TowerMainMenuButton toyboxBtn = towerController.toyboxButton.GetComponent<TowerMainMenuButton>();
        toyboxBtn.SetButtonEnabled(false);
        TowerMainMenuButton libraryBtn = towerController.libraryButton.GetComponent<TowerMainMenuButton>();
        libraryBtn.SetButtonEnabled(false);
        TowerMainMenuButton awardsBtn = towerController.awardsButton.GetComponent<TowerMainMenuButton>();
        awardsBtn.SetButtonEnabled(false);
        towerController.riddlerShopButton.gameObject.SetActive(false);

        yield return new WaitForSeconds(0.5f);
        // Runs after a half-second wait, so the equip step starts with nothing equipped.
        Player.instance.UnequipAllAccessories();
        TowerMainMenuButton accessoriesBtn = towerController.accessoriesButton.GetComponent<TowerMainMenuButton>();
        Camera accessoriesBtnCamera = CameraUtility.GetCameraRenderingObject(accessoriesBtn.backingSprite.gameObject);
        PopUpBubble popUpBubble2 = ObjectPool.GetObjectFromResource<PopUpBubble>("Prefabs/GUI/PopUpBubble", new Vector3());
        // The bubble is on layer "UI4" here, not "UI" as in the city. popupCamera2 is looked up
        // after this call, and every later conversion reuses it.
        popUpBubble2.SetLayer(LayerMask.NameToLayer("UI4"));
        Camera popupCamera2 = CameraUtility.GetCameraRenderingObject(popUpBubble2.gameObject);
        Vector3 popUpTargetPos2 = CameraUtility.GetWorldPositionInCamera(accessoriesBtn.backingSprite.transform.position + mainMenuBubblePositionOffset, accessoriesBtnCamera, popupCamera2);
        popUpBubble2.Init(Language.Get("TUTORIAL_ACCESSORYEQUIP2", "TUTORIALS"), popUpTargetPos2, GUICamera.instance.camera, PopUpBubble.BubbleType.UpsideDown, false);

        // Click listening starts only after the top-menu animation finishes. Taps during the
        // animation do not advance the sequence.
        while (towerController.topMenuAnimator.IsPlaying())
        {
            yield return null;
        }

        continueSequence = false;
        towerController.accessoriesButton.OnClick += continueSequenceAction;

        while (!continueSequence)
        {
            yield return null;
        }

        towerController.accessoriesButton.OnClick -= continueSequenceAction;

        Debug.Log("Accessory Button Clicked");

        toyboxBtn.SetButtonEnabled(true);
        libraryBtn.SetButtonEnabled(true);
        awardsBtn.SetButtonEnabled(true);

        // Greying the equip bar and turning off drag navigation keeps the list on page 0, where
        // item 0 is the portrait the bubble points to.
        towerController.accessoryEquipBar.SetGrayedOut(true);
        towerController.accessorySelect.accessoryPageController.dragNavigationEnabled = false;
        AccessorySelectPortrait accessorySelectPortrait = towerController.accessorySelect.accessoryPageController.pages[0].items[0];
        Camera accessorySelectPortraitCamera = CameraUtility.GetCameraRenderingObject(accessorySelectPortrait.gameObject);
        // Bounds min plus the x extent gives the bottom centre of the portrait sprite. For
        // example, min (-1,-2) with extents.x 1 gives (0,-2). This offset is reused for the fifth
        // bubble.
        Vector3 portraitBtnOffset = (accessorySelectPortrait.portraitSprite.GetBounds().min + new Vector3(accessorySelectPortrait.portraitSprite.GetBounds().extents.x, 0f));
        popUpTargetPos2 = CameraUtility.GetWorldPositionInCamera(accessorySelectPortrait.transform.position + portraitBtnOffset, accessorySelectPortraitCamera, popupCamera2);
        popUpBubble2.Init(Language.Get("TUTORIAL_ACCESSORYEQUIP3", "TUTORIALS"), popUpTargetPos2, GUICamera.instance.camera, PopUpBubble.BubbleType.UpsideDown, false);

        continueSequence = false;

        // Fires for any accessory the player selects, not only the pointed-at portrait.
        Action<AccessoryItemDefinition> accessorySelected = (AccessoryItemDefinition x) => {
            continueSequence = true;
        };

        towerController.accessorySelect.accessoryPageController.AccessorySelected += accessorySelected;

        while (!continueSequence)
        {
            yield return null;
        }

        towerController.accessorySelect.accessoryPageController.AccessorySelected -= accessorySelected;

        towerController.accessoryEquipBar.SetGrayedOut(false);

        Camera accessoryViewArrowBtnCamera = CameraUtility.GetCameraRenderingObject(towerController.accessoriesView.equipButton.gameObject);
        // Lifts the target by half of the arrow sprite's y extent, which is a quarter of its
        // height. For example, extents.y 0.4 gives 0.2.
        Vector3 equipBtnOffset = new Vector3(0f, towerController.accessoriesView.equipArrowSprite.GetBounds().extents.y * 0.5f);
        popUpTargetPos2 = CameraUtility.GetWorldPositionInCamera(towerController.accessoriesView.equipButton.transform.position + equipBtnOffset, accessoryViewArrowBtnCamera, popupCamera2);
        popUpBubble2.Init(Language.Get("TUTORIAL_ACCESSORYEQUIP4", "TUTORIALS"), popUpTargetPos2, GUICamera.instance.camera, PopUpBubble.BubbleType.None, false);

        continueSequence = false;
        towerController.accessoriesView.equipButton.OnClick += continueSequenceAction;

        // If the equip button is not tapped within 1.5 seconds, the bubble is sent out once. The
        // loop still waits for the click.
        float timer = 1.5f;
        bool outroStarted = false;
        while(!continueSequence)
        {
            timer -= Time.deltaTime;
            if(timer <= 0f && !outroStarted)
            {
                outroStarted = true;
                popUpBubble2.OutroBubble(0f, false);
            }
            yield return null;
        }

        towerController.accessoriesView.equipButton.OnClick -= continueSequenceAction;

        // Skips a second outro when the timer above has already dismissed the bubble.
        if (popUpBubble2.IsShowing)
        {
            popUpBubble2.OutroBubble(0f, false);
        }

        towerController.exitButton.enabled = true;
        exitSprite.color = white;
        towerController.riddlerShopButton.gameObject.SetActive(true);

        // Waits for the accessory list to be active again after equipping, then reuses the
        // portrait offset, converted through the equip bar's camera.
        while (!towerController.accessorySelect.gameObject.activeInHierarchy)
        {
            yield return null;
        }

        Camera equipBarCamera = CameraUtility.GetCameraRenderingObject(towerController.accessoryEquipBar.backgroundSprite.gameObject);
        popUpTargetPos2 = CameraUtility.GetWorldPositionInCamera(accessorySelectPortrait.transform.position + portraitBtnOffset, equipBarCamera, popupCamera2);
        popUpBubble2.Init(Language.Get("TUTORIAL_ACCESSORYEQUIP5", "TUTORIALS"), popUpTargetPos2, GUICamera.instance.camera, PopUpBubble.BubbleType.UpsideDown, false);

        // Ends when the bubble is no longer outroing or the top menu becomes active, whichever
        // comes first.
        while (popUpBubble2.IsOutroing && !towerController.topMenu.activeInHierarchy)
        {
            yield return null;
        }

        // Gives the top menu up to 2 seconds of scaled time to become active. On either exit, the
        // last bubble is sent out.
        timer = 2f;
        while(!towerController.topMenu.activeInHierarchy)
        {
            timer -= Time.deltaTime;
            if(timer <= 0f)
            {
                break;
            }
            yield return null;
        }
        popUpBubble2.OutroBubble(0f, false);
    }
    /// <summary>
    /// Has no body. PlayTutorial itself puts back the state it changed at each stage.
    /// </summary>
    public override void CleanUp()
    {
        
    }
    public override TutorialStep[] tutorialSteps{
        get{
            return _tutorialSteps;
        } set{
            _tutorialSteps = value;
        }
    }
    public override bool isGameStateValid
    {
        get
        {
            // The city counts only with no title screen, active dialogue, mission scroller, pause
            // screen, cinema bars or rewards showing, and with the character accepting input.
            bool validCity = CityController.instance != null && !TitleScreenController.instance.titleScreenActive && (DialogueTree.instance == null || !DialogueTree.instance.gameObject.activeInHierarchy) && !CityController.instance.communicator.MissionScrollerActive() && !CityController.instance.pauseScreen.gameObject.activeSelf && !GameUI.instance.showingCinemaBars && !CityReward.instance.showingRewards && CityController.instance.cityCharacter.AllowInput;
            // Either the idle city or an open tower qualifies, but the player must own at least
            // one accessory.
            return (validCity || TitanTowerController.instance != null) && Player.instance.accessories.Count > 0;
        }
    }
}
