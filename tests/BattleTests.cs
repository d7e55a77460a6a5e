/*
 * Runs battles through the engine host from a seeded save. Each test resets the engine and writes
 * the party and tutorial flags into PlayerPrefs. It then builds the objects that outlive scenes,
 * starts the battle, and steps frames until a condition holds or its budget runs out. Helpers tap
 * ability buttons like a touch would, auto-attack while the player's meter is idle, reach the
 * opponent's AI, and find the one showing tutorial bubble. Dispose fails any test whose game code
 * reported an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The battle and the four battle tutorials.
public class BattleTests : IDisposable
{
	/// <summary>
	/// xUnit builds a new instance per test and disposes it after, so this check covers exactly one
	/// test's run.
	/// </summary>
	public void Dispose() { Assert.Empty(EngineHost.Exceptions); }

	/// <summary>
	/// These names form the PlayerPrefs keys "TutorialStepDone_" + step. Battle marks every one
	/// done except the tutorial under test, so at most one battle tutorial can start.
	/// </summary>
	static readonly string[] Steps = { "First Cast", "First Channel", "First Tofu", "Battle Tutorial Part 2" };

	// A save with the party (level-1 figures by uid; every battle step but the tutorial's done), the
	// objects that live across scenes, and the battle against the opponents, run until it runs.
	static BattleController Battle(int[] party, BattleConfiguration opponents, string tutorial = null)
	{
		EngineHost.Reset();
		// For party {0, 2} this writes characters [{"_uid":0,"_level":1},{"_uid":2,"_level":1}]
		// and activeParty [0,1]. activeParty holds indices into characters, not uids.
		PlayerPrefs.SetString("Player", "{\"characters\":[" + string.Join(",", party.Select(u => "{\"_uid\":" + u + ",\"_level\":1}")) + "],\"activeParty\":[" + string.Join(",", party.Select((u, i) => i)) + "]}");
		// With tutorial null, all four steps are marked done and no tutorial runs.
		foreach (string step in Steps.Where(s => s != tutorial))
			PlayerPrefs.SetInt("TutorialStepDone_" + step, 1);
		// StartBattle loads BATTLE_SCENE by name, and this factory makes that load instantiate the
		// Battle prefab.
		EngineHost.RegisterScene(BattleController.BATTLE_SCENE, () => UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/Battle/Battle")));
		new GameObject("GameManager").AddComponent<GameManager>();
		new GameObject("Player").AddComponent<Player>();
		new GameObject("Audio").AddComponent<GFAudioManager>();
		if (tutorial != null) new GameObject("Tutorials").AddComponent<TutorialManager>();
		BattleController.StartBattle(opponents);
		Until(() => BattleController.instance != null && BattleController.instance.isBattleRunning, 5f);
		return BattleController.instance;
	}

	static BattleConfiguration Opponents(int level, params int[] uids) =>
		new BattleConfiguration { figures = uids.Select(u => new TournamentRoundFigureData { characterUID = u, level = level }).ToArray() };

	/// <summary>
	/// Each pass invokes each before the frame and adds 1/30 to t, so a budget of 1.1 allows up to
	/// 33 frames. The final assert turns a timeout into a failure instead of a silent pass.
	/// </summary>
	static void Until(Func<bool> done, float seconds, Action each = null)
	{
		for (float t = 0f; t < seconds && !done(); t += 1f / 30f) { each?.Invoke(); EngineHost.Frame(); }
		Assert.True(done());
	}

	static void Tap(ActionMeter meter, int ability) => EngineHost.Tap(meter.abilityButtons[ability].GetComponent<tk2dUIItem>());

	// Casts the first ability whenever the player's meter is idle.
	static Action Attack(BattleController b) => () => { if (!b.playerActionMeter.isBusy && b.isBattleRunning && !b.waiting) Tap(b.playerActionMeter, 0); };

	static BattleObjectManager Pickups => BattleObjectManager.instance;

	static PlayerAI AI(BattleController b) => b.enemyActionMeter.GetComponent<PlayerAI>();

	// The bubble showing, with the text of the key, at the position when given.
	static PopUpBubble Bubble(string key, Vector3? at = null)
	{
		// Single also fails when no bubble, or more than one, is showing.
		PopUpBubble bubble = UnityEngine.Object.FindObjectsOfType<PopUpBubble>().Single(x => x.IsShowing);
		Assert.Equal(Language.Get(key, "TUTORIALS"), bubble.GetComponentInChildren<TMPro.TextMeshPro>().text);
		if (at != null) Assert.Equal(at.Value, bubble.transform.position);
		return bubble;
	}

	/// <summary>
	/// The right end of the fill bar: its position moved along x by its width, where the tutorial
	/// bubbles are expected to sit.
	/// </summary>
	static Vector3 End(FillSprite fill) => fill.transform.position + new Vector3(fill.width, 0f);

	/// <summary>
	/// Lets a second pass before tapping a fixed point that lies inside the default 1024×768
	/// screen.
	/// </summary>
	static void TapScreen() { EngineHost.Run(1f); EngineHost.Tap(new Vector2(500f, 400f)); }

	[Fact]
	public void Battle_TapsCastOrChannel_AIAttacks_FallenSwapped_EndsWhenASideIsDown_PickupsCollected()
	{
		// Opponents at level 1 with uids 2 and 3. With the AI off and no tofu spawning, only the
		// player's taps change hit points.
		BattleController b = Battle(new[] { 1 }, Opponents(1, 2, 3));
		ActionMeter meter = b.playerActionMeter;
		AI(b).isEnabled = false;
		Pickups.spawnChanceTofu = 0f;
		Character me = b.playerCharacter.character, first = b.enemyCharacter.character;
		var hits = new List<DamageResult>();
		first.IncomingDamage += hits.Add;
		string log = "";
		meter.CastStartedAbility += (m, button) => log += "cast ";
		meter.ChannelStarted += (a, c) => log += "channel ";
		meter.AbilityUsed += (m, c, a) => log += "used ";

		// A cast hits once its cast time is over (a tap meanwhile starts nothing); a channel once a second.
		Tap(meter, 0);
		// Tapped while the cast is under way, so log stays "cast " and no channel begins.
		Tap(meter, 1);
		// Nothing is used at 0.8 s, and one hit of 18 has landed by 1.1 s, so the cast completes
		// between those times.
		EngineHost.Run(0.8f);
		Assert.Equal("cast ", log);
		EngineHost.Run(0.3f);
		Assert.Equal(18, hits.Single().damage);
		Tap(meter, 1);
		// 3.1 s of channel adds three "used": one per elapsed second.
		EngineHost.Run(3.1f);
		Assert.Equal("cast used channel used used used ", log);
		// Hit points fall by totalDamage, not damage, summed over the cast hit and the three
		// channel hits.
		Assert.Equal(first.maxHitPoints - hits.Sum(h => h.totalDamage), first.hitPoints);

		// The opponent attacks only while its AI is on.
		EngineHost.Run(2f);
		// Two seconds with the AI off leave the player's figure untouched.
		Assert.Equal(me.maxHitPoints, me.hitPoints);
		AI(b).isEnabled = true;
		Until(() => me.hitPoints < me.maxHitPoints, 3f);
		AI(b).isEnabled = false;

		// Pickups appear while the battle runs; a tap collects one.
		Pickups.spawnChanceTofu = 1f;
		// The spawn chance of 1 makes a tofu appear within 1.1 s. The chance is then reset to 0 so
		// no second tofu replaces it before the tap.
		Until(() => Pickups.GetObject<TofuPickup>() != null, 1.1f);
		TofuPickup tofu = Pickups.GetObject<TofuPickup>();
		Pickups.spawnChanceTofu = 0f;
		EngineHost.Tap(tofu.uiItem);
		// Collecting removes the tofu from the manager, so GetObject returns null again.
		Assert.True(tofu.collected && Pickups.GetObject<TofuPickup>() == null);

		// The fallen opponent is swapped for the next while the battle waits; the battle ends with the last.
		int ended = 0;
		// BattleEnded counts firings, so the later assert also checks that it fired exactly once.
		b.BattleEnded += () => ended++;
		Until(() => first.hitPoints == 0, 30f, Attack(b));
		// The opponent at 0 hit points leaves the battle waiting before the swap.
		Assert.True(b.waiting);
		Until(() => !b.waiting, 1.1f);
		Character second = b.enemyCharacter.character;
		// The next opponent enters at full hit points.
		Assert.True(second != first && second.hitPoints == second.maxHitPoints);
		Until(() => !b.isBattleRunning, 30f, Attack(b));
		Assert.Equal(new[] { 1, 0 }, new[] { ended, second.hitPoints });
		// After the end, a tap no longer starts an action.
		Tap(meter, 0);
		Assert.False(meter.isBusy);
	}

	[Fact]
	public void PlayersFallenFigureIsSwappedForTheNextAlive_TheLastFallEndsTheBattle()
	{
		// A single level-20 opponent (uid 4) beats both level-1 figures without any player input.
		// Log indices are positions in the active party.
		BattleController b = Battle(new[] { 0, 2 }, Opponents(20, 4));
		var party = Player.instance.activeParty;
		string log = "";
		b.CharacterSwappedOut += c => log += "out " + party.IndexOf(c) + " ";
		b.CharacterSwappedIn += c => log += "in " + party.IndexOf(c) + " ";
		b.BattleEnded += () => log += "end";

		Until(() => party[0].hitPoints == 0, 20f);
		// The fallen figure is swapped out at once, but the next one comes in only after the wait.
		Assert.True(log == "out 0 " && b.waiting && b.numAliveInPlayerParty == 1);
		Until(() => log == "out 0 in 1 ", 1.1f);
		Assert.True(b.playerCharacter.character == party[1] && !b.waiting);
		Until(() => log.EndsWith("end"), 20f);
		Assert.True(log == "out 0 in 1 end" && b.playerCharacter.character == party[1] && !b.isBattleRunning && b.numAliveInPlayerParty == 0);
		EngineHost.Run(3f);
		// After the end the opponent's meter stays idle, so its AI no longer acts.
		Assert.False(b.enemyActionMeter.isBusy);
	}

	[Fact]
	public void FirstCast_StopsAI_FreezesHalfwayForTwoBubbles_AIBackOnceTheCastIsUsed()
	{
		// The extra frame lets the tutorial start before the first tap.
		BattleController b = Battle(new[] { 1 }, Opponents(1, 2), "First Cast");
		EngineHost.Frame();
		Tap(b.playerActionMeter, 0);
		Assert.False(AI(b).isEnabled);
		// Time freezes partway through the cast. The fill range 0.45–0.6 checks that the freeze
		// comes about halfway.
		Until(() => Time.timeScale == 0f, 0.6f);
		FillSprite fill = b.playerActionMeter.fillCastSprite;
		Assert.InRange(fill.fill, 0.45f, 0.6f);
		Assert.False(PauseManager.instance.isEnabled);
		// Both bubbles sit at the end of the cast bar. Time stays frozen between them, and the
		// pause button is off meanwhile.
		PopUpBubble bubble = Bubble("PURPLECHARGE", End(fill));
		TapScreen();
		Bubble("PURPLECHARGE2", End(fill));
		Assert.Equal(0f, Time.timeScale);
		TapScreen();
		// After the second bubble, time and pause come back but the AI stays off until the cast is
		// used.
		Assert.True(!bubble.IsShowing && Time.timeScale == 1f && PauseManager.instance.isEnabled && !AI(b).isEnabled);
		// The AI returns within 0.6 s, once the cast has hit the opponent.
		Until(() => AI(b).isEnabled, 0.6f);
		Assert.True(b.enemyCharacter.character.hitPoints < b.enemyCharacter.character.maxHitPoints);
	}

	[Fact]
	public void FirstChannel_StopsAI_FreezesASecondInForTwoBubbles_ThenTimeAndAIBack()
	{
		BattleController b = Battle(new[] { 1 }, Opponents(1, 2), "First Channel");
		EngineHost.Frame();
		Assert.False(PauseManager.instance.isEnabled);
		Tap(b.playerActionMeter, 1);
		Assert.False(AI(b).isEnabled);
		// Time still runs at 0.9 s into the channel and is frozen by 1.1 s.
		EngineHost.Run(0.9f);
		Assert.Equal(1f, Time.timeScale);
		Until(() => Time.timeScale == 0f, 0.2f);
		Bubble("TUTORIAL_CHANNEL1", End(b.playerActionMeter.fillChannelSprite));
		TapScreen();
		Bubble("TUTORIAL_CHANNEL2");
		Assert.False(AI(b).isEnabled);
		TapScreen();
		// The channel is still running when time resumes.
		Assert.True(Time.timeScale == 1f && AI(b).isEnabled && PauseManager.instance.isEnabled && b.playerActionMeter.isBusy);
	}

	[Fact]
	public void FirstTofu_LocksPickups_FreezesTimeAndSoundOnceNotWaiting_CollectingResumes()
	{
		BattleController b = Battle(new[] { 1 }, Opponents(1, 2), "First Tofu");
		AI(b).isEnabled = false;
		// 44100 × 30 samples at 44100 Hz on one channel make a 30 s clip, which is still playing
		// when the test checks it.
		AudioSource sound = GFAudioManager.instance.PlayClip(AudioClip.Create("sfx", 44100 * 30, 1, 44100, false));
		Pickups.spawnChanceTofu = 1f;
		Until(() => Pickups.GetObject<TofuPickup>() != null, 1.1f);
		b.ForceStartWaiting();
		EngineHost.Frame();
		TofuPickup tofu = Pickups.GetObject<TofuPickup>();
		// By now the tutorial has set the spawn chance to 0.2, and while the battle waits a tap
		// neither collects the tofu nor stops time.
		Assert.Equal(0.2f, Pickups.spawnChanceTofu);
		EngineHost.Tap(tofu.uiItem);
		Assert.True(!tofu.collected && !tofu.uiItem.enabled && Time.timeScale == 1f);

		b.ForceEndWaiting();
		EngineHost.Frame();
		// Once waiting ends, the tutorial freezes time and sound, turns pause off, and makes the
		// tofu tappable.
		Assert.True(Time.timeScale == 0f && !sound.isPlaying && !PauseManager.instance.isEnabled && tofu.uiItem.enabled);
		TutorialHands hands = UnityEngine.Object.FindObjectOfType<TutorialHands>();
		// The hand sits on the tofu, 30 units lower on z.
		Assert.Equal(tofu.transform.position + new Vector3(0f, 0f, -30f), hands.transform.position);
		Bubble("TUTORIAL_TOFU1");

		EngineHost.Run(1f);
		EngineHost.Tap(tofu.uiItem);
		// Collecting the tofu undoes the freeze and hides the hand.
		Assert.True(tofu.collected && Time.timeScale == 1f && sound.isPlaying && PauseManager.instance.isEnabled && !hands.gameObject.activeSelf);
	}

	[Fact]
	public void BattlePart2_CancelsHitsOnLowOrDoomedFigure_StopsAIForLastLowOne_UnhooksAtEnd()
	{
		// Runs once with two figures and once with one. Each Battle call resets the engine, so the
		// passes share nothing.
		foreach (int[] party in new[] { new[] { 1, 3 }, new[] { 1 } })
		{
			BattleController b = Battle(party, Opponents(1, 4), "Battle Tutorial Part 2");
			EngineHost.Frame();
			Character me = b.playerCharacter.character;
			Assert.True(!b.pauseScreen.showHomeButton && Pickups.spawnChanceTofu == 1f);
			var hits = new List<int[]>();
			me.IncomingDamage += r => hits.Add(new[] { r.target.hitPoints, r.totalDamage });

			// A hit that would reach the figure's hit points is cancelled.
			AbilityData big = ScriptableObject.CreateInstance<AbilityData>();
			// A power of 1000 on every opponent button makes the first hit large enough to reach
			// the figure's hit points.
			big.power = 1000;
			foreach (AbilityButton button in b.enemyActionMeter.abilityButtons) button.SetAbility(big);
			Until(() => hits.Count == 1, 3f);
			// The cancelled hit arrives with the figure at full health and a totalDamage of 0.
			Assert.Equal(new[] { me.maxHitPoints, 0 }, hits[0]);
			Assert.Equal(me.maxHitPoints, me.hitPoints);
			b.enemyActionMeter.SetCharacter(b.enemyCharacter.character);
			// Cleared after SetCharacter, so the checks below see only hits that follow it.
			hits.Clear();

			// Hits land until the figure is at 20 % or less, then are cancelled; the AI stops for a last low figure.
			Until(() => hits.Count(h => h[1] == 0) == 2, 90f, () => AI(b).isEnabled = true);
			// A hit is cancelled exactly when hit points × 5 ≤ max. With max 100, a figure at 20
			// has hits cancelled (100 ≤ 100), while one at 21 still takes them (105 > 100).
			Assert.All(hits, h => Assert.Equal(h[0] * 5 <= me.maxHitPoints, h[1] == 0));
			// The last recorded hit was cancelled, so the figure keeps the hit points it had then.
			Assert.Equal(hits.Last()[0], me.hitPoints);
			// The AI stays on with a second figure in reserve and stops only for a lone low
			// figure.
			Assert.Equal(party.Length == 2, AI(b).isEnabled);
			Assert.NotNull(Pickups.GetObject<TofuPickup>());
		}

		// The battle's end unhooks the tutorial.
		BattleController battle = BattleController.instance;
		Character figure = battle.playerCharacter.character;
		Until(() => !battle.isBattleRunning, 30f, Attack(battle));
		int before = figure.hitPoints;
		figure.TakeDamage(new DamageResult(battle.enemyCharacter.character, figure, Resources.Load<AbilityData>("Abilities/Strike")));
		// The figure is still low, yet damage lands after the end, so no cancelling remains
		// hooked.
		Assert.True(figure.hitPoints < before);
	}
}
