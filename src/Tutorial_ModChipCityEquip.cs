/*
 * Runs a city coroutine that points the player at the tower button. It locks city input, camera
 * gestures and UI, shows a bubble and waits for a tap, then branches on HasCharacterAtLevel(5).
 * With such a character it enables the tower button and waits for a click. Without one it shows
 * two more tapped prompts and enables the button as the last bubble leaves. Both branches end by
 * restoring the input and UI settings changed at the start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Tutorial_ModChipCityEquip : Tutorial
{

	[Space]
	public Vector3 cityTowerBtnBubblePositionOffset;

	private TutorialStep[] _tutorialSteps = new TutorialStep[]
	{
        new TutorialStep("Equip New ModChip")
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

	public override bool isGameStateValid
	{
		get
		{
			// Valid only when the city is idle, using the same idle checks as the tower tutorial
			// but with no level requirement and no tower alternative. With no city controller, the
			// first check short-circuits and nothing else is read.
			return CityController.instance != null && !TitleScreenController.instance.titleScreenActive && (DialogueTree.instance == null || !DialogueTree.instance.gameObject.activeInHierarchy) && 
				!CityController.instance.communicator.MissionScrollerActive() && !CityController.instance.pauseScreen.gameObject.activeSelf && !GameUI.instance.showingCinemaBars && !CityReward.instance.showingRewards && CityController.instance.cityCharacter.AllowInput;
		}
	}

	public override IEnumerator PlayTutorial(int stepIndex)
	{
		//Disable input
		CityController.instance.cityCharacter.AllowInput = false;
		CityController.instance.PreventManualWayPoint(true);
		CityController.instance.communicator.pauseTime = true;
		CityController.instance.cityCharacter.StopMove();
		CityController.instance.pinchZoomer.allowPinchZoom = false;
		CityController.instance.pinchZoomer.allowPan = false;
		CityController.instance.pinchZoomer.allowDoubleClickZoomIn = false;
		CityController.instance.magnifyingGlassObj.GetComponent<BoxCollider2D>().enabled = false;
		GameUI.instance.HideMySquad();
		GameUI.instance.HideAllLandmarksBut(null);
		GameUI.instance.communicator.SetActive(false);
		GameUI.instance.pauseButton.SetActive(false);
		PauseManager.instance.isEnabled = false;

		PopUpBubble popUpBubble = ObjectPool.GetObjectFromResource<PopUpBubble>("Prefabs/GUI/PopUpBubble", Vector3.zero);
		popUpBubble.SetLayer(LayerMask.NameToLayer("UI"));
		Camera titanTowerBtnCamera = CityController.instance.titanTowerBtnObj.GetCameraRenderingObject();
		Camera popupCamera = popUpBubble.gameObject.GetCameraRenderingObject();
		// The button position plus the offset is mapped from the tower button's camera into the
		// bubble's camera. Both branches reuse the result.
		Vector3 popUpTargetPos = CameraUtility.GetWorldPositionInCamera(CityController.instance.titanTowerBtnObj.transform.position + cityTowerBtnBubblePositionOffset, titanTowerBtnCamera, popupCamera);
		popUpBubble.InitWithoutTail(Language.Get("TUTORIAL_MODCHIP1", "TUTORIALS"), popUpTargetPos, GUICamera.instance.camera, PopUpBubble.BubbleType.UpsideDown, true);
		tk2dUIItem towerBtnUIItem = CityController.instance.titanTowerBtnObj.GetComponent<tk2dUIItem>();
		// The tower button stays unclickable until one of the branches below enables it.
		towerBtnUIItem.enabled = false;

		yield return popUpBubble.WaitUntilIntroComplete();
		yield return new WaitForTap();

		// The branch is chosen after the first tap, not when the coroutine starts.
		if (Player.instance.HasCharacterAtLevel(5))
		{
			// If player has level 5 character proceed to open tower
			towerBtnUIItem.enabled = true;
		    // Init is called on the bubble that is already showing, with no intro wait, so the
		    // click can be made at once.
		    popUpBubble.Init(Language.Get("TUTORIAL_REMOTETOWER", "TUTORIALS"), popUpTargetPos, GUICamera.instance.camera, PopUpBubble.BubbleType.UpsideDown, true, false);

			// Wait for tower open
			bool continueSequence = false;
			// The flag is set by the tower button's OnClick, and the handler is removed after the
			// first click.
			System.Action continueSequenceAction = () => { continueSequence = true; };
			towerBtnUIItem.OnClick += continueSequenceAction;
			while (!continueSequence) yield return null;
			towerBtnUIItem.OnClick -= continueSequenceAction;

			popUpBubble.OutroBubble();
		}
		else 
		{
			// Else, suggest to level up a character to level 5
			popUpBubble.InitWithoutTail(Language.Get("TUTORIAL_MODCHIP2B", "TUTORIALS"), popUpTargetPos, GUICamera.instance.camera, PopUpBubble.BubbleType.UpsideDown, true);
			yield return popUpBubble.WaitUntilIntroComplete();
			yield return new WaitForTap();

			popUpBubble.Init(Language.Get("TUTORIAL_MODCHIP6", "TUTORIALS"), popUpTargetPos, GUICamera.instance.camera, PopUpBubble.BubbleType.UpsideDown, true, false);
			yield return popUpBubble.WaitUntilIntroComplete();
			yield return new WaitForTap();

			// The tower button is enabled as the outro begins, and input is restored only after
			// WaitUntilOutroComplete returns.
			popUpBubble.OutroBubble(0, true);
			towerBtnUIItem.enabled = true;
			yield return popUpBubble.WaitUntilOutroComplete();
		}

		//Re-enable input
		PauseManager.instance.isEnabled = true;
		// StopMove from the start has no counterpart, so the character only regains input and does
		// not resume a path.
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
	}

	public override void CleanUp()
	{
	}
}
