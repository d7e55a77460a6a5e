/*
 * Interrupts the player's first cast to explain the cast meter, then lets the battle carry on. It
 * listens on the player meter for a cast start, which supplies the meter and ability button used
 * afterwards. The enemy AI is switched off and the game is frozen halfway through the cast. Two
 * bubbles are shown, each dismissed by a tap, and then time resumes. The enemy AI comes back only
 * after that meter reports the ability as used.
 */
using UnityEngine;
using System;
using System.Collections;

public class Tutorial_BattleFirstCast : Tutorial
{
    private TutorialStep[] _tutorialSteps = new TutorialStep[]
    {
        new TutorialStep ("First Cast")
    };

    public override IEnumerator PlayTutorial(int stepIndex)
    {
        //wait for the player's first cast start
        bool continueSequence = false;
        ActionMeter actionMeter = null;
        AbilityButton abilityButton = null;
        // Stores the meter and button from the event, so the pause timing and the bubble use the
        // cast that actually started.
        Action<ActionMeter, AbilityButton> handleCastStarted = (ActionMeter meter, AbilityButton btn) =>
        {
            continueSequence = true;
            actionMeter = meter;
            abilityButton = btn;
        };
        BattleController.instance.playerActionMeter.CastStartedAbility += handleCastStarted;
        yield return new WaitUntil(() => { return continueSequence; });
        BattleController.instance.playerActionMeter.CastStartedAbility -= handleCastStarted;
        PlayerAI enemyAI = BattleController.instance.enemyActionMeter.GetComponent<PlayerAI>();
        // Stays disabled until the player's ability lands, so the enemy cannot act during the
        // explanation.
        enemyAI.isEnabled = false;

        //wait a split second, then just go for it
        yield return new WaitForSeconds(abilityButton.abilityData.castTime * 0.5f);
        PauseManager.instance.isEnabled = false;
        // A timeScale of 0 freezes the battle. PauseManager stays disabled for exactly as long as
        // time is frozen.
        Time.timeScale = 0;

        //put up a bubble
        Vector3 bubblePosition = actionMeter.fillCastSprite.transform.position + new Vector3(actionMeter.fillCastSprite.width, 0f);
        PopUpBubble popUpBubble = ObjectPool.GetObjectFromResource<PopUpBubble>("Prefabs/GUI/PopUpBubble", new Vector3());
        popUpBubble.SetLayer(LayerMask.NameToLayer("UI"));
        popUpBubble.Init(Language.Get("PURPLECHARGE", "TUTORIALS"), bubblePosition, GUICamera.instance.camera, PopUpBubble.BubbleType.None);
        yield return popUpBubble.WaitUntilIntroComplete();

        //wait for a tap
        yield return new WaitForTap();

        //bubble part 2
        popUpBubble.Init(Language.Get("PURPLECHARGE2", "TUTORIALS"), bubblePosition, GUICamera.instance.camera, PopUpBubble.BubbleType.None);
        yield return popUpBubble.WaitUntilIntroComplete();

        //wait for another tap
        yield return new WaitForTap();

        //outro bubble
        popUpBubble.OutroBubble(0f, false);

        PauseManager.instance.isEnabled = true;
        Time.timeScale = 1;

        //continue unpause, wait for the player's cast to get used
        continueSequence = false;
        Action<ActionMeter, Character, AbilityData> handleAbilityUsed = (ActionMeter x, Character y, AbilityData z) =>
        {
            continueSequence = true;
        };
        // Subscribed on the meter captured from the cast event. Any ability use it reports ends
        // the wait.
        actionMeter.AbilityUsed += handleAbilityUsed;
        yield return new WaitUntil(() => { return continueSequence; });
        actionMeter.AbilityUsed -= handleAbilityUsed;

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
            // Valid only while a battle exists and is running.
            return BattleController.instance != null && BattleController.instance.isBattleRunning;
        }
    }
}
