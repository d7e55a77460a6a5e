using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the city map: it holds the city's camera, character and communicator, sends the character
/// where the player taps on the map, and shows conversations, among them the one of an NPC the
/// player taps.
/// </summary>
public class CityController : MonoBehaviour
{
	private const string DIALOGUE_TREE_PATH = "Prefabs/GUI/DialogueTree";
	private const string DAILY_MISSION_GUI_PATH = "Prefabs/GUI/DailyMissionGUI";
	public const string TITAN_TOWER_SCENE = "TitanTower";

	public static CityController instance { get; private set; }

	[SerializeField] private CameraPinchZoomer _pinchZoomer;	// The city camera's zoom.
	[SerializeField] private CityCharacter _cityCharacter;		// The player's character.
	[SerializeField] private Transform _cameraHolder;			// Parent of the city camera.
	[SerializeField] private Communicator _communicator;		// The city's clock and news flashes.
	[SerializeField] private CityName _cityName;				// Which city this is.
	[SerializeField] private tk2dUIItem _dailyMissionButton;	// Opens the daily mission panel.
	[SerializeField] private GameObject _pauseScreen;			// Shown while the game is paused.
	[SerializeField] private GameObject _titanTowerBtnObj;		// Opens the tower.
	[SerializeField] private GameObject _magnifyingGlassObj;	// Zooms the map out and back in.

	public CameraPinchZoomer pinchZoomer { get { return _pinchZoomer; } }
	public CityCharacter cityCharacter { get { return _cityCharacter; } }
	public Transform cameraHolder { get { return _cameraHolder; } }
	public Communicator communicator { get { return _communicator; } }
	public CityName cityName { get { return _cityName; } }
	public GameObject pauseScreen { get { return _pauseScreen; } }
	public GameObject titanTowerBtnObj { get { return _titanTowerBtnObj; } }
	public GameObject magnifyingGlassObj { get { return _magnifyingGlassObj; } }

	private List<CityEntityNPC> activeNPCEntities = new List<CityEntityNPC>();	// NPCs that can be talked to.
	private bool manualWayPointPrevented;										// Whether map taps are ignored.

	void Awake()
	{
		instance = this;
	}

	void OnEnable()
	{
		EventMessenger.Instance.AddListener<NPCEntityInteractEvent>(HandleNPCEntityInteract);
		EventMessenger.Instance.AddListener<StartConversationEvent>(HandleStartConversation);
		if(_dailyMissionButton != null)
			_dailyMissionButton.OnClick += ShowDailyMissionGUI;
	}

	// The buttons are wired once the scene has set them up.
	void Start()
	{
		if(_titanTowerBtnObj != null)
			_titanTowerBtnObj.GetComponent<tk2dUIItem>().OnClick += OpenTitanTower;
		if(_magnifyingGlassObj != null)
			_magnifyingGlassObj.GetComponent<tk2dUIItem>().OnClick += _pinchZoomer.ToggleZoom;
	}

	/// <summary>
	/// Leaves the city for the tower, behind the loading cover.
	/// </summary>
	public void OpenTitanTower()
	{
		LoadingScreenCover.LoadScene(TITAN_TOWER_SCENE);
	}

	void OnDisable()
	{
		EventMessenger.Instance.RemoveListener<NPCEntityInteractEvent>(HandleNPCEntityInteract);
		EventMessenger.Instance.RemoveListener<StartConversationEvent>(HandleStartConversation);
		if(_dailyMissionButton != null)
			_dailyMissionButton.OnClick -= ShowDailyMissionGUI;
	}

	/// <summary>
	/// A tap on the map, away from anything tappable and with no conversation showing, walks the
	/// character there.
	/// </summary>
	void Update()
	{
		if(!Input.GetMouseButtonDown(0) || manualWayPointPrevented || !_cityCharacter.AllowInput || IsDialogueShowing())
			return;
		if(IsOverUIItem(Input.mousePosition))
			return;

		_cityCharacter.MoveTo(_pinchZoomer.thisCamera.ScreenToWorldPoint(Input.mousePosition));
	}

