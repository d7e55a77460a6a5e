/*
 * Builds paged portraits of the mod chips the player owns, and turns those pages on a swipe or
 * reports a pressed portrait to DragStarted listeners. On each enable, old portraits go back to
 * the pool. The item database is then walked in order, and one pooled portrait is made for each
 * mod chip the player holds at least one of. A new page is opened whenever the last one is full,
 * and the first page is shown. Pointer down on uiItem stores the x position, and release compares
 * against it to turn pages.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's mod chips, as portraits in pages; only the page at pageIndex shows. It is filled
/// each time it shows. A swipe over uiItem turns the page unless ignorePageDragging; pressing a
/// portrait starts dragging it (DragStarted) unless ignorePortraitDragging.
/// </summary>
public class ModChipSelector : MonoBehaviour
{
	private const string PORTRAIT_PATH = "Prefabs/Tower/ModChipSelectPortrait";

	public class Page
	{
		public List<ModChipSelectPortrait> items = new List<ModChipSelectPortrait>();
	}

	public tk2dUIItem uiItem;
	public int pageIndex;
	public bool ignorePageDragging;
	public bool ignorePortraitDragging;
	public List<Page> pages = new List<Page>();
	[SerializeField] private int _itemsPerPage = 4;
	[SerializeField] private float _spacing = 120f;
	[SerializeField] private float _minSwipe = 50f;		// Screen pixels a swipe must cover.

	public event Action<ModChipSelectPortrait> DragStarted;

	private float swipeStartX;

	void Awake()
	{
		uiItem.OnDown += () => swipeStartX = Input.mousePosition.x;
		uiItem.OnRelease += EndSwipe;
	}

	void OnEnable()
	{
		foreach(Page page in pages)
		{
			foreach(ModChipSelectPortrait portrait in page.items)
			{
				// Detaching before pooling leaves the += further down as this selector's only
				// subscription on a portrait, even if the pool hands the same one back.
				portrait.Pressed -= HandlePortraitPressed;
				ObjectPool.PoolObject(portrait.gameObject);
			}
		}
		pages.Clear();
		foreach(ItemDefinition item in GameManager.instance.itemDatabase.items)
		{
			if(!(item is ModChipDefinition) || Player.instance.GetItemCount(item.uid) <= 0)
				continue;
			// The first chip opens a page, and so does any chip that finds the last page full.
			// With 4 per page, the fifth owned chip opens page 1.
			if(pages.Count == 0 || pages[pages.Count - 1].items.Count == _itemsPerPage)
				pages.Add(new Page());
			List<ModChipSelectPortrait> items = pages[pages.Count - 1].items;
			ModChipSelectPortrait portrait = ObjectPool.GetObjectFromResource<ModChipSelectPortrait>(PORTRAIT_PATH);
			portrait.transform.SetParent(transform, false);
			// x is the slot within its page, so every page lays out from the same origin: with the
			// defaults its slots sit at 0, 120, 240 and 360. Pages overlap, which is why ShowPage
			// hides all but one.
			portrait.transform.localPosition = new Vector3(items.Count * _spacing, 0f, 0f);
			portrait.Init((ModChipDefinition)item);
			portrait.Pressed += HandlePortraitPressed;
			items.Add(portrait);
		}
		// With no owned chips, pages stays empty, and this only sets pageIndex to 0.
		ShowPage(0);
	}

	void ShowPage(int index)
	{
		pageIndex = index;
		for(int i = 0; i < pages.Count; i++)
		{
			foreach(ModChipSelectPortrait portrait in pages[i].items)
				portrait.gameObject.SetActive(i == index);
		}
	}

	void EndSwipe()
	{
		float swipe = Input.mousePosition.x - swipeStartX;
		if(!ignorePageDragging && Mathf.Abs(swipe) >= _minSwipe)
			ShowPage(Mathf.Clamp(pageIndex - (int)Mathf.Sign(swipe), 0, Mathf.Max(0, pages.Count - 1)));
	}

	void HandlePortraitPressed(ModChipSelectPortrait portrait)
	{
		if(!ignorePortraitDragging && DragStarted != null)
			DragStarted(portrait);
	}
}
