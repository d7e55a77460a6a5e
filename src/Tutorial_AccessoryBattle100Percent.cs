/*
 * Prompts the player to use a fully charged accessory during battle. The tutorial is valid only
 * after the battle has started, with an accessory equipped (uid 0 or higher), its fill amount at 1
 * or more, and the battle not already waiting. PlayTutorial forces the battle to wait and points a
 * bubble at the accessory button. On the first click it activates the accessory and dismisses the
 * bubble.
 */
using System;
using UnityEngine;
using System.Collections;

public class Tutorial_AccessoryBattle100Percent : Tutorial {
	
	private TutorialStep[] _tutorialSteps = new TutorialStep[]{
		new TutorialStep("Accessory Battle Use At 100%"),
	};
	
	public override TutorialStep[] tutorialSteps{
		get{
			return _tutorialSteps;
		}
		
		set {
			_tutorialSteps = value;
		}
	}
	#region implemented abstract members of Tutorial
	
	public override bool isGameStateValid{
		get {
			// A fill of exactly 1f passes the check, so the prompt can appear on the frame
			// charging completes.
			return (BattleController.instance != null && BattleController.instance.battleStarted && BattleController.instance.playerAccessoryButton.accessoryUid >= 0 &&
			        BattleController.instance.playerAccessoryButton.currentFillAmount >= 1f && !BattleController.instance.waiting);
		}
	}
	
	public override IEnumerator PlayTutorial(int stepIndex){
        BattleController.instance.ForceStartWaiting();

        PopUpBubble popUpBubble = ObjectPool.GetObjectFromResource<PopUpBubble>("Prefabs/GUI/PopUpBubble");
        popUpBubble.SetLayer(LayerMask.NameToLayer("UI"));

        tk2dBaseSprite accessoryBtnSprite = BattleController.instance.playerAccessoryButton.backingFillSprite;
        Camera accessoryBtnCamera = CameraUtility.GetCameraRenderingObject(accessoryBtnSprite.gameObject);
        Camera popupCamera = CameraUtility.GetCameraRenderingObject(popUpBubble.gameObject);

        // Adding the sprite bounds' max corner to its position aims the bubble near the
        // upper-right part of the button before it is converted to the bubble's camera.
        Vector3 popUpTargetPos = CameraUtility.GetWorldPositionInCamera(accessoryBtnSprite.transform.position + accessoryBtnSprite.GetBounds().max, accessoryBtnCamera, popupCamera);
        popUpBubble.Init(Language.Get("TUTORIAL_ACCESSORYBATTLE4", "TUTORIALS"), popUpTargetPos, GUICamera.instance.camera);

        // Set by the click handler below; the coroutine yields one frame at a time until it flips.
        bool continueSequence = false;
        Action continueSequenceAction = delegate() {
            continueSequence = true;
        };

        BattleController.instance.playerAccessoryButton.uiItem.OnClick += continueSequenceAction;

        while(!continueSequence){
            yield return null;
        }

        BattleController.instance.playerAccessoryButton.uiItem.OnClick -= continueSequenceAction;
        // The accessory is activated directly once the tutorial click is seen.
        BattleController.instance.playerAccessoryButton.ForceActivateAccessory();

        popUpBubble.OutroBubble();
	}
	
	public override void CleanUp(){
		
	}
	#endregion
}