	public void AddActiveNPCEntity(CityEntityNPC npcEntity)
	{
		if(!activeNPCEntities.Contains(npcEntity))
			activeNPCEntities.Add(npcEntity);
	}

	public void RemoveActiveNPCEntity(CityEntityNPC npcEntity)
	{
		activeNPCEntities.Remove(npcEntity);
	}

	/// <summary>
	/// Opens the daily mission panel from its prefab.
	/// </summary>
	public void ShowDailyMissionGUI()
	{
		ObjectPool.GetObjectFromResource<DailyMissionGUI>(DAILY_MISSION_GUI_PATH, Vector3.zero).Init();
	}

	/// <summary>
	/// While prevented, taps on the map do not move the character.
	/// </summary>
	public void PreventManualWayPoint(bool prevent)
	{
		manualWayPointPrevented = prevent;
	}

	/// <summary>
	/// Shows a conversation. stopCharacter stops the character's walk first; faceCharacter turns
	/// the NPC toward the character.
	/// </summary>
	public void HandleShowDialogue(Conversation conversation, bool stopCharacter, CityEntityNPC npcEntity, CityEntityStateNPC npcState, bool faceCharacter)
	{
		if(stopCharacter)
			_cityCharacter.StopMove();
		if(faceCharacter && npcEntity != null)
			npcEntity.FaceTarget(_cityCharacter.transform);

		DialogueTree dialogueTree = DialogueTree.instance;
		if(dialogueTree == null)
			dialogueTree = ObjectPool.GetObjectFromResource<DialogueTree>(DIALOGUE_TREE_PATH, Vector3.zero, false);
		dialogueTree.Show(conversation);
	}

	/// <summary>
	/// Shows a conversation and ends when it has been played.
	/// </summary>
	public IEnumerator PlayConvo(Conversation conversation)
	{
		HandleShowDialogue(conversation, true, null, null, false);
		yield return new WaitWhile(IsDialogueShowing);
	}

	/// <summary>
	/// A tapped NPC that can be talked to shows its active state's main conversation, or its
	/// greeting when it has none.
	/// </summary>
	private void HandleNPCEntityInteract(NPCEntityInteractEvent interactEvent)
	{
		CityEntityNPC npcEntity = interactEvent.npcEntity;
		if(!activeNPCEntities.Contains(npcEntity))
			return;

		CityEntityStateNPC npcState = (CityEntityStateNPC)npcEntity.activeState;
		Conversation conversation = npcState.mainConversation != null ? npcState.mainConversation : npcState.greetingConversation;
		if(conversation != null)
			HandleShowDialogue(conversation, true, npcEntity, npcState, true);
	}

	/// <summary>
	/// A conversation raised by a city object (the mailbox) is shown as any other.
	/// </summary>
	private void HandleStartConversation(StartConversationEvent startConversationEvent)
	{
		HandleShowDialogue(startConversationEvent.conversation, true, null, null, false);
	}

	private bool IsDialogueShowing()
	{
		return DialogueTree.instance != null && DialogueTree.instance.gameObject.activeInHierarchy;
	}

	/// <summary>
	/// Whether a tappable item's collider (3D or 2D) lies under the screen point, seen from any camera.
	/// </summary>
	public static bool IsOverUIItem(Vector3 screenPoint)
	{
		Camera[] cameras = Camera.allCameras;
		for(int i = 0; i < cameras.Length; ++i)
		{
			RaycastHit hit;
			if(Physics.Raycast(cameras[i].ScreenPointToRay(screenPoint), out hit) && hit.collider.GetComponent<tk2dUIItem>() != null)
				return true;
			Vector2 point = cameras[i].ScreenToWorldPoint(screenPoint);
			foreach(BoxCollider2D box in FindObjectsOfType<BoxCollider2D>())
			{
				if(box.enabled && (cameras[i].cullingMask & (1 << box.gameObject.layer)) != 0 && box.OverlapPoint(point) && box.GetComponent<tk2dUIItem>() != null)
					return true;
			}
		}
		return false;
	}
}
