/*
 * Keeps a PathNode's settings for activity, stopping, teleporting, scene loading, animator
 * triggers, camera FOV, conversations and music in step with the active CityEntity state. Start
 * first records the node's scene-authored settings in originalOverrideSettings and only then calls
 * base.Start, so that anything base.Start applies still sees the unchanged values. InitState goes
 * through the settings group by group: where the state's override flag is set, the state's values
 * go in; otherwise the recorded values are restored. InitNullState restores every recorded value,
 * which leaves the node exactly as authored in the scene.
 */
using UnityEngine;

/// <summary>
/// Component for tagging PathNodes in the City scene.
/// </summary>
[RequireComponent(typeof(PathNode))]
public class CityEntityPathNode : CityEntity
{
	/// <summary>
	/// Returned through the states override and cast to CityEntityStatePathNode in InitState, so
	/// every entry must be of that type.
	/// </summary>
	[SerializeField] private CityEntityStatePathNode[] _states;	// Array of states this PathNode can be in.
	/// <summary>
	/// Start and both Init methods use this field without a null check, so it must be assigned;
	/// RequireComponent only ensures that a PathNode exists on the object.
	/// </summary>
	[SerializeField] private PathNode _pathNode;				// PathNode being tagged.

	// How the PathNode component was setup when loading this game object
	private CityEntityStatePathNode.PathNodeOverrideSettings originalOverrideSettings;

	/// <summary>
	/// Initializes components.
	/// </summary>
	protected override void Start()
	{
		// Set the original override settings state
		originalOverrideSettings = new CityEntityStatePathNode.PathNodeOverrideSettings();
		// Each setting copied here must also be restored in InitState and InitNullState; if one of
		// those places is skipped, a setting would keep the value left by an earlier state.
		originalOverrideSettings.isActiveOverride = _pathNode.isActive;
		originalOverrideSettings.forceStopOverride = _pathNode.forceStop;
		originalOverrideSettings.teleportToNodeOverride = _pathNode.teleportToNode;
		originalOverrideSettings.teleportNodeOverride = _pathNode.teleportNode;
		originalOverrideSettings.loadSceneOverride = _pathNode.loadScene;
		originalOverrideSettings.loadSceneNameOverride = _pathNode.loadSceneName;
		originalOverrideSettings.startAtNodeNamedOverride = _pathNode.startAtNodeNamed;
		originalOverrideSettings.startFacingRightOverride = _pathNode.startFacingRight;
		originalOverrideSettings.setTriggerOverride = _pathNode.setTrigger;
		originalOverrideSettings.triggerNameOverride = _pathNode.triggerName;
		originalOverrideSettings.adjustCameraFOVOverride = _pathNode.adjustCameraFOV;
		originalOverrideSettings.targetCameraFOVOverride = _pathNode.targetCameraFOV;
		originalOverrideSettings.triggersConvoOverride = _pathNode.triggersConvo;
		originalOverrideSettings.triggersMusicOverride = _pathNode.triggersMusic;
		originalOverrideSettings.triggersMusicNighttimeOverride = _pathNode.triggersMusicNighttime;

		// Runs after the snapshot so the recorded values are the scene's own rather than values
		// already changed by a state.
		base.Start();
	}

