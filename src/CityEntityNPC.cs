using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Config class defining an NPC event.
/// </summary>
[Serializable]
public class CityEntityEventConfig
{
	public CityEntityEventTriggerType trigger;			// Trigger which will initiate the event.
	public CityEntityEventType type;					// Type of event to execute.
	public UnityEngine.Events.UnityEvent unityEvent;	// UnityEvent to execute (if type == UnityEvent).
	public Conversation conversation;					// Conversation to show (if type == Conversation).
	public int shopUID;									// UID of the Shop to show (if type == OpenShop).
	public string sceneName;							// Name of the Scene to transition to (if type == TransitionScene).
	public string pathNodeName;							// Name of the PathNode to place the player at (if type == TransitionScene).
	public int missionUID;								// UID of the Mission to activate (if type == ActivateMission).
	public string targetMessage;						// The name of the method (in the NPC's CityEntityNPC component) to execute (if type == TargetMessage).
	public string triggerName;							// The name of the animator trigger to set (if type == SetTrigger).
	public PlayerReward[] rewards;						// Array of Player Rewards to give (if type == GiveRewards).
	public PathNode pathNode;							// Path Node to adjust (if type == AdjustPathNode)
	[Range(0f, 1f)]
	public float volume = 1f;							// The volume at which sounds should play (if type == PlaySound)
	public bool gotoEndIfFirst;							// Whether the SRAnimatorController should restart from the Idle state or simply go straight to the End state (for plays just once animations) (if type == PlaySound)
	public string soundPath;							// The path to the sound to play (if type == PlaySound)
	public string soundGroup;							// The group that the sound already belongs to (if type == PlaySound)
	public bool loop;									// Whether the sound should be looped or just a one-shot (if type == PlaySound)
	public Animator animator;							// The Animator to play the animation in (if type == PlaySound)
	public string stateName;							// The name of the state in the Animator where the animation is (if type == PlaySound)
	public TournamentDefinition tournament;				// The tournament definition that can be used by the Open PvP battle event
}

/// <summary>
/// Config class defining an NPC interaction.
/// </summary>
[Serializable]
public class CityEntityInteractConfig
{
	public CityEntityInteractType type;					// Type of interaction to execute on tap.
	public Conversation conversation;					// Conversation to show (if type == Conversation).
	public int shopUID;									// UID of the Shop to show (if type == OpenShop).
	public string sceneName;							// Name of the Scene to transition to (if type == TransitionScene).
	public string pathNodeName;							// Name of the PathNode to place the player at (if type == TransitionScene).
	public UnityEngine.Events.UnityEvent unityEvent;	// UnityEvent to execute (if type == UnityEvent).
	public TournamentDefinition tournament;				// The tournament definition that can be used by the Open PvP battle event
	public PathNode pathNode;							// The path node to show if not scene is set
	public string teleportSound;						// The sound that will play when teleporting to a new scene
}

/// <summary>
/// Component for NPCs in the City scene.
/// </summary>
public class CityEntityNPC : CityEntity
{
	[SerializeField] private CityEntityStateNPC[] _states;	// Array of states this NPC can be in.
	[SerializeField] private tk2dUIItem _uiItem;			// UI Item used for interacting with the NPC.
	[SerializeField] private string _npcUID;				// UID of the NPC definition on the NPC database.

	[SerializeField] private PathNode _nearestNode;			// The closest PathNode to the NPC

	private NPCDefinition npcDef;							// NPC definition on the NPC database.
	public CityNPCNew cityNPC { get; private set; }					// City NPC component values for this NPC entity.
	private BoxCollider boxCollider;						// BoxCollider component for this NPC entity.
	private Animator npcAnimator;
	private AEControllerTk2d npcAnimatorTk2d;
	private bool _isHidden;									// Whether the entity is still active, but hidden from view.
	private Camera _mainCamera;								// Used to determine rotation
	private float prevLandmarkMinScale;						// Caches the min scale of the landmark before we temporarily adjust it for when there is a newsflash active for this NPC
	private GameObject landmarkIconTimer;					// Gameobject holder for the clock timer over the landmark icon when this NPC has a news flash
	private Coroutine updateTimerRoutine;					// Coroutine we use to count down the timer above the landmark icon

