/*
 * Shows one slot of the ability customization screen. The slot holds an ability button and has a
 * highlight sprite and a lock overlay. It also shows colored text lines that say how moving the
 * button away from its original position changes the ability. Setting a button through the button
 * property or SetButton calls Refresh. Awake also calls Refresh once. Refresh sets the collider
 * and rebuilds the text lines. ResetTextLines hides every entry of the fixed textLines array.
 * SetNextTextLine then fills the entries in order, and text beyond the array length is dropped.
 */
using UnityEngine;
using System;
using TMPro;

public class AbilityCustomizationDropSlot : MonoBehaviour {
	public tk2dSprite sprite;
	public tk2dSprite lockSprite;
	public tk2dTintAdapter tintAdapter;
	public BoxCollider2D boxCollider2D;
	public TextMeshPro[] textLines;
	/// <summary>
	/// Index of the next unused entry in textLines. ResetTextLines sets it to zero and each
	/// successful SetNextTextLine advances it by one.
	/// </summary>
	private int nextTextLineIndex;

	private AbilityCustomizationAbilityButton _button;
	private Character _character;
	private bool _isHighlighted;
	private bool _isLocked;

	/// <summary>
	/// Green is used when the button sits above its original position, and the red below is used
	/// when it sits lower. Each channel is a 0–255 value scaled to Unity's 0–1 range, so 109
	/// becomes about 0.427.
	/// </summary>
	static Color fontColorPositive = new Color(109f / 255f, 225f / 255f, 110f / 255f);
	static Color fontColorNegative = new Color(221f / 255f, 93f / 255f, 93f / 255f);

	/// <summary>
	/// The setter goes through SetButton, so assigning the button the slot already holds skips the
	/// refresh.
	/// </summary>
	public AbilityCustomizationAbilityButton button { 
		get { return _button; } 
		set {
			SetButton(value);
		} 
	}

	public Character character { 
		get { return _character; } 
		set {
			// Storing the character does not refresh the slot.
			_character = value;
		} 
	}
	public bool isHighlighted { 
		get { return _isHighlighted; } 
		set {
			_isHighlighted = value;
			sprite.SetSprite(_isHighlighted ? "TT2_gui_custommove_iconbase_highlight_lower" : "TT2_gui_custommove_iconbase_lower");
		} 
	}

	/// <summary>
	/// Refresh turns the collider back on whenever a button is present, even while locked. Setting
	/// the button after locking therefore re-enables clicks.
	/// </summary>
	public bool isLocked { 
		get { return _isLocked; } 
		set {
			_isLocked = value;
			if(_isLocked) {
				boxCollider2D.enabled = false;
				lockSprite.gameObject.SetActive(true);
			} else {
				boxCollider2D.enabled = true;
				lockSprite.gameObject.SetActive(false);
			}
		}
	}

	void Awake() {
		// When tintAdapter is not assigned in the inspector, it falls back to the component on the
		// same GameObject.
		if (tintAdapter == null) {
			tintAdapter = GetComponent<tk2dTintAdapter>();
		}
        Refresh();
    }

	public void SetButton (AbilityCustomizationAbilityButton button) {
		// ReferenceEquals compares instances directly and bypasses Unity's overloaded equality.
		// Null to null also returns early.
		if (ReferenceEquals(button, _button)) { return; }//Same button

		_button = button;
        Refresh();
    }

    void Refresh () {
	    // Unity's bool conversion treats a destroyed button as absent.
	    if (_button) {
		    boxCollider2D.enabled = true;
	    } else {
		    // With no button present, the collider follows the lock state.
		    boxCollider2D.enabled = !_isLocked;
	    }
	    RefreshTextLines();
    }

