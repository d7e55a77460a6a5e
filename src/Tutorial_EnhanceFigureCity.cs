/*
 * Guides the player to tap the city's tower button. It first freezes character input, waypoints,
 * communicator time, camera zoom and pan, the magnifier, the squad, the landmark and pause UI, and
 * the pause manager. It then shows a pop-up bubble beside the button and waits for a click before
 * restoring each of those settings. The button stays disabled until the bubble's intro finishes.
 * isGameStateValid lets the tutorial start only when no title screen, dialogue, mission scroller,
 * pause screen, cinema bars or rewards are showing and the city character accepts input.
 */
using UnityEngine;
using System.Collections;

public class Tutorial_EnhanceFigureCity : Tutorial 
{
	/// <summary>
	/// Added to the button's world position before it is converted into the bubble's camera space,
	/// so the bubble can sit away from the button.
	/// </summary>
	[Space]
	public Vector3 cityTowerBtnBubblePositionOffset;

	TutorialStep[] _tutorialSteps = new TutorialStep[] 
	{
		new TutorialStep("Enhance Figure City Step"),
	};

	#region implemented abstract members of Tutorial

	public override IEnumerator PlayTutorial (int stepIndex)
	{
		CityController cityController = CityController.instance;

		//Prevent actions from the player.
		cityController.cityCharacter.AllowInput = false;
		cityController.PreventManualWayPoint(true);
		cityController.communicator.pauseTime = true;
		// Halts any movement already in progress, because input is now blocked.
		cityController.cityCharacter.StopMove(autoTrigger: true, forceNotifyEndMove: true);
		cityController.pinchZoomer.allowPinchZoom = false;
		cityController.pinchZoomer.allowPan = false;
		cityController.pinchZoomer.allowDoubleClickZoomIn = false;
		cityController.magnifyingGlassObj.GetComponent<BoxCollider2D>().enabled = false;
		GameUI.instance.HideMySquad();
		GameUI.instance.HideAllLandmarksBut();
		GameUI.instance.communicator.SetActive(false);
		GameUI.instance.pauseButton.SetActive(false);
		PauseManager.instance.isEnabled = false;

		//Pop up to nag player to tap the tower button.
		PopUpBubble popUpBubble = ObjectPool.GetObjectFromResource<PopUpBubble>("Prefabs/GUI/PopUpBubble", Vector3.zero);
		popUpBubble.SetLayer(LayerMask.NameToLayer("UI"));
		Camera titanTowerBtnCamera = CameraUtility.GetCameraRenderingObject(CityController.instance.titanTowerBtnObj);
		Camera popupCamera = CameraUtility.GetCameraRenderingObject(popUpBubble.gameObject);
		// The button and the bubble may be drawn by different cameras, so the point is mapped from
		// the button's camera into the popup's camera.
		Vector3 popUpTargetPos = CameraUtility.GetWorldPositionInCamera(CityController.instance.titanTowerBtnObj.transform.position + cityTowerBtnBubblePositionOffset, titanTowerBtnCamera, popupCamera);
		popUpBubble.Init(Language.Get("TUTORIAL_SHORTCUTTOWER", "TUTORIALS"), popUpTargetPos, GUICamera.instance.camera, PopUpBubble.BubbleType.UpsideDown);

		tk2dUIItem towerBtnUIItem = CityController.instance.titanTowerBtnObj.GetComponent<tk2dUIItem>();
		// Clicks are blocked until the intro finishes. The click listener is only attached
		// afterwards, so an earlier tap would not count.
		towerBtnUIItem.enabled = false;

		yield return popUpBubble.WaitUntilIntroComplete();

		towerBtnUIItem.enabled = true;

		//Wait until player taps the tower button to continue.
		bool continueSequence = false;
		// The lambda sets a local flag that the loop below checks once per frame.
		System.Action continueSequenceAction = () => { continueSequence = true; };
		towerBtnUIItem.OnClick += continueSequenceAction;
		while(!continueSequence){ yield return null; }
		// The listener is detached so later taps on the tower button no longer reach this finished
		// coroutine.
		towerBtnUIItem.OnClick -= continueSequenceAction;

		popUpBubble.OutroBubble();

		//Allow actions.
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

	public override void CleanUp ()
	{
	}

	public override TutorialStep[] tutorialSteps 	{
		get 		{
			return _tutorialSteps;
		}
		set 		{
			_tutorialSteps = value;
		}
	}

	public override bool isGameStateValid 	{
		get 		{
			// Every condition must hold at once. DialogueTree may be absent, and that counts as no
			// dialogue showing.
			return CityController.instance != null 
			&& !TitleScreenController.instance.titleScreenActive
			&& (DialogueTree.instance == null || !DialogueTree.instance.gameObject.activeInHierarchy)
			&& (!CityController.instance.communicator.MissionScrollerActive()
				&& !CityController.instance.pauseScreen.gameObject.activeSelf
				&& !GameUI.instance.showingCinemaBars
				&& !CityReward.instance.showingRewards)
			&& CityController.instance.cityCharacter.AllowInput;
		}
	}

	#endregion
}