	/// <summary>
	/// The closest PathNode to this NPC.
	/// </summary>
	public PathNode nearestNode {
		get { return _nearestNode;}
		set { _nearestNode = value;}
	}

	/// <summary>
	/// Initializes components.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		if (_uiItem == null)
		{
			_uiItem = GetComponent<tk2dUIItem>();
		}

		// The definition is looked up once here, and every later member reads this cached copy.
		npcDef = GameManager.instance.npcDatabase.GetNPCDef(_npcUID);

		boxCollider = GetComponent<BoxCollider>();
	}

	/// <summary>
	/// Registers component events.
	/// </summary>
	protected override void Start()
	{
		base.Start();

		TransformLink baseLink = GetComponent<TransformLink>();
		if(baseLink != null)
			baseLink.LinkTo = cameraPinchZoomer.transform;
			
		cameraPinchZoomer.ZoomedIn += HandleZoomedIn;
		cameraPinchZoomer.ZoomedOut += HandleZoomedOut;

		// Only hooked up when a communicator exists, and OnDestroy removes them under the same
		// check.
		if (communicator != null)
		{
			communicator.NewsFlashStarted += HandleNewsFlashStarted;
			communicator.NewsFlashEnded += HandleNewsFlashEnded;
		}
	}

	/// <summary>
	/// Registers for the UI to know when this this NPC is tapped, for when it is first active.
	/// </summary>
	protected override void OnEnable()
	{
		base.OnEnable();

		if (_uiItem != null)
		{
			// Subscribed here and removed in OnDisable, so a disabled NPC ignores taps and
			// re-enabling never adds a second handler.
			_uiItem.OnClick += HandleOnClick;
		}
	}

	/// <summary>
	/// Unregisters for NPC being tapped in the UI, for when it is no longer active.
	/// </summary>
	protected override void OnDisable()
	{
		base.OnDisable();

		if (_uiItem != null)
		{
			_uiItem.OnClick -= HandleOnClick;
		}
	}

	/// <summary>
	/// Unregisters any lingering events.
	/// </summary>
	void OnDestroy()
	{
		// The zoom and news flash handlers are removed only here, not in OnDisable, so they keep
		// firing while the object is disabled.
		if (cameraPinchZoomer != null)
		{
			cameraPinchZoomer.ZoomedIn -= HandleZoomedIn;
			cameraPinchZoomer.ZoomedOut -= HandleZoomedOut;
		}
		if (communicator != null)
		{
			communicator.NewsFlashStarted -= HandleNewsFlashStarted;
			communicator.NewsFlashEnded -= HandleNewsFlashEnded;
		}
	}
	
	/// <summary>
	/// Handles a tap on this NPC entity. Runs the first Interact config on the NPC entity.
	/// </summary>
	private void HandleOnClick()
	{
		// Taps are ignored while zoomed out, when HandleZoomedOut has hidden the NPC graphics.
		if(cameraPinchZoomer != null && cameraPinchZoomer.isZoomedOut)
			return;
		// The tap animation and sound need an animator, but the interaction below is raised either
		// way.
		if(cityNPC.animator != null) {
			cityNPC.animator.Play("NPC_City_tap");
			GFAudioManager.instance.PlayClipFromResources("Audio/SFX/sfx_city_touchnpc", GFAudioManager.SFX_GROUP);
		}

		Interact();
	}

	/// <summary>
	/// Make sure we have tk2d components active while zoomed in to avoid an initialization bug.
	/// </summary>
	private void HandleZoomedIn(){
		if(cityNPC != null) {
			if(cityNPC.animatorTk2d != null) {
				cityNPC.animatorTk2d.renderersEnabled = true;
			} else if(cityNPC.staticSprite != null) {
				cityNPC.staticSpriteRenderer.enabled = true;
			}
			cityNPC.iconRenderer.enabled = true;
		}
	}
	
	/// <summary>
	/// When zoomed out, hide the NPC graphics but show their landmarks.
	/// </summary>
	private void HandleZoomedOut(){
		if(cityNPC != null) {
			// Animated NPCs toggle the tk2d renderers, and others fall back to the static sprite.
			// The icon renderer is toggled in both cases.
			if(cityNPC.animatorTk2d != null) {
				cityNPC.animatorTk2d.renderersEnabled = false;
			} else if(cityNPC.staticSprite != null) {
				cityNPC.staticSpriteRenderer.enabled = false;
			}
			cityNPC.iconRenderer.enabled = false;
		}
	}

	/// <summary>
	/// Interacts with this NPC.
	/// </summary>
	private void Interact()
	{
		EventMessenger.Instance.Raise(new NPCEntityInteractEvent(this));
	}

	/// <summary>
	/// Flips this NPC to face the given target.
	/// </summary>
	/// <param name="target">Target.</param>
	public void FaceTarget(Transform target)
	{
		// Compares positions in viewport space, so "left" means left on screen whatever the world
		// orientation.
		Vector3 viewerPos = UnityEngine.Camera.main.WorldToViewportPoint(transform.position);
		if(UnityEngine.Camera.main.WorldToViewportPoint(target.position).x < viewerPos.x)
		{
			// NPCs marked prefabPreventFlip keep their authored facing.
			if(!npcDef.prefabPreventFlip && cityNPC != null)
			{
				if(cityNPC.animatorTk2d != null) {
					// The sprite is flipped exactly when the target's side differs from the
					// prefab's native facing. A right-facing prefab flips for a target on the
					// left, and a left-facing one flips for a target on the right.
					cityNPC.animatorTk2d.isFlipped = npcDef.prefabFacingLeft ? false : true;
				} else if(cityNPC.staticSprite != null) {
					cityNPC.staticSprite.FlipX = npcDef.prefabFacingLeft ? false : true;
				}
			}
		}
		else
		{
			if(!npcDef.prefabPreventFlip && cityNPC != null)
			{
				if(cityNPC.animatorTk2d != null) {
					cityNPC.animatorTk2d.isFlipped = npcDef.prefabFacingLeft ? true : false;
				} else if(cityNPC.staticSprite != null) {
					cityNPC.staticSprite.FlipX = npcDef.prefabFacingLeft ? true : false;
				}
			}
		}
	}
		/// <summary>
	/// Determines if this NPC is needed in the current daily mission.
	/// </summary>
	/// <returns><c>true</c>, if needed in the active daily mission, <c>false</c> otherwise.</returns>
	public bool NeededInActiveDailyMission(){
		if(DailyMissionManager.instance.currentDailyMission == null)
		{
			return false;
		}
		DailyMissionData mission = DailyMissionManager.instance.currentDailyMission;
		// Battle missions match on the battle config's NPC, shopping missions on the mission
		// location. Every other mission type returns false.
		if(mission.type == DailyMissionType.DefeatNPC && mission.battleConfig.npcGuid == npcDef.guid) // Battle mission, matching NPC found
		{
			return true;
		}
		else if(mission.type == DailyMissionType.Shopping && mission.missionLocationNPC == npcDef.guid)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// NPC definition on the NPC database.
	/// </summary>
	/// <value>The npc def.</value>
	public NPCDefinition npcDefinition { get { return npcDef; } }

	/// <summary>
	/// The UID of the NPC definition on the NPC database.
	/// </summary>
	/// <value>The npc guid.</value>
	public string npcGuid { get { return _npcUID; } }

	/// <summary>
	/// The character name to display in UI.
	/// </summary>
	/// <value>The name of the character.</value>
	public string characterName { get { return string.IsNullOrEmpty(npcDef.nameKey) ? npcDef.name : Language.Get(npcDef.nameKey, "NPCS,FIGS"); } }

	// ------- CityEntity Functions --------

	/// <summary>
	/// Whether the entity is still active, but hidden from view.
	/// </summary>
	/// <value><c>true</c> if this instance is hidden; otherwise, <c>false</c>.</value>
	public bool isHidden
	{
		get { return _isHidden; }
		set
		{
			// Assigning the current value does nothing, so the CityController add or remove only
			// happens on a real change.
			if (value != _isHidden)
			{
				_isHidden = value;
				
				if (_isHidden)
				{
					if (cityNPC != null)
					{
						cityNPC.gameObject.SetActive(false);
					}
					_uiItem.enabled = false;
					boxCollider.enabled = false;
					if (CityController.instance != null)
					{
						CityController.instance.RemoveActiveNPCEntity(this);
					}
				}
				else
				{
					if (cityNPC != null)
					{
						cityNPC.gameObject.SetActive(true);
					}
					// Unhiding restores taps and active registration only when a state is active.
					// Under the null state the entity stays non-interactive.
					if (activeState != null)
					{
						_uiItem.enabled = true;
						boxCollider.enabled = true;
						if (CityController.instance != null)
						{
							CityController.instance.AddActiveNPCEntity(this);
						}
					}
					else
					{
						if (CityController.instance != null)
						{
							CityController.instance.RemoveActiveNPCEntity(this);
						}
					}
				}
			}
		}
	}

	private Camera mainCamera
	{
		get
		{
			if (_mainCamera == null)
			{
				// Prefers the pinch-zoom camera when a CityController exists, else Camera.main. It
				// is cached on first read.
				_mainCamera = CityController.instance != null ? CityController.instance.pinchZoomer.thisCamera : Camera.main;
			}
			return _mainCamera;
		}
	}

	// ------- Newsflash Landmark Updating --------

	private void HandleNewsFlashStarted(NewsFlash newsFlash)
	{
		if(npcDef == null || cityNPC == null || cityNPC.landmark == null)
			return;
				
		// Check if this NPC gives out this newsflash
		// Note: this does assume they gave out a shop UID as a convo button config, but that is the norm
		int activeShopUID =-1;
		// Only the first Shop-type convo button counts, and -1 marks an NPC with no shop button,
		// which never reacts to a news flash.
		for(int i=0; i<npcDef.convoButtonConfigs.Length; i++)
		{
			if(npcDef.convoButtonConfigs[i].type == ConvoButtonType.Shop)
			{
				activeShopUID = npcDef.convoButtonConfigs[i].shopUID;
				break;
			}
		}
		// Check if this is the shop the newsflash mentioned
		if(activeShopUID == -1 || activeShopUID != newsFlash.targetShopUID)
		{
			return;
		}
		
		cityNPC.landmark.UpdateSpriteIcon("gui_citynotifiers_newsflash");
		// Keeps the icon visible at minimum zoom while the flash is active.
		cityNPC.landmark.zoomedInSettings.hideAtMinScale = false;
		// Saved before the override so HandleNewsFlashEnded can restore it.
		prevLandmarkMinScale = cityNPC.landmark.zoomedInSettings.minScale;
		cityNPC.landmark.zoomedInSettings.minScale = 0.85f;
		cityNPC.landmark.UpdateZoomSettings();

		if(newsFlash.showTimer)
		{
			// Add the timer 
			landmarkIconTimer = ObjectPool.GetObjectFromResource("Prefabs/GUI/LandmarkIconCountdownText", Vector3.zero, true);
			// Parented to the icon sprite so the timer moves and scales with it. The local offset
			// places it below the icon and slightly in front.
			landmarkIconTimer.transform.parent = cityNPC.landmark.icon.sprite.transform;
			landmarkIconTimer.transform.localPosition = new Vector3(0,-14.8f,-0.01f);
			landmarkIconTimer.transform.localScale = Vector3.one;

			// Stops any earlier countdown, so only one coroutine writes the timer text.
			if(updateTimerRoutine != null)
				StopCoroutine(updateTimerRoutine);
			updateTimerRoutine = StartCoroutine(UpdateLandmarkIconTimer(newsFlash));
		}
	}

	private IEnumerator UpdateLandmarkIconTimer(NewsFlash newsFlash)
	{
		TMPro.TextMeshPro timerText = landmarkIconTimer.GetComponent<TMPro.TextMeshPro>();
		NewsFlashData newsFlashData = Player.instance.GetNewsFlashData(newsFlash.uid);

		float displayTime = newsFlashData.timeActive;
		// Time left is the flash duration minus the time elapsed since activation. For example,
		// duration 3600, activated at 1000, now 1500 gives 3100 s.
		float timeLeft = newsFlash.durationTime - (communicator.GetCurrentTime() - displayTime);

		// If the flash has already expired on the first check, the loop never runs and the text is
		// left unchanged.
		while(timeLeft > 0)
		{
			timeLeft = newsFlash.durationTime - (communicator.GetCurrentTime() - displayTime);
			if(timeLeft < 0)
				timeLeft = 0;

			// For example, 3100 s shows "51:40". Minutes are not capped at two digits, so 6000 s
			// shows "100:00".
			int mins = (int)timeLeft / 60;
			int sec = (int)(timeLeft % 60f);
			if(mins < 0){
				mins = 0;
			}
			if(sec < 0){
				sec = 0;
			}
			
			string minStr = (mins < 10) ? "0" + mins : mins.ToString();
			string secStr = (sec < 10) ? "0" + sec : sec.ToString();
			timerText.text = minStr + ":" + secStr;

			// Refreshes once per frame. The last pass writes "00:00" because timeLeft is clamped
			// to 0.
			yield return null;
		}
		// Cleared so a later start or end does not try to stop a finished routine.
		updateTimerRoutine = null;
	}

	private void HandleNewsFlashEnded(NewsFlash newsFlash)
	{
		if(npcDef == null || cityNPC == null || cityNPC.landmark == null)
			return;

		// Check if this NPC gives out this newsflash
		// Note: this does assume they gave out a shop UID as a convo button config, but that is the norm
		int activeShopUID = -1;
		// Uses the same shop match as HandleNewsFlashStarted, so only the NPC that showed the
		// flash undoes it.
		for(int i=0; i<npcDef.convoButtonConfigs.Length; i++)
		{
			if(npcDef.convoButtonConfigs[i].type == ConvoButtonType.Shop)
			{
				activeShopUID = npcDef.convoButtonConfigs[i].shopUID;
				break;
			}
		}
		// Check if this is the shop the newsflash mentioned
		if(activeShopUID == -1 || activeShopUID != newsFlash.targetShopUID)
		{
			return;
		}

		// Stop the display coroutine, if its still running
		if(updateTimerRoutine != null)
			StopCoroutine(updateTimerRoutine);

		cityNPC.landmark.ResetSpriteIcon();
		// Goes back to true rather than to a saved value, while minScale is restored from the
		// value cached at start.
		cityNPC.landmark.zoomedInSettings.hideAtMinScale = true;
		cityNPC.landmark.zoomedInSettings.minScale = prevLandmarkMinScale;
		cityNPC.landmark.UpdateZoomSettings();

		if(landmarkIconTimer != null){
			ObjectPool.PoolObject(landmarkIconTimer);
			landmarkIconTimer = null;
		}
	}

	/// <summary>
	/// Initializes an active state.
	/// </summary>
	/// <param name="state">State to initialize.</param>
	protected override void InitState(CityEntityState state)
	{
		CityEntityStateNPC npcState = (CityEntityStateNPC)state;

		// The state's override path wins, then the definition's path. An empty result keeps the
		// current body unchanged.
		string prefabPath = !string.IsNullOrEmpty(npcState.prefabPathOverride) ? npcState.prefabPathOverride : npcDef != null ? npcDef.prefabPath : string.Empty;

		if (!string.IsNullOrEmpty(prefabPath))
		{
			// The old body goes back to the pool before the new one loads, so two bodies never sit
			// under this entity.
			if (cityNPC != null)
			{
				ObjectPool.PoolObject(cityNPC.gameObject, true);
			}
			// If loading fails, cityNPC becomes null and an error is logged. Tap and collider
			// state below still follow the hidden flag.
			cityNPC = ObjectPool.GetObjectFromResource<CityNPCNew>(prefabPath, Vector3.zero, true);

			if (cityNPC != null)
			{
				// The local transform is reset after parenting, so the body sits exactly on the
				// entity at unit scale.
				cityNPC.transform.SetParent(transform, true);
				cityNPC.transform.localPosition = Vector3.zero;
				cityNPC.transform.localRotation = Quaternion.identity;
				cityNPC.transform.localScale = Vector3.one;

				// The entity's collider takes the prefab collider's bounds, so the tap area
				// matches the new art.
				if (cityNPC.boxCollider != null)
				{
					boxCollider.center = cityNPC.boxCollider.center;
					boxCollider.size = cityNPC.boxCollider.size;
				}

				// A body loaded while hidden stays inactive until the isHidden setter shows it.
				if (_isHidden)
				{
					cityNPC.gameObject.SetActive(false);
				}
			}
			else
			{
				Debug.LogError("There is no valid prefab for this City NPC Entity in its currenty state");
			}
		}
			
		_uiItem.enabled = !_isHidden;
		boxCollider.enabled = !_isHidden;

		if (isHidden)
		{
			CityController.instance.RemoveActiveNPCEntity(this);
		}
		else
		{
			CityController.instance.AddActiveNPCEntity(this);
		}

		// Runs after the body is loaded, because the check needs cityNPC.iconHolder.
		CheckForMissionActivation(npcState);

		// Shown as soon as the state initialises, without waiting for a tap.
		if (npcState.immediateConversation != null)
		{
			CityController.instance.HandleShowDialogue(npcState.immediateConversation, false, this, npcState, false);
		}
	}

	/// <summary>
	/// Initializes the null state.
	/// </summary>
	protected override void InitNullState()
	{
		if (cityNPC != null)
		{
			ObjectPool.PoolObject(cityNPC.gameObject, true);
			// Cleared so the zoom, hide and news flash handlers skip the pooled body.
			cityNPC = null;
		}
		CityController.instance.RemoveActiveNPCEntity(this);
		_uiItem.enabled = false;
		boxCollider.enabled = false;
	}

	/// <summary>
	/// Checks the given state to see if this NPC has a mission that isn't claimed yet, and to show the mission indicating icon on the NPC if so
	/// </summary>
	private void CheckForMissionActivation(CityEntityStateNPC state)
	{
		if (cityNPC == null || cityNPC.iconHolder == null)
			return;
		
		int missionUID = -1;
		// Greeting, then main, then pre-battle. The first conversation with a mission UID above -1
		// wins.
		if (state.greetingConversation != null && state.greetingConversation.missionUID > -1)  // Greeting Conversation
		{
			missionUID = state.greetingConversation.missionUID;
		}
		else if (state.mainConversation != null && state.mainConversation.missionUID > -1)    // Main Conversation
		{
			missionUID = state.mainConversation.missionUID;
		}
		else if (state.preBattleConversation != null && state.preBattleConversation.missionUID > -1) // Pre-Battle Conversation
		{
			missionUID = state.preBattleConversation.missionUID;
		}
		
		// Now check if the mission has been added/completed yet
		if(missionUID > -1)
		{
			MissionData missionData = player.GetMissionData(missionUID);
			MissionCompletedData missionCompletedData = player.GetMissionCompletedData(missionUID);
			bool isSideMission = GameManager.instance.communicatorDatabase.GetMission(missionUID).type == MissionType.Side;
			// The marker shows only for a side mission that is neither active nor completed. Once
			// the mission is added or finished, the marker is cleared.
			if(isSideMission && missionData == null && missionCompletedData == null)
			{
				cityNPC.iconHolder.gameObject.SetActive(true);	
				if(cityNPC.landmark != null)
				{
					cityNPC.landmark.Show("gui_citynotifiers_missionbubble");
				}
			}
			else
			{
				cityNPC.iconHolder.gameObject.SetActive(false);
				if(cityNPC.landmark != null)
				{
					cityNPC.landmark.ResetSpriteIcon();
				}
			}
		}
		else // Mission doesn't exist
		{
			cityNPC.iconHolder.gameObject.SetActive(false);
			if(cityNPC.landmark != null)
			{
				cityNPC.landmark.ResetSpriteIcon();
			}
		}
	}

	/// <summary>
	/// If the mission added was visible on this NPC, turn on their exclamation mark
	/// </summary>
	protected override void Player_MissionAdded (int arg1, bool arg2)
	{
		// The check is repeated here only when the base call left the same state object active.
		// InitState runs it for a newly initialised state.
		CityEntityState previousState = activeState;
		base.Player_MissionAdded(arg1,arg2);
		if(ReferenceEquals(previousState, activeState))
		{
			CheckForMissionActivation((CityEntityStateNPC)activeState);
		}
	}

	/// <summary>
	/// Array of states this entity can be in.
	/// </summary>
	/// <value>The states.</value>
	public override CityEntityState[] states { get { return _states; } }
}
