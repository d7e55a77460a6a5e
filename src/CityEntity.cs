/*
 * Picks which of a subclass's designer-made states a city object shows, by checking each state's
 * conditions against the day/night cycle, tutorial progress, missions, inventory, currency, the
 * current character, defeated NPCs, owned figures, conversations, tournaments and news flashes.
 * Unity calls OnEnable before Start, so the first OnEnable does nothing; Start runs Init, which
 * caches the singletons, marks the entity initialized and subscribes. After that, every subscribed
 * game event calls ReevaluateActiveState, which asks IsStateValid about each state and hands the
 * winner to SetActiveState. SetActiveState then calls the subclass's InitState or InitNullState
 * and raises StateChanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Unity refuses a second CityEntity-derived component on the same GameObject, so each object has a
/// single state selection.
/// </summary>
[DisallowMultipleComponent]
public abstract class CityEntity : MonoBehaviour {
	/// <summary>
	/// Serialized identifier; no code here assigns it, so it keeps whatever value was saved with
	/// the object.
	/// </summary>
	[SerializeField]
	string _guid;
	public string guid { get { return _guid; } }
	/// <summary>
	/// Set once by Init; it guards InitListeners and OnDisable so that subscriptions are added and
	/// removed only after the cached references exist.
	/// </summary>
	bool isInitialized = false;

	/// <summary>
	/// Cached from the singletons in Init; they stay null until Start has run.
	/// </summary>
	protected Communicator communicator;
	protected CameraPinchZoomer cameraPinchZoomer;
	protected Player player;

	/// <summary>
	/// True from Init through the first non-null state; the second state change clears it and
	/// nothing here sets it true again.
	/// </summary>
	protected bool isFirstState { get; private set; }

	/// <summary>
	/// Counts only activations of non-null states and exists solely to decide when isFirstState is
	/// cleared.
	/// </summary>
	int stateChangeCount = 0;

	/// <summary>
	/// Called by SetActiveState with the newly chosen state, but only when the index actually
	/// changes or no state was active.
	/// </summary>
	protected abstract void InitState(CityEntityState state);
	/// <summary>
	/// Called every time evaluation finds no valid state, even if the entity already had none.
	/// </summary>
	protected abstract void InitNullState();

	/// <summary>
	/// Null before the first evaluation and whenever no state qualifies.
	/// </summary>
	public CityEntityState activeState { get; private set; }
	/// <summary>
	/// -1 when no state qualifies; it starts at 0 while activeState is still null.
	/// </summary>
	public int activeIndex { get; private set; }
	/// <summary>
	/// Order matters: ReevaluateActiveState scans from the last entry down, so later entries win
	/// over earlier ones when several are valid.
	/// </summary>
	public abstract CityEntityState[] states { get; }

	/// <summary>
	/// Raised after every evaluation that reaches SetActiveState, whether or not the state changed.
	/// </summary>
	public event Action<CityEntity> StateChanged;

	protected virtual void Awake() {}

	/// <summary>
	/// Start runs once per component, so Init's own guard only matters if a subclass calls it again
	/// through an override.
	/// </summary>
	protected virtual void Start() {
		Init();
	}

	/// <summary>
	/// Re-subscribes after a disable/enable cycle and re-evaluates, so changes missed while
	/// disabled are picked up.
	/// </summary>
	protected virtual void OnEnable() {
		InitListeners();
	}

	/// <summary>
	/// Mirrors InitListeners so each += made there has a matching -=; the initialized guard keeps
	/// an early disable from removing handlers that were never added.
	/// </summary>
	protected virtual void OnDisable() {
		if(!isInitialized)
			return;

		if(communicator != null) {
			communicator.StartDayTime -= ReevaluateActiveState;
			communicator.StartNightTime -= ReevaluateActiveState;
			communicator.NewsFlashStarted -= Communicator_NewsFlashStarted;
		}

		if(CoreGameTutorial.instance != null) {
			CoreGameTutorial.instance.StepComplete -= CoreGameTutorial_instance_StepComplete;
		}

		// This event belongs to the type, not an instance, so without this removal a disabled
		// entity would keep being called.
		CityCharacter.CharacterTypeChanged -= CityCharacter_CharacterTypeChanged;

		if(player != null) {
			player.TriggerSet -= Player_TriggerSet;
			player.TriggerUnset -= Player_TriggerSet;
			player.MissionAdded -= Player_MissionAdded;
			player.MissionCompleted -= Player_MissionCompleted;
			player.MissionUpdated -= Player_MissionUpdated;
			player.InventoryChanged -= ReevaluateActiveState;
			player.CurrencyUpdated -= Player_CurrencyUpdated;
			player.RainbowCurrencyUpdated -= Player_CurrencyUpdated;
			player.DefeatedNPC -= Player_DefeatedNPC;
			player.CharacterCollectionChanged -= ReevaluateActiveState;
			player.PartyChanged -= ReevaluateActiveState;
			player.ConversationPlayed -= Player_ConversationPlayed;
		}
	}

	/// <summary>
	/// The order matters: the references must be cached and isInitialized set before InitListeners,
	/// which returns at once otherwise.
	/// </summary>
	void Init() {
		if(isInitialized)
			return;

		communicator = Communicator.instance;
		
		cameraPinchZoomer = CityController.instance.pinchZoomer;

		player = Player.instance;

		isInitialized = true;
		isFirstState = true;

		InitListeners();
	}

	/// <summary>
	/// Ends with an evaluation so the entity shows the correct state immediately, not only after
	/// the next event.
	/// </summary>
	void InitListeners() {
		if(!isInitialized)
			return;

		if(communicator != null) {
			communicator.StartDayTime += ReevaluateActiveState;
			communicator.StartNightTime += ReevaluateActiveState;
			communicator.NewsFlashStarted += Communicator_NewsFlashStarted;
		}

		if(CoreGameTutorial.instance != null) {
			CoreGameTutorial.instance.StepComplete += CoreGameTutorial_instance_StepComplete;
		}

		CityCharacter.CharacterTypeChanged += CityCharacter_CharacterTypeChanged;
		
		player.TriggerSet += Player_TriggerSet;
		// Setting and unsetting a trigger share one handler because both only force a
		// re-evaluation.
		player.TriggerUnset += Player_TriggerSet;
		player.MissionAdded += Player_MissionAdded;
		player.MissionCompleted += Player_MissionCompleted;
		player.MissionUpdated += Player_MissionUpdated;
		player.InventoryChanged += ReevaluateActiveState;
		player.CurrencyUpdated += Player_CurrencyUpdated;
		player.RainbowCurrencyUpdated += Player_CurrencyUpdated;
		player.DefeatedNPC += Player_DefeatedNPC;
		player.CharacterCollectionChanged += ReevaluateActiveState;
		player.PartyChanged += ReevaluateActiveState;
		player.ConversationPlayed += Player_ConversationPlayed;

		// make sure the state is correct
		ReevaluateActiveState();
	}

	/// <summary>
	/// Indices outside 0..states.Length-1 (other than -1) change nothing, yet StateChanged is still
	/// raised.
	/// </summary>
	void SetActiveState(int index) {
		// The -1 path does not check the previous value, so InitNullState runs on every evaluation
		// that finds nothing.
		if(index == -1) {
			this.activeIndex = index;
			this.activeState = null;
			InitNullState();
		} else if(index != this.activeIndex || this.activeState == null) {
			// make sure the index is valid
			if(index >= 0 && index < states.Length) {
				this.activeIndex = index;
				this.activeState = states[this.activeIndex];
				stateChangeCount++;

				// first state is always the full state from designer...only set first state flag if we're getting rid of it
				if(isFirstState && stateChangeCount > 1)
					isFirstState = false;

				InitState(this.activeState);
			}
		}

		OnStateChanged(this);
	}

	/// <summary>
	/// Example: with three states, if index 2 is inactive and index 1 passes IsStateValid, the loop
	/// breaks at 1 and state 1 becomes active even if state 0 would also pass. If nothing
	/// qualifies, the index ends at -1. An empty states array skips SetActiveState entirely, so no
	/// event fires.
	/// </summary>
	protected void ReevaluateActiveState() {
		if(states.Length > 0) {
			CityEntityState state = null;
			int index = states.Length - 1;
			for(; index >= 0; index--) {
				state = states[index];

				// An inactive state is never chosen; if it sits at index 0, the decrement ends the
				// loop with -1, the same result as no match.
				if(!state.isActive)
					continue;

				if(IsStateValid(state)) {
					// found our state
					break;
				} else {
					// make sure we don't index out of bounds as we decrement
					if(index == 0) {
						index = -1;
						break;
					}   
				}
			}
			SetActiveState(index);
		}
	}

	/// <summary>
	/// All enabled checks must pass, and the first failure returns false. A check whose use flag is
	/// off is skipped, as are some with empty condition lists or unset values.
	/// </summary>
	protected bool IsStateValid(CityEntityState state) {
		/////////////////////////////////////////
		// time of day

		// make sure that we're at the right time of day (or if we don't care)
		if(state.useTimeOfDay && communicator != null) {
			// When communicator is null, the time-of-day requirement is ignored rather than
			// failing.
			if(state.timeOfDay == TimeOfDay.Day && !communicator.isDayTime)
				return false;
			if(state.timeOfDay == TimeOfDay.Night && communicator.isDayTime)
				return false;
		}

		/////////////////////////////////////////
		// trigger

		// if a trigger is required, make sure we have that
		if(state.useTrigger && !player.HasTriggered(state.triggerName))
			return false;

		/////////////////////////////////////////
		// tutorial step

		if(state.useTutorialStep && state.tutorialStepConditions.Length > 0) {
			// Each step condition must hold: Is requires the tutorial step to be complete, and
			// IsNot requires it to be incomplete.
			CityEntityState.Condition_TutorialStep step = null;
			int count = state.tutorialStepConditions.Length;
			for(int i = 0; i < count; ++i) {
				step = state.tutorialStepConditions[i];
				if(step.isOrNot == IsOrNot.Is) {
					if(!CoreGameTutorial.IsTutorialStepComplete(step.step))
						return false;
				} else {
					if(CoreGameTutorial.IsTutorialStepComplete(step.step))
						return false;
				}
			}
		}	
		
		/////////////////////////////////////////
		// missions

		if(state.useMissionConditions && state.missionConditions.Length > 0) {
			CityEntityState.Condition_Mission condition = null;
			int conditionCount = state.missionConditions.Length;
			for(int i = 0; i < conditionCount; ++i) {
				condition = state.missionConditions[i];
				if(condition.isOrNot == IsOrNot.Is) {
					if(condition.state == CityEntityState.MissionState.Unassigned) {
						// With Is, the Unassigned state means the mission has not started: it is neither
						// active nor completed. With IsNot, it means active or completed.
						if(player.HasMissionCompleted(condition.missionUID) || player.HasActiveMission(condition.missionUID))
							return false;
					} else if(condition.state == CityEntityState.MissionState.Active && !player.HasActiveMission(condition.missionUID)) {
						return false;
					} else if(condition.state == CityEntityState.MissionState.Complete && !player.HasMissionCompleted(condition.missionUID)) {
						return false;
					} 
				} else {
					if(condition.state == CityEntityState.MissionState.Unassigned && 
						!player.HasMissionCompleted(condition.missionUID) && 
						!player.HasActiveMission(condition.missionUID)
					) {
						return false;
					} else if(condition.state == CityEntityState.MissionState.Active && player.HasActiveMission(condition.missionUID)) {
						return false;
					} else if(condition.state == CityEntityState.MissionState.Complete && player.HasMissionCompleted(condition.missionUID)) {
						return false;
					} 
				}

				// Extra delay for Is/Complete: with the mission completed on day 5 and daysAfter
				// 2, the state fails on day 6 and passes from day 7.
				if(condition.state == CityEntityState.MissionState.Complete && condition.isOrNot == IsOrNot.Is && communicator != null && communicator.GetCurrentDay() < player.GetMissionCompletedData(condition.missionUID).dayCompleted + condition.daysAfter)
					return false;
			}
		}
		
		/////////////////////////////////////////
		// player has specific number of an item

		if(state.useItemCondition) {
			CityEntityState.Condition_Item ic = state.itemCondition;
			int count = player.GetItemCount(ic.itemUID);
			// The comparisons are strict or inclusive as named: with amount 3, a count of 3 passes
			// AtLeast and AtMost but fails MoreThan and LessThan.
			if(ic.comparison == Comparison.EqualTo && count != ic.amount)
				return false;
			if(ic.comparison == Comparison.MoreThan && count <= ic.amount)
				return false;
			if(ic.comparison == Comparison.LessThan && count >= ic.amount)
				return false;
			if(ic.comparison == Comparison.AtLeast && count < ic.amount)
				return false;
			if(ic.comparison == Comparison.AtMost && count > ic.amount)
				return false;
		}

		/////////////////////////////////////////
		// player has specific amount of currency

		if(state.useCurrencyCondition) {
			CityEntityState.Condition_Currency cc = state.currencyCondition;
			// Any type other than Coins reads the rainbow currency.
			int count = cc.type == CurrencyType.Coins ? player.currency : player.rainbowCurrency;
			if(cc.comparison == Comparison.EqualTo && count != cc.amount)
				return false;
			if(cc.comparison == Comparison.MoreThan && count <= cc.amount)
				return false;
			if(cc.comparison == Comparison.LessThan && count >= cc.amount)
				return false;
			if(cc.comparison == Comparison.AtLeast && count < cc.amount)
				return false;
			if(cc.comparison == Comparison.AtMost && count > cc.amount)
				return false;
		}

		/////////////////////////////////////////
		// player is specific character or party

		if(state.usePlayerCharacterType && state.playerCharacterType != CityCharacterType.None && state.playerCharacterType != ~CityCharacterType.None) {
			// if we don't have a player and we have a condition requiring one, it's incorrect
			if(CityCharacter.characterType == CityCharacterType.None) {
				return false;
			}
			// Reached only when the mask is neither None nor its complement (those masks place no
			// limit). The current character fails when its flag is missing from the mask; with a
			// mask of Robin|Raven, BeastBoy fails and Raven passes. Character types outside these
			// five are not rejected here.
			if((state.playerCharacterType & CityCharacterType.Robin) == 0 && CityCharacter.characterType == CityCharacterType.Robin) {
				return false;
			}
			if((state.playerCharacterType & CityCharacterType.BeastBoy) == 0 && CityCharacter.characterType == CityCharacterType.BeastBoy) {
				return false;
			}
			if((state.playerCharacterType & CityCharacterType.Raven) == 0 && CityCharacter.characterType == CityCharacterType.Raven) {
				return false;
			}
			if((state.playerCharacterType & CityCharacterType.Starfire) == 0 && CityCharacter.characterType == CityCharacterType.Starfire) {
				return false;
			}
			if((state.playerCharacterType & CityCharacterType.Cyborg) == 0 && CityCharacter.characterType == CityCharacterType.Cyborg) {
				return false;
			}
		}

		/////////////////////////////////////////
		// player has beaten a specific NPC

		if(state.useHasDefeatedNPC) {
            // An empty list passes; otherwise every entry must hold, with Is requiring the NPC to
            // be defeated and IsNot requiring that it is not.
            CityEntityState.Condition_NPCDefeated hasDefeated = null;
			int conditionCount = state.npcDefeatedConditions.Length;
			for(int i = 0; i < conditionCount; ++i) {
                hasDefeated = state.npcDefeatedConditions[i];
                if(hasDefeated.isOrNot == IsOrNot.Is) {
                    if(!player.HasDefeatedNPC(hasDefeated.npcGuid)) {
					    return false;
                    }
                } else {
                    if(player.HasDefeatedNPC(hasDefeated.npcGuid)) {
					    return false;
                    }
                }
			}
		}

		/////////////////////////////////////////
		// check figures in the active party or collection

		if(state.useFigureConditions && state.figureConditions.Length > 0) {
			CityEntityState.Condition_Figure figureCondition = null;
			int conditionCount = state.figureConditions.Length;
			for(int i = 0; i < conditionCount; ++i) {
				figureCondition = state.figureConditions[i];

				// Each condition counts matching figures in the active party or the whole
				// collection, then compares that count with figureCondition.count.
				List<Character> chars = figureCondition.inParty ? player.activeParty : player.characters;

				int charCount = chars.Count;
				int count = 0;
				// find all figures in the party/collection matching the comparison requirements
				if(figureCondition.type == CityEntityState.FigureConditionType.Character) {
					for(int c = 0; c < charCount; ++c) {
						if(chars[c].characterDefinition.uid == figureCondition.figureUID)
							count++;
					}
				} else if(figureCondition.type == CityEntityState.FigureConditionType.Tag) {
					for(int c = 0; c < charCount; ++c) {
						if(chars[c].characterDefinition.tags.Contains(figureCondition.stringValue1)) 
							count++;
					}
				} else if(figureCondition.type == CityEntityState.FigureConditionType.MinLevel) {
					for(int c = 0; c < charCount; ++c) {
						// Example: intValue1 5 with levels 3, 5 and 7 counts 2.
						if(chars[c].level >= figureCondition.intValue1) 
							count++;
					}
				} else {
					// Any type other than Character, Tag or MinLevel counts characters whose shiny
					// rank is at least intValue1.
					for(int c = 0; c < charCount; ++c) {
						if(chars[c].shinyRank >= figureCondition.intValue1) 
							count++;
					}
				} 

				// make sure we have the right number
				if(figureCondition.comparison == Comparison.EqualTo && count != figureCondition.count)
					return false;
				// Example: Tag condition, AtLeast with count 2, and only one tagged figure in the
				// party fails.
				if(figureCondition.comparison == Comparison.MoreThan && count <= figureCondition.count)
					return false;
				if(figureCondition.comparison == Comparison.LessThan && count >= figureCondition.count)
					return false;
				if(figureCondition.comparison == Comparison.AtLeast && count < figureCondition.count)
					return false;
				if(figureCondition.comparison == Comparison.AtMost && count > figureCondition.count)
					return false;
			}
		}

		/////////////////////////////////////////
		// conversation played

		if(state.useConversationPlayed && state.conversationPlayed != null && SaveUtility.GetInt(state.conversationPlayed.name, 0) == 0) {
			// The conversation counts as played only when a nonzero value is saved under its name;
			// a missing key reads as the default 0.
			return false;
		}

		/////////////////////////////////////////
		// tournament conditions

		if(state.useTournamentCondition && !string.IsNullOrEmpty(state.tournamentCondition.tournamentName)) {
			// An empty tournament name turns this check off even when the flag is set.
			if(state.tournamentCondition.hasOrNot == IsOrNot.Is) {
				if(!player.HasCompletedTournament(state.tournamentCondition.tournamentName))
					return false;
			} else {
				if(player.HasCompletedTournament(state.tournamentCondition.tournamentName))
					return false;
			}
		}

		/////////////////////////////////////////
		// news flashes

		if(state.useNewsFlash && state.newsFlash.uid >= 0) {
			// A negative uid turns the check off. Unlike mission conditions, Active and Complete
			// are treated alike here: either one is satisfied by a flash that is running or
			// already completed.
			if(state.newsFlash.isOrNot == IsOrNot.Is) {
				// the news flash must be active or completed
				if(state.newsFlash.state == CityEntityState.MissionState.Active || state.newsFlash.state == CityEntityState.MissionState.Complete) {
					if(!communicator.IsActiveNewsFlash(state.newsFlash.uid) && !Player.instance.HasCompletedNewsFlash(state.newsFlash.uid))
						return false;
				}
				// the news flash must not have started yet
				if(state.newsFlash.state == CityEntityState.MissionState.Unassigned) {
					if(communicator.IsActiveNewsFlash(state.newsFlash.uid) || player.HasCompletedNewsFlash(state.newsFlash.uid))
						return false;
				}
			} else {
				// the news flash must be neither active nor completed
				if((state.newsFlash.state == CityEntityState.MissionState.Active || state.newsFlash.state == CityEntityState.MissionState.Complete) &&
					(communicator.IsActiveNewsFlash(state.newsFlash.uid) || Player.instance.HasCompletedNewsFlash(state.newsFlash.uid)))
					return false;
				// the news flash must have started
				if(state.newsFlash.state == CityEntityState.MissionState.Unassigned && 
					!communicator.IsActiveNewsFlash(state.newsFlash.uid) && !player.HasCompletedNewsFlash(state.newsFlash.uid))
					return false;
			}
		}

		// A state with every use flag off is therefore always valid.
		return true;
	}

	/// <summary>
	/// Virtual so subclasses can react before or instead of raising the event; an override that
	/// skips the base stops StateChanged from firing.
	/// </summary>
	protected virtual void OnStateChanged(CityEntity entity) {
		if(StateChanged != null)
			StateChanged(entity);
	}

	/// <summary>
	/// Each handler below ignores its argument and simply re-runs the full evaluation.
	/// </summary>
	void Communicator_NewsFlashStarted(NewsFlash obj) {
		ReevaluateActiveState();
	}

	void CoreGameTutorial_instance_StepComplete(CoreGameTutorial.Step obj) {
		ReevaluateActiveState();
	}

	void CityCharacter_CharacterTypeChanged(CityCharacterType obj) {
		ReevaluateActiveState();
	}

	void Player_CurrencyUpdated(int obj) {
		ReevaluateActiveState();
	}

	/// <summary>
	/// The mission handlers are virtual; an override that does not call the base will no longer
	/// re-evaluate on mission changes.
	/// </summary>
	protected virtual void Player_MissionAdded(int arg1, bool arg2) {
		ReevaluateActiveState();
	}

	protected virtual void Player_MissionCompleted(int obj) {
		ReevaluateActiveState();
	}

	protected virtual void Player_MissionUpdated(int obj) {
		ReevaluateActiveState();
	}

	void Player_DefeatedNPC(string obj) {
		ReevaluateActiveState();
	}

	void Player_ConversationPlayed(Conversation conversation) {
		ReevaluateActiveState();
	}

	/// <summary>
	/// Subscribed to both TriggerSet and TriggerUnset.
	/// </summary>
	void Player_TriggerSet(string obj) {
		ReevaluateActiveState();
	}
}
