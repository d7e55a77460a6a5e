/*
 * Explains the first channel by freezing the battle shortly after it starts. It waits for
 * ChannelStarted on the player meter and records the caster, then disables the enemy AI. One
 * second later it freezes time and shows two tap-advanced bubbles next to the caster's channel
 * fill. It then restores time, pausing and the AI.
 */
using UnityEngine;
using System;
using System.Collections;

public class Tutorial_BattleFirstChannel : Tutorial
{
    private TutorialStep[] _tutorialSteps = new TutorialStep[]
    {
        new TutorialStep ("First Channel")
    };

    public override IEnumerator PlayTutorial(int stepIndex)
    {
        // Pausing is disabled before the channel even starts. It stays off through the whole
        // sequence, until time is restored.
        PauseManager.instance.isEnabled = false;

        //wait for the player's first channel start
        bool continueSequence = false;
        Character casterCharacter = null;
        Action<AbilityData, Character> handleChannelStarted = (AbilityData ability, Character character) =>
        {
            continueSequence = true;
            // The caster is kept so the bubble can be placed on the matching meter.
            casterCharacter = character;
        };
        BattleController.instance.playerActionMeter.ChannelStarted += handleChannelStarted;
        yield return new WaitUntil(() => { return continueSequence; });
        BattleController.instance.playerActionMeter.ChannelStarted -= handleChannelStarted;

        PlayerAI enemyAI = BattleController.instance.enemyActionMeter.GetComponent<PlayerAI>();
        enemyAI.isEnabled = false;

        // Scaled time, so the channel visibly progresses for one second before the freeze.
        yield return new WaitForSeconds(1f);

        Time.timeScale = 0;

        //put up a bubble
        ActionMeter actionMeter = casterCharacter == BattleController.instance.playerCharacter.character ? BattleController.instance.playerActionMeter : BattleController.instance.enemyActionMeter;
        // Placed at the right end of the channel fill sprite: its position plus its width on x.
        Vector3 bubblePosition = actionMeter.fillChannelSprite.transform.position + new Vector3(actionMeter.fillChannelSprite.width, 0f);
        PopUpBubble popUpBubble = ObjectPool.GetObjectFromResource<PopUpBubble>("Prefabs/GUI/PopUpBubble", new Vector3());
        popUpBubble.SetLayer(LayerMask.NameToLayer("UI"));
        popUpBubble.Init(Language.Get("TUTORIAL_CHANNEL1", "TUTORIALS"), bubblePosition, GUICamera.instance.camera, PopUpBubble.BubbleType.None);

        //wait for a tap
        yield return new WaitForTap();

        //bubble part 2
        popUpBubble.Init(Language.Get("TUTORIAL_CHANNEL2", "TUTORIALS"), bubblePosition, GUICamera.instance.camera, PopUpBubble.BubbleType.None);

        //wait for another tap
        yield return new WaitForTap();

        //outro bubble
        popUpBubble.OutroBubble(0f, false);

        Time.timeScale = 1;
        PauseManager.instance.isEnabled = true;

        //allow the enemy to use abilities again
        enemyAI.isEnabled = true;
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
            return BattleController.instance != null && BattleController.instance.isBattleRunning;
        }
    }
}
