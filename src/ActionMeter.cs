using System;
using UnityEngine;

/// <summary>
/// A side's use of its abilities, one at a time. A cast fills the cast bar over its castTime and
/// is then used; a channel empties the channel bar over its channelTime and is used once each
/// second of it. A use hits the opposing fighter. Nothing moves while the battle waits.
/// </summary>
public class ActionMeter : MonoBehaviour
{
	private const float CHANNEL_TICK = 1f;

	[SerializeField] private BattleCharacter _battleCharacter;	// This side's fighter.
	[SerializeField] private BattleCharacter _opponent;			// The fighter its abilities hit.
	[SerializeField] private FillSprite _fillCastSprite;
	[SerializeField] private FillSprite _fillChannelSprite;
	[SerializeField] private AbilityButton[] _abilityButtons;

	public event Action<ActionMeter, AbilityButton> CastStartedAbility;
	public event Action<AbilityData, Character> ChannelStarted;
	/// <summary>
	/// Raised with the user after each use.
	/// </summary>
	public event Action<ActionMeter, Character, AbilityData> AbilityUsed;

	public FillSprite fillCastSprite { get { return _fillCastSprite; } }
	public FillSprite fillChannelSprite { get { return _fillChannelSprite; } }
	public AbilityButton[] abilityButtons { get { return _abilityButtons; } }

	private AbilityData current;	// The ability casting or channelling, null when idle.
	private float elapsed;
	private int uses;

	public bool isBusy
	{
		get { return current != null; }
	}

	/// <summary>
	/// Puts the figure on this side: what it was doing stops, and the buttons take its abilities.
	/// </summary>
	public void SetCharacter(Character character)
	{
		Stop();
		_battleCharacter.character = character;
		AbilityData[] abilities = character.characterDefinition.abilities;
		for(int i = 0; i < _abilityButtons.Length; ++i)
			_abilityButtons[i].SetAbility(i < abilities.Length ? abilities[i] : null);
	}

	/// <summary>
	/// Starts the button's ability, unless one is already going or the battle is not running or
	/// waits.
	/// </summary>
	public void StartAbility(AbilityButton button)
	{
		BattleController battle = BattleController.instance;
		if(current != null || !battle.isBattleRunning || battle.waiting)
			return;

		current = button.abilityData;
		elapsed = 0f;
		uses = 0;
		if(current.channelTime > 0f)
		{
			_fillChannelSprite.fill = 1f;
			if(ChannelStarted != null)
				ChannelStarted(current, _battleCharacter.character);
		}
		else if(CastStartedAbility != null)
		{
			CastStartedAbility(this, button);
		}
	}

	public void Stop()
	{
		current = null;
		_fillCastSprite.fill = 0f;
		_fillChannelSprite.fill = 0f;
	}

	void Update()
	{
		if(current == null || !BattleController.instance.isBattleRunning || BattleController.instance.waiting)
			return;

		elapsed += Time.deltaTime;
		AbilityData ability = current;
		if(ability.channelTime > 0f)
		{
			_fillChannelSprite.fill = 1f - elapsed / ability.channelTime;
			int due = Mathf.FloorToInt(Mathf.Min(elapsed, ability.channelTime) / CHANNEL_TICK);
			if(uses < due)
			{
				++uses;
				Use(ability);
			}
			if(elapsed >= ability.channelTime && current == ability)
				Stop();
		}
		else
		{
			_fillCastSprite.fill = elapsed / ability.castTime;
			if(elapsed >= ability.castTime)
			{
				Stop();
				Use(ability);
			}
		}
	}

	private void Use(AbilityData ability)
	{
		Character user = _battleCharacter.character;
		_opponent.character.TakeDamage(new DamageResult(user, _opponent.character, ability));
		if(AbilityUsed != null)
			AbilityUsed(this, user, ability);
	}
}