	/// <summary>
	/// Initializes an active state.
	/// </summary>
	/// <param name="state">State to initialize.</param>
	protected override void InitState(CityEntityState state)
	{
		// An InvalidCastException is thrown here if a state of another type reaches this entity.
		CityEntityStatePathNode pathNodeState = (CityEntityStatePathNode)state;

		if (pathNodeState.overrideSettings.overrideIsActive)
		{
			_pathNode.isActive = pathNodeState.overrideSettings.isActiveOverride;
		}
		else
		{
			_pathNode.isActive = originalOverrideSettings.isActiveOverride;
		}

		if (pathNodeState.overrideSettings.overrideForceStop)
		{
			_pathNode.forceStop = pathNodeState.overrideSettings.forceStopOverride;
		}
		else
		{
			_pathNode.forceStop = originalOverrideSettings.forceStopOverride;
		}

		if (pathNodeState.overrideSettings.overrideTeleportToNode)
		{
			_pathNode.teleportToNode = pathNodeState.overrideSettings.teleportToNodeOverride;
			// The target node is replaced only when the override turns teleporting on. If a state
			// turns it off, teleportNode keeps its previous value, for example the node X set by
			// an earlier state, but it goes unused while teleportToNode is false.
			if (_pathNode.teleportToNode)
			{
				_pathNode.teleportNode = pathNodeState.overrideSettings.teleportNodeOverride;
			}
		}
		else
		{
			// Without an override, the flag and its dependent node are both restored together, so
			// nothing from a previous state survives.
			_pathNode.teleportToNode = originalOverrideSettings.teleportToNodeOverride;
			_pathNode.teleportNode = originalOverrideSettings.teleportNodeOverride;
		}

		if (pathNodeState.overrideSettings.overrideLoadScene)
		{
			_pathNode.loadScene = pathNodeState.overrideSettings.loadSceneOverride;
			// As with teleporting, the scene name, start node and facing are replaced only when
			// the override enables scene loading.
			if (_pathNode.loadScene)
			{
				_pathNode.loadSceneName = pathNodeState.overrideSettings.loadSceneNameOverride;
				_pathNode.startAtNodeNamed = pathNodeState.overrideSettings.startAtNodeNamedOverride;
				_pathNode.startFacingRight = pathNodeState.overrideSettings.startFacingRightOverride;
			}
		}
		else
		{
			_pathNode.loadScene = originalOverrideSettings.loadSceneOverride;
			_pathNode.loadSceneName = originalOverrideSettings.loadSceneNameOverride;
			_pathNode.startAtNodeNamed = originalOverrideSettings.startAtNodeNamedOverride;
			_pathNode.startFacingRight = originalOverrideSettings.startFacingRightOverride;
		}

		// Unlike the teleport, scene and FOV groups, both the flag and the trigger name are copied
		// whether or not the trigger is enabled.
		if (pathNodeState.overrideSettings.overrideSetTrigger)
		{
			_pathNode.setTrigger = pathNodeState.overrideSettings.setTriggerOverride;
			_pathNode.triggerName = pathNodeState.overrideSettings.triggerNameOverride;
		}
		else
		{
			_pathNode.setTrigger = originalOverrideSettings.setTriggerOverride;
			_pathNode.triggerName = originalOverrideSettings.triggerNameOverride;
		}
		
		if (pathNodeState.overrideSettings.overrideAdjustCameraFOV)
		{
			_pathNode.adjustCameraFOV = pathNodeState.overrideSettings.adjustCameraFOVOverride;
			// The target FOV is taken only when the override enables the adjustment; turning it
			// off leaves the earlier target in place.
			if (_pathNode.adjustCameraFOV)
			{
				_pathNode.targetCameraFOV = pathNodeState.overrideSettings.targetCameraFOVOverride;
			}
		}
		else
		{
			_pathNode.adjustCameraFOV = originalOverrideSettings.adjustCameraFOVOverride;
			_pathNode.targetCameraFOV = originalOverrideSettings.targetCameraFOVOverride;
		}

		if (pathNodeState.overrideSettings.overrideTriggersConvo)
		{
			_pathNode.triggersConvo = pathNodeState.overrideSettings.triggersConvoOverride;
		}
		else
		{
			_pathNode.triggersConvo = originalOverrideSettings.triggersConvoOverride;
		}
		
		if (pathNodeState.overrideSettings.overrideTriggersMusic)
		{
			_pathNode.triggersMusic = pathNodeState.overrideSettings.triggersMusicOverride;
		}
		else
		{
			_pathNode.triggersMusic = originalOverrideSettings.triggersMusicOverride;
		}

		if (pathNodeState.overrideSettings.overrideTriggersMusicNighttime)
		{
			_pathNode.triggersMusicNighttime = pathNodeState.overrideSettings.triggersMusicNighttimeOverride;
		}
		else
		{
			_pathNode.triggersMusicNighttime = originalOverrideSettings.triggersMusicNighttimeOverride;
		}

	}

	/// <summary>
	/// Initializes the null state.
	/// </summary>
	protected override void InitNullState()
	{
		// Every setting is restored from the snapshot without looking at any override flags, which
		// gives the same result as InitState with all flags cleared.
		_pathNode.isActive = originalOverrideSettings.isActiveOverride;
		_pathNode.forceStop = originalOverrideSettings.forceStopOverride;
		_pathNode.teleportToNode = originalOverrideSettings.teleportToNodeOverride;
		_pathNode.teleportNode = originalOverrideSettings.teleportNodeOverride;
		_pathNode.loadScene = originalOverrideSettings.loadSceneOverride;
		_pathNode.loadSceneName = originalOverrideSettings.loadSceneNameOverride;
		_pathNode.startAtNodeNamed = originalOverrideSettings.startAtNodeNamedOverride;
		_pathNode.startFacingRight = originalOverrideSettings.startFacingRightOverride;
		_pathNode.setTrigger = originalOverrideSettings.setTriggerOverride;
		_pathNode.triggerName = originalOverrideSettings.triggerNameOverride;
		_pathNode.adjustCameraFOV = originalOverrideSettings.adjustCameraFOVOverride;
		_pathNode.targetCameraFOV = originalOverrideSettings.targetCameraFOVOverride;
		_pathNode.triggersConvo = originalOverrideSettings.triggersConvoOverride;
		_pathNode.triggersMusic = originalOverrideSettings.triggersMusicOverride;
		_pathNode.triggersMusicNighttime = originalOverrideSettings.triggersMusicNighttimeOverride;
	}

	/// <summary>
	/// Array of states this entity can be in.
	/// </summary>
	/// <value>The states.</value>
	public override CityEntityState[] states { get { return _states; } }
}
