using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's accessories, as portraits in pages; only the page at pageIndex shows. It is filled
/// each time it shows. A swipe over uiItem turns the page while dragNavigationEnabled; a tapped
/// portrait raises AccessorySelected with its accessory.
/// </summary>
public class AccessoryPageController : MonoBehaviour
{
	private const string PORTRAIT_PATH = "Prefabs/Tower/AccessorySelectPortrait";

	public class Page
	{
		public List<AccessorySelectPortrait> items = new List<AccessorySelectPortrait>();
	}

	public tk2dUIItem uiItem;
	public bool dragNavigationEnabled = true;
	public List<Page> pages = new List<Page>();
	[SerializeField] private int _itemsPerPage = 4;
	[SerializeField] private float _spacing = 120f;
	[SerializeField] private float _minSwipe = 50f;		// Screen pixels a swipe must cover.

	public event Action<AccessoryItemDefinition> AccessorySelected;

	public int pageIndex { get; private set; }

	private List<AccessorySelectPortrait> portraits = new List<AccessorySelectPortrait>();
	private float swipeStartX;

	void Awake()
	{
		uiItem.OnDown += () => swipeStartX = Input.mousePosition.x;
		uiItem.OnRelease += EndSwipe;
	}

	void OnEnable()
	{
		// The list pages again each time it opens, whatever a tutorial turned off.
		dragNavigationEnabled = true;
		// The portraits are kept and filled again, so one pointed at stays where it was.
		List<AccessoryItemDefinition> accessories = Player.instance.accessories;
		while(portraits.Count > accessories.Count)
		{
			portraits[portraits.Count - 1].Tapped -= HandleTapped;
			ObjectPool.PoolObject(portraits.Pop().gameObject);
		}
		while(portraits.Count < accessories.Count)
		{
			AccessorySelectPortrait portrait = ObjectPool.GetObjectFromResource<AccessorySelectPortrait>(PORTRAIT_PATH);
			portrait.transform.SetParent(transform, false);
			portrait.Tapped += HandleTapped;
			portraits.Add(portrait);
		}
		pages.Clear();
		for(int i = 0; i < portraits.Count; i++)
		{
			if(i % _itemsPerPage == 0)
				pages.Add(new Page());
			portraits[i].transform.localPosition = new Vector3(i % _itemsPerPage * _spacing, 0f, 0f);
			portraits[i].Init(accessories[i]);
			pages[pages.Count - 1].items.Add(portraits[i]);
		}
		ShowPage(0);
	}

	void ShowPage(int index)
	{
		pageIndex = index;
		for(int i = 0; i < pages.Count; i++)
		{
			foreach(AccessorySelectPortrait portrait in pages[i].items)
				portrait.gameObject.SetActive(i == index);
		}
	}

	void EndSwipe()
	{
		float swipe = Input.mousePosition.x - swipeStartX;
		if(dragNavigationEnabled && Mathf.Abs(swipe) >= _minSwipe)
			ShowPage(Mathf.Clamp(pageIndex - (int)Mathf.Sign(swipe), 0, Mathf.Max(0, pages.Count - 1)));
	}

	void HandleTapped(AccessorySelectPortrait portrait)
	{
		if(AccessorySelected != null)
			AccessorySelected(portrait.accessory);
	}
}
