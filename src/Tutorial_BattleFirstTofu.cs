/*
 * Freezes the battle at the first tofu pickup and shows a tap hand and a bubble on it. It resumes
 * once that pickup is collected. Pickup input is disabled while the pointers are placed, then
 * enabled so the player can tap. Time, SFX and pausing are all restored after collection.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Tutorial_BattleFirstTofu : Tutorial
{
    private TutorialStep[] _tutorialSteps = new TutorialStep[]
    {
        new TutorialStep ("First Tofu")
    };

    public override IEnumerator PlayTutorial(int stepIndex)
    {
        // Spawn chances are reset before the pickups are gathered.
        BattleObjectManager.instance.ResetSpawnChances();

        List<TofuPickup> allTofuPickups = BattleObjectManager.instance.GetAllObjects<TofuPickup>();
        int len = allTofuPickups.Count;
        // Blocks taps on every pickup, so none can be collected before the hand and bubble appear.
        // Input is re-enabled once both are placed.
        for (int i = 0; i < len; i++)
        {
            allTofuPickups[i].uiItem.enabled = false;
        }

        PauseManager.instance.isEnabled = false;

        // Runs at normal time until the battle's waiting flag clears.
        yield return new WaitWhile(() => { return BattleController.instance.waiting; });

        Time.timeScale = 0;
        // SFX are paused together with the time freeze and unpaused right after collection.
        GFAudioManager.instance.PauseGroup(GFAudioManager.SFX_GROUP);

        // Relies on the list being non-empty. isGameStateValid requires GetObject<TofuPickup>() to
        // return an object.
        TofuPickup firstPickup = allTofuPickups[0];
        // The same z shift is applied to the hand's position and to the bubble's target.
        Vector3 uiOffset = new Vector3(0f, 0f, -30f);
        TutorialHands tutorialHands = ObjectPool.GetObjectFromResource<TutorialHands>("Prefabs/GUI/Tutorial/Tutorial_Hands_Battle", new Vector3(), true);
        tutorialHands.gameObject.SetLayerRecursively(LayerMask.NameToLayer("UI"));
        tutorialHands.ShowTap(firstPickup.transform.position + uiOffset);

        PopUpBubble popUpBubble = ObjectPool.GetObjectFromResource<PopUpBubble>("Prefabs/GUI/PopUpBubble", new Vector3());
        popUpBubble.SetLayer(LayerMask.NameToLayer("UI"));
        Camera pickupCamera = CameraUtility.GetCameraRenderingObject(firstPickup.gameObject);
        Camera popupCamera = CameraUtility.GetCameraRenderingObject(popUpBubble.gameObject);
        Vector3 popUpTargetPos = CameraUtility.GetWorldPositionInCamera(firstPickup.transform.position + uiOffset, pickupCamera, popupCamera);
        popUpBubble.Init(Language.Get("TUTORIAL_TOFU1", "TUTORIALS"), popUpTargetPos, GUICamera.instance.camera, PopUpBubble.BubbleType.UpsideDown, true);

        for (int i = 0; i < len; i++)
        {
            allTofuPickups[i].uiItem.enabled = true;
        }

        // Only the first pickup's collected flag ends the wait. Collecting other pickups does not.
        yield return new WaitUntil(() => { return firstPickup.collected; });

        GFAudioManager.instance.UnPauseGroup(GFAudioManager.SFX_GROUP);
        ObjectPool.PoolObject(tutorialHands.gameObject);
        popUpBubble.OutroBubble(0f, true);

        Time.timeScale = 1;
        PauseManager.instance.isEnabled = true;
    }
    public override void CleanUp()
    {

    }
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
            // Also requires at least one tofu pickup to exist in the running battle.
            return BattleController.instance != null && BattleController.instance.isBattleRunning && BattleObjectManager.instance.GetObject<TofuPickup>() != null;
        }
    }
}
