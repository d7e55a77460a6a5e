/*
 * Walks the player through picking an accessory on the pre-battle screen, then waits for the go
 * button. The flow goes: intro finished, accessory bar opened, first accessory clicked, and at the
 * end the go button. Each wait resets a captured flag, adds a delegate that sets it to an event,
 * yields until it flips, and then removes the delegate. PlayTutorial reads
 * PreBattleController.Instance right away, so it relies on isGameStateValid having held.
 */
using System;
using System.Collections;
using UnityEngine;

public class Tutorial_AccessoryPreBattleEquip : Tutorial {
    /// <summary>
    /// A single step, so PlayTutorial ignores the step index it is given.
    /// </summary>
    TutorialStep[]    _tutorialSteps = new TutorialStep[]
    {
        new TutorialStep("Accessory PreBattle Equip and Usage"),
    };

    public override IEnumerator PlayTutorial(int stepIndex) {
        Debug.Log("Prebattle Equip Sequence");
        // Party editing and exit are disabled, with the exit grayed out, until the first accessory
        // has been clicked.
        PreBattleController.Instance.preBattleParty.SetInteractive(false);
        PreBattleController.Instance.exitButton.enabled = false;
        PreBattleController.Instance.exitButtonSprite.color = Color.gray;
        bool continueSequence = false;
        Action continueSequenceAction = delegate {
            continueSequence = true;
        };
        // The bubble appears only after the screen's intro ends.
        PreBattleController.Instance.FinishedIntro += continueSequenceAction;
        while (!continueSequence) {
            yield return null;
        }
        PreBattleController.Instance.FinishedIntro -= continueSequenceAction;
        PreBattleController.Instance.preBattleParty.EnableButtons(false);

        PopUpBubble popUpBubble = ObjectPool.GetObjectFromResource<PopUpBubble>("Prefabs/GUI/PopUpBubble", new Vector3());
        popUpBubble.SetLayer(LayerMask.NameToLayer("UI2"));
        AccessorySelectorBar accessorySelectorBar = PreBattleController.Instance.accessorySelectorBar;
        tk2dSprite  accessorySelectedSprite     = accessorySelectorBar.accessorySelectedSprite;
        Camera      accessorySelectCamera       = CameraUtility.GetCameraRenderingObject(accessorySelectedSprite.gameObject);
        Camera      popupCamera                 = CameraUtility.GetCameraRenderingObject(popUpBubble.gameObject);
        // Target is the selected-accessory sprite's position plus its bounds' max corner, mapped
        // from that sprite's camera into the bubble's camera on layer UI2.
        Vector3     popUpTargetPos              = CameraUtility.GetWorldPositionInCamera(accessorySelectedSprite.transform.position + accessorySelectedSprite.GetBounds().max, accessorySelectCamera, popupCamera);
        popUpBubble.Init(Language.Get("TUTORIAL_ACCESSORYBATTLE1", "TUTORIALS"), popUpTargetPos, GUICamera.instance.camera, PopUpBubble.BubbleType.None, false);

        continueSequence = false;
        accessorySelectorBar.barOpenBtn.OnClick += continueSequenceAction;
        while (!continueSequence) {
            yield return null;
        }
        accessorySelectorBar.barOpenBtn.OnClick -= continueSequenceAction;
        popUpBubble.OutroBubble(0, false);

        // The first accessory button is located only after the bar reports it has opened, so its
        // position is final.
        continueSequence = false;
        accessorySelectorBar.BarOpened += continueSequenceAction;
        while (!continueSequence) {
            yield return null;
        }
        accessorySelectorBar.BarOpened -= continueSequenceAction;

        AccessoryButton firstAccessoryBtn = accessorySelectorBar.accessoryButtons[0];
        popUpTargetPos                  = CameraUtility.GetWorldPositionInCamera(firstAccessoryBtn.transform.position + firstAccessoryBtn.accessorySprite.GetBounds().max, accessorySelectCamera, popupCamera);
        popUpBubble.Init(Language.Get("TUTORIAL_ACCESSORYBATTLE2", "TUTORIALS"), popUpTargetPos, GUICamera.instance.camera, PopUpBubble.BubbleType.None, false);

        // allowNonEquipExit stays false until the go button is clicked.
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

    public override void CleanUp() {
    }

    public override TutorialStep[] tutorialSteps {
        get {return _tutorialSteps;}
        set {_tutorialSteps = value;}
    }

    /// <summary>
    /// True only when the pre-battle controller exists, the loading cover allows initialisation and
    /// the player has at least one active accessory, because accessoryButtons[0] has to be present.
    /// </summary>
    public override bool isGameStateValid {
        get {
            return PreBattleController.Instance != null && LoadingScreenCover.allowInit && Player.instance.activeAccessories.Count > 0;
        }
    }
}
