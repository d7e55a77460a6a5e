/*
 * Explains how the accessory charges, and is valid once a battle has started with an accessory
 * equipped (uid 0 or higher). PlayTutorial forces the battle to wait and holds until the accessory
 * button reports entered. It then shows a bubble at the button and waits for the bubble's intro
 * and then any tap. Afterwards it dismisses the bubble and ends the forced wait.
 */
using UnityEngine;
using System.Collections;

public class Tutorial_AccessoryBattleUsage : Tutorial {

	private TutorialStep[] _tutorialSteps = new TutorialStep[]{
		new TutorialStep("Accessory Battle How to Charge"),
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
			return (BattleController.instance != null && BattleController.instance.battleStarted && BattleController.instance.playerAccessoryButton.accessoryUid >= 0);
		}
	}
	
	public override IEnumerator PlayTutorial(int stepIndex){
        BattleController.instance.ForceStartWaiting();
        // The bubble is created and positioned only after the accessory button reports entered.
        yield return new WaitUntil(delegate(){return BattleController.instance.playerAccessoryButton.entered;});

        PopUpBubble popUpBubble = ObjectPool.GetObjectFromResource<PopUpBubble>("Prefabs/GUI/PopUpBubble");
        popUpBubble.SetLayer(LayerMask.NameToLayer("UI"));

        tk2dBaseSprite accessoryBtnSprite = BattleController.instance.playerAccessoryButton.backingFillSprite;
        Camera accessoryBtnCamera = CameraUtility.GetCameraRenderingObject(accessoryBtnSprite.gameObject);
        Camera popupCamera = CameraUtility.GetCameraRenderingObject(popUpBubble.gameObject);

        // Offset by the sprite bounds' max corner, the same way as in the 100% accessory prompt.
        Vector3 popUpTargetPos = CameraUtility.GetWorldPositionInCamera(accessoryBtnSprite.transform.position + accessoryBtnSprite.GetBounds().max, accessoryBtnCamera, popupCamera);
        popUpBubble.Init(Language.Get("TUTORIAL_ACCESSORYBATTLE3", "TUTORIALS"), popUpTargetPos, GUICamera.instance.camera);

        yield return popUpBubble.WaitUntilIntroComplete();

        // Any tap moves on; unlike the 100% prompt, it does not need to be on the accessory
        // button.
        yield return new WaitForTap();

        popUpBubble.OutroBubble();

        // Pairs with the ForceStartWaiting at the start, so the battle resumes only after the
        // bubble is dismissed.
        BattleController.instance.ForceEndWaiting();
    }
	
	public override void CleanUp(){
		
	}
	#endregion
}
