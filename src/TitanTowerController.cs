using UnityEngine;

/// <summary>
/// Runs the tower scene: its top menu and the pages it opens. ShowPage shows one page (a child
/// GameObject named as the page) and hides the others; CurPage names the one showing. The toybox
/// opens the player's figures in the character view, accessories the accessory list (a tapped one
/// shows in the accessories view), awards opens the achievement screen, exit
/// goes back to the top menu, and from the top menu back to the city.
/// </summary>
public class TitanTowerController : MonoBehaviour
{
	private const string CITY_SCENE = "City";
	private const string ACHIEVEMENT_SCREEN_PATH = "Prefabs/GUI/AchievementScreen";

	public static TitanTowerController instance;

	public tk2dUIItem exitButton;
	public tk2dUIItem toyboxButton;
	public tk2dUIItem accessoriesButton;
	public tk2dUIItem libraryButton;
	public tk2dUIItem awardsButton;
	public tk2dUIItem riddlerShopButton;
	public GameObject topMenu;
	public Animator topMenuAnimator;	// Plays "intro" when the top menu shows animated.
	public CharacterView characterView;
	public ModChipScreen modChipScreen;
	public MySquad mySquad;
	public AccessorySelect accessorySelect;
	public AccessoriesView accessoriesView;
	public AccessoryEquipBar accessoryEquipBar;
	public CombineScreen combineScreen;
	public Transform modelViewer;
	public tk2dCamera modelViewerCamera;
	public tk2dCamera guiCamera4b;

	public string CurPage { get; private set; }

	private AchievementScreen achievementScreen;

	void Awake()
	{
		instance = this;
		exitButton.OnClick += Exit;
		toyboxButton.OnClick += OpenToybox;
		awardsButton.OnClick += ShowAwards;
		accessoriesButton.OnClick += () => { if(!topMenuAnimator.IsPlaying()) ShowPage("accessorySelect", true); };
		accessorySelect.accessoryPageController.AccessorySelected += ShowAccessory;
		ShowPage("topMenu", true);
	}

	public void ShowPage(string pageName, bool animate)
	{
		foreach(GameObject page in new[] { topMenu, characterView.gameObject, modChipScreen.gameObject, accessorySelect.gameObject, accessoriesView.gameObject, combineScreen.gameObject })
			page.SetActive(page.name == pageName);
		CurPage = pageName;
		if(animate && pageName == "topMenu")
		{
			// Applied at once, so the intro counts as playing from this frame on.
			topMenuAnimator.Play("intro", 0, 0f);
			topMenuAnimator.Update(0f);
		}
	}

	// The top menu's buttons take no tap while its intro plays.
	void OpenToybox()
	{
		if(Player.instance.characters.Count == 0 || topMenuAnimator.IsPlaying())
			return;
		characterView.Init(Player.instance.characters[0], Player.instance.characters, Player.instance);
		ShowPage("characterView", true);
	}

	void ShowAccessory(AccessoryItemDefinition accessory)
	{
		accessoriesView.Show(accessory);
		ShowPage("accessoriesView", true);
	}

	void ShowAwards()
	{
		if(topMenuAnimator.IsPlaying())
			return;
		if(achievementScreen == null)
			achievementScreen = ObjectPool.GetObjectFromResource<AchievementScreen>(ACHIEVEMENT_SCREEN_PATH);
		achievementScreen.Init();
	}

	void Exit()
	{
		if(CurPage == "topMenu")
			LoadingScreenCover.LoadScene(CITY_SCENE);
		else
			ShowPage("topMenu", true);
	}
}
