using UnityEngine;

/// <summary>
/// A node of the city's walking paths, with what happens when the character reaches it: it can
/// stop the character, teleport it to another node, load a scene, set a trigger, adjust the
/// camera, start a conversation or change the music.
/// </summary>
public class PathNode : MonoBehaviour
{
	public bool isActive = true;
	public bool forceStop;

	public bool teleportToNode;
	public PathNode teleportNode;

	public bool loadScene;
	public string loadSceneName;
	public string startAtNodeNamed;
	public bool startFacingRight;

	public bool setTrigger;
	public string triggerName;

	public bool adjustCameraFOV;
	public float targetCameraFOV;

	public Conversation triggersConvo;
	public AudioClip triggersMusic;
	public AudioClip triggersMusicNighttime;
}
