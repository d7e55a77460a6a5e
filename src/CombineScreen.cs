using System.Linq;
using TMPro;
using UnityEngine;

/// <summary>
/// The tower page where other figures are fed to the viewed one. A tapped portrait goes into the
/// slot (childCombineCharacter; a tap on the slot empties it); feed gives that figure's shininess
/// to the viewed one and takes it out of the collection, and the shown shininess counts up to the
/// new value, with the back button off until it is there. The first pick while showWarning shows
/// the warning that fed figures are gone. Silkie's button opens the cheat sheet; a tap closes it.
/// </summary>
public class CombineScreen : MonoBehaviour
{
	private const string CHEAT_SHEET_PATH = "Prefabs/Tower/SilkieCheatSheet";

	public PageController pageController;
	public tk2dUIItem feedButton;
	public tk2dUIItem backButton;
	public tk2dUIItem slotCharButton;
	public tk2dUIItem silkieButton;
	public Animator silkieAnimator;
	public TextMeshPro currentShininess;
	public bool showWarning = true;
	[SerializeField] private tk2dUIItem[] _sortButtons;		// By level, by name.
	[SerializeField] private TextMeshPro _slotName;
	[SerializeField] private GameObject _warning;
	[SerializeField] private Vector3 _cheatSheetOffset;
	[SerializeField] private int _shininessPerLevel = 10;	// Gained for each level of a fed figure.
	[SerializeField] private float _countSpeed = 20f;		// Shininess counted up a second.

	public Character childCombineCharacter { get; private set; }
	public GameObject silkieCheatSheet { get; private set; }

	private Character character;
	private float shownShininess;
	private bool counting;

	void Awake()
	{
		pageController.CharacterSelected += Pick;
		slotCharButton.OnClick += () => SetChild(null);
		feedButton.OnClick += Feed;
		backButton.OnClick += () => TitanTowerController.instance.ShowPage("characterView", true);
		silkieButton.OnClick += OpenCheatSheet;
		_sortButtons[0].OnClick += () => pageController.SetList(pageController.filteredCharacters, PageController.ViewMode.Single, true, false);
		_sortButtons[1].OnClick += () => pageController.SetList(pageController.filteredCharacters.OrderBy(x => x.characterDefinition.characterName).ToList(), PageController.ViewMode.Single, false, false);
	}

	/// <summary>
	/// Shows the page for the figure, with the player's other figures to feed it.
	/// </summary>
	public void Init(Character character)
	{
		this.character = character;
		shownShininess = character.shininess;
		currentShininess.text = character.shininess.ToString();
		SetChild(null);
		_warning.SetActive(false);
		TitanTowerController.instance.ShowPage("combineScreen", true);
		pageController.SetList(Player.instance.characters.FindAll(x => x != character), PageController.ViewMode.Single, true, false);
	}

	public bool IsCurrentShininessAtTarget()
	{
		return shownShininess >= character.shininess;
	}

	public void EnableSortButtons(bool enabled)
	{
		foreach(tk2dUIItem button in _sortButtons)
			button.enabled = enabled;
	}

	void Update()
	{
		if(!counting)
			return;
		shownShininess = Mathf.Min(shownShininess + _countSpeed * Time.deltaTime, character.shininess);
		currentShininess.text = Mathf.RoundToInt(shownShininess).ToString();
		if(IsCurrentShininessAtTarget())
		{
			counting = false;
			backButton.enabled = true;
		}
	}

	void Pick(Character child)
	{
		SetChild(child);
		_warning.SetActive(showWarning);
		showWarning = false;
	}

	void SetChild(Character child)
	{
		childCombineCharacter = child;
		_slotName.text = child == null ? string.Empty : child.characterDefinition.characterName;
	}

	void Feed()
	{
		Character child = childCombineCharacter;
		if(child == null)
			return;
		character.AddShininess(child.level * _shininessPerLevel);
		Player.instance.RemoveCharacter(child);
		pageController.SetList(pageController.filteredCharacters.FindAll(x => x != child), PageController.ViewMode.Single, false, true);
		SetChild(null);
		_warning.SetActive(false);
		backButton.enabled = false;
		counting = true;
	}

	void OpenCheatSheet()
	{
		if(silkieCheatSheet != null)
			return;
		silkieCheatSheet = ObjectPool.GetObjectFromResource(CHEAT_SHEET_PATH, silkieAnimator.transform.position + _cheatSheetOffset);
		silkieCheatSheet.GetComponent<tk2dUIItem>().OnClick += CloseCheatSheet;
	}

	void CloseCheatSheet()
	{
		silkieCheatSheet.GetComponent<tk2dUIItem>().OnClick -= CloseCheatSheet;
		ObjectPool.PoolObject(silkieCheatSheet);
		silkieCheatSheet = null;
	}
}
