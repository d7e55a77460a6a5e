using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A list of figures as portraits in pages; only the page at pageIndex shows. A swipe over uiItem
/// turns the page while dragging and drag navigation are enabled, a tap on a dot goes to its page
/// while dot navigation is, and a tapped portrait raises CharacterSelected while portrait
/// selection is.
/// </summary>
public class PageController : MonoBehaviour
{
	private const string PORTRAIT_PATH = "Prefabs/Tower/CharacterSelectPortrait";

	/// <summary>
	/// Single: one figure is picked at a time.
	/// </summary>
	public enum ViewMode
	{
		Single,
	}

	public tk2dUIItem uiItem;
	public tk2dUIItem[] dots;
	public bool dragEnabled = true;
	public bool dragNavigationEnabled = true;
	public bool dotNavigationEnabled = true;
	public bool portraitSelectionEnabled = true;
	[SerializeField] private int _itemsPerPage = 4;
	[SerializeField] private float _spacing = 120f;
	[SerializeField] private float _minSwipe = 50f;		// Screen pixels a swipe must cover.

	public event Action<Character> CharacterSelected;

	public List<Character> filteredCharacters { get; private set; }
	public int pageIndex { get; private set; }

	private List<Page> pages = new List<Page>();
	private float swipeStartX;

	void Awake()
	{
		uiItem.OnDown += () => swipeStartX = Input.mousePosition.x;
		uiItem.OnRelease += EndSwipe;
		for(int i = 0; i < dots.Length; i++)
		{
			int index = i;
			dots[i].OnClick += () => { if(dotNavigationEnabled) ShowPage(index); };
		}
	}

	/// <summary>
	/// Shows the figures, sorted by level (highest first) with sort, on the current page with
	/// keepPage, else on the first.
	/// </summary>
	public void SetList(List<Character> characters, ViewMode viewMode, bool sort, bool keepPage)
	{
		filteredCharacters = new List<Character>(characters);
		if(sort)
			filteredCharacters.Sort((a, b) => b.level.CompareTo(a.level));
		foreach(Page page in pages)
		{
			foreach(CharacterSelectPortrait portrait in page.items)
			{
				portrait.Tapped -= HandleTapped;
				ObjectPool.PoolObject(portrait.gameObject);
			}
		}
		// New pages: a page handed out before keeps its portraits.
		pages = new List<Page>();
		for(int i = 0; i < filteredCharacters.Count; i++)
		{
			if(i % _itemsPerPage == 0)
				pages.Add(new Page());
			CharacterSelectPortrait portrait = ObjectPool.GetObjectFromResource<CharacterSelectPortrait>(PORTRAIT_PATH);
			portrait.transform.SetParent(transform, false);
			portrait.transform.localPosition = new Vector3(i % _itemsPerPage * _spacing, 0f, 0f);
			portrait.Init(filteredCharacters[i]);
			portrait.Tapped += HandleTapped;
			pages[pages.Count - 1].items.Add(portrait);
		}
		ShowPage(keepPage ? pageIndex : 0);
	}

	/// <summary>
	/// The page showing the figure, or null.
	/// </summary>
	public Page GetPageWithCharacter(Character character)
	{
		return pages.Find(page => page.items.Exists(portrait => portrait.character == character));
	}

	void ShowPage(int index)
	{
		pageIndex = Mathf.Clamp(index, 0, Mathf.Max(0, pages.Count - 1));
		for(int i = 0; i < pages.Count; i++)
		{
			foreach(CharacterSelectPortrait portrait in pages[i].items)
				portrait.gameObject.SetActive(i == pageIndex);
		}
	}

	void EndSwipe()
	{
		float swipe = Input.mousePosition.x - swipeStartX;
		if(dragEnabled && dragNavigationEnabled && Mathf.Abs(swipe) >= _minSwipe)
			ShowPage(pageIndex - (int)Mathf.Sign(swipe));
	}

	void HandleTapped(CharacterSelectPortrait portrait)
	{
		if(portraitSelectionEnabled && CharacterSelected != null)
			CharacterSelected(portrait.character);
	}
}