    void RefreshTextLines() {
		ResetTextLines();

		// Lines appear only when the button has moved. For example, position 3 with
		// originalPosition 1 gives positive, so the line is green with arrow_up. Position 0 gives
		// red with arrow_down.
		if (_button && _button.position != _button.originalPosition) {
			bool positive = _button.position > _button.originalPosition;
			Color fontColor = positive ? fontColorPositive : fontColorNegative;

			AbilityData abilityData = _button.abilityData;
			// Each ability type adds at most one line naming the changed property. Types not
			// listed here add nothing.
			switch (abilityData.type) {
				case AbilityType.StatusEffect:
					switch (abilityData.statusEffect) {
						case StatusEffectName.ActionMeterSpeedModifier:
						case StatusEffectName.ProtectionBubble:
						case StatusEffectName.Smokescreen:
						case StatusEffectName.Cute:
						case StatusEffectName.KnockedOut:
						case StatusEffectName.AbilityBlocker:
						case StatusEffectName.Immunity:
						case StatusEffectName.Cuteness:
						case StatusEffectName.HealAndBuffBlocker:
						case StatusEffectName.AmplifyDamage:
						case StatusEffectName.ActionMeterFreeze:
						case StatusEffectName.Flight:
						case StatusEffectName.ActionMeterElectrify:
						case StatusEffectName.Root:
						case StatusEffectName.AttackMinion:
						case StatusEffectName.Counterattack:
							// The TextMeshPro sprite tag places an arrow after the localized
							// label. The setting tint=1 makes the arrow take the line's color.
							SetNextTextLine(Language.Get("DURATION", "MENUS,GUI") + " " + "<sprite name=\"" + (positive ? "arrow_up" : "arrow_down") + "\" tint=1>", fontColor);
							break;
						case StatusEffectName.ActionMeterDisabler:
							SetNextTextLine(Language.Get("STUN", "MENUS,GUI") + " " + "<sprite name=\"" + (positive ? "arrow_up" : "arrow_down") + "\" tint=1>", fontColor);
							break;
						case StatusEffectName.AttackDrone:
						case StatusEffectName.Poison:
						case StatusEffectName.RemoteBomb:
							SetNextTextLine(Language.Get("DAMAGE", "MENUS,GUI") + " " + "<sprite name=\"" + (positive ? "arrow_up" : "arrow_down") + "\" tint=1>", fontColor);
							break;
						case StatusEffectName.BuffDropper:
						case StatusEffectName.ActionMeterFiller:
						case StatusEffectName.ActionMeterDepleter:
						case StatusEffectName.HealOverTime:
							SetNextTextLine(Language.Get("AMOUNT", "MENUS,GUI") + " " + "<sprite name=\"" + (positive ? "arrow_up" : "arrow_down") + "\" tint=1>", fontColor);
							break;
						case StatusEffectName.TeamStatBuff:
							// The sign of rangedIntValue1, interpolated at 0.5, picks the label. A
							// value above zero shows BUFF, and zero or below shows DEBUFF.
							if (abilityData.rangedIntValue1.GetInterpolatedValue(0.5f) > 0) {
								SetNextTextLine(Language.Get("BUFF", "MENUS,GUI") + " " + "<sprite name=\"" + (positive ? "arrow_up" : "arrow_down") + "\" tint=1>", fontColor);
							} else {
								SetNextTextLine(Language.Get("DEBUFF", "MENUS,GUI") + " " + "<sprite name=\"" + (positive ? "arrow_up" : "arrow_down") + "\" tint=1>", fontColor);
							}
							break;
						default:
							// A primary status effect missing from these cases throws, which
							// aborts the rest of the text refresh.
							throw new ArgumentOutOfRangeException();
					}
					break;
				case AbilityType.ActionMeter:
					// Only Fill adds a line. Other action meter effects add none.
					switch (abilityData.actionMeterEffect) {
						case ActionMeterEffect.Fill:
							SetNextTextLine(Language.Get("AMOUNT", "MENUS,GUI") + " " + "<sprite name=\"" + (positive ? "arrow_up" : "arrow_down") + "\" tint=1>", fontColor);
							break;
					}
					break;
				case AbilityType.DropBuff:
					SetNextTextLine(Language.Get("AMOUNT", "MENUS,GUI") + " " + "<sprite name=\"" + (positive ? "arrow_up" : "arrow_down") + "\" tint=1>", fontColor);

					break;
				case AbilityType.Custom:
					SetNextTextLine(Language.Get("RARITY", "MENUS,GUI") + " " + "<sprite name=\"" + (positive ? "arrow_up" : "arrow_down") + "\" tint=1>", fontColor);
					break;
			}

			// A secondary status effect adds a second line using the same label mapping. Unlike
			// the primary switch, an unlisted secondary effect adds nothing instead of throwing.
			if (abilityData.secondaryStatusEffect != StatusEffectName.None) {
				switch (abilityData.secondaryStatusEffect) {
					case StatusEffectName.ActionMeterSpeedModifier:
					case StatusEffectName.ProtectionBubble:
					case StatusEffectName.Smokescreen:
					case StatusEffectName.Cute:
					case StatusEffectName.KnockedOut:
					case StatusEffectName.AbilityBlocker:
					case StatusEffectName.Immunity:
					case StatusEffectName.Cuteness:
					case StatusEffectName.HealAndBuffBlocker:
					case StatusEffectName.AmplifyDamage:
					case StatusEffectName.ActionMeterFreeze:
					case StatusEffectName.Flight:
					case StatusEffectName.ActionMeterElectrify:
					case StatusEffectName.Root:
					case StatusEffectName.AttackMinion:
					case StatusEffectName.Counterattack:
						SetNextTextLine(Language.Get("DURATION", "MENUS,GUI") + " " + "<sprite name=\"" + (positive ? "arrow_up" : "arrow_down") + "\" tint=1>", fontColor);
						break;
					case StatusEffectName.ActionMeterDisabler:
						SetNextTextLine(Language.Get("STUN", "MENUS,GUI") + " " + "<sprite name=\"" + (positive ? "arrow_up" : "arrow_down") + "\" tint=1>", fontColor);
						break;
					case StatusEffectName.AttackDrone:
					case StatusEffectName.Poison:
					case StatusEffectName.RemoteBomb:
						SetNextTextLine(Language.Get("DAMAGE", "MENUS,GUI") + " " + "<sprite name=\"" + (positive ? "arrow_up" : "arrow_down") + "\" tint=1>", fontColor);
						break;
					case StatusEffectName.BuffDropper:
					case StatusEffectName.ActionMeterFiller:
					case StatusEffectName.ActionMeterDepleter:
					case StatusEffectName.HealOverTime:
						SetNextTextLine(Language.Get("AMOUNT", "MENUS,GUI") + " " + "<sprite name=\"" + (positive ? "arrow_up" : "arrow_down") + "\" tint=1>", fontColor);
						break;
					case StatusEffectName.TeamStatBuff:
						// This branch reads rangedIntValue1, the same value the primary
						// TeamStatBuff case uses.
						if (abilityData.rangedIntValue1.GetInterpolatedValue(0.5f) > 0) {
							SetNextTextLine(Language.Get("BUFF", "MENUS,GUI") + " " + "<sprite name=\"" + (positive ? "arrow_up" : "arrow_down") + "\" tint=1>", fontColor);
						} else {
							SetNextTextLine(Language.Get("DEBUFF", "MENUS,GUI") + " " + "<sprite name=\"" + (positive ? "arrow_up" : "arrow_down") + "\" tint=1>", fontColor);
						}
						break;
				}
			}
		}
	}

	void ResetTextLines() {
		nextTextLineIndex = 0;

		// Every line is hidden and emptied, so lines left from an earlier button do not stay
		// visible.
		for (int i = 0; i < textLines.Length; i++) {
			textLines[i].gameObject.SetActive(false);
			textLines[i].text = string.Empty;
		}
	}

	/// <summary>
	/// Returns false and changes nothing once every entry in textLines is used. The callers here
	/// ignore the result.
	/// </summary>
	bool SetNextTextLine(string text, Color fontColor) {
		if (nextTextLineIndex < textLines.Length) {
			textLines[nextTextLineIndex].gameObject.SetActive(true);
			textLines[nextTextLineIndex].color = fontColor;
			textLines[nextTextLineIndex].text = text;
			nextTextLineIndex++;
			return true;
		} else {
			return false;
		}
	}
}
