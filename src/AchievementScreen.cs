/*
 * Lists one row per achievement and slides the panel on and off screen with DOTween. Awake hides
 * the panel without animation and builds the rows. Init fills every row, counts the unlocked
 * achievements, shows the panel and tweens it onscreen. The exit button and exit panel are wired
 * to Hide only after that tween completes. Hide unwires them and tweens the panel offscreen, and
 * then HideImmediate deactivates everything and raises Closed.
 */
using TMPro;
using System;
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class AchievementScreen : MonoBehaviour
{
	public Action Closed;
	public AchievementEntry entryPrefab;
	public tk2dUIScrollableArea scrollableArea;
	public TextMeshPro unlockedAchievementsNum;
	public TextMeshPro totalAchievementsNum;
	public tk2dUIItem exitButton;
	public tk2dUIItem exitPanel;
    public GameObject animGroup;
	public Vector3 onscreenLocalPosition;
	public Vector3 offscreenLocalPosition;
	public float ySpacing;

	public float tweenDuration = 0.25f;

	List<AchievementEntry> entries;
	void Awake()
	{
		Hide(false);
		InitAchievementEntries();
	}

	void OnDestroy()
	{
		exitButton.OnClick -= HandleExitClicked;
		exitPanel.OnClick -= HandleExitClicked;
	}



	void InitAchievementEntries()
	{
		var numAchievements = GameManager.instance.achievementsDatabase.achievements.Count;

		// Rows are built only once, and later calls reuse the existing list.
		if(entries == null)
		{
			// The prefab itself is the first row, so clones start at index 1. For example, with 3
			// achievements the rows sit 0, ySpacing and 2*ySpacing below the prefab.
			entries = new List<AchievementEntry>(){entryPrefab};
			for(var i = 1; i < numAchievements; i++)
			{
				var instance = Instantiate(entryPrefab);
				instance.transform.position = entryPrefab.transform.position + new Vector3(0f, -ySpacing*i);
				instance.transform.parent = entryPrefab.transform.parent;
				entries.Add(instance);
			}
		}
	}

	public void Init()
	{
		InitAchievementEntries();
		int numUnlocked = 0;
		var numAchievements = GameManager.instance.achievementsDatabase.achievements.Count;
		for(var i = 0; i < numAchievements; i++)
		{
			var achievementData = GameManager.instance.achievementsDatabase.achievements[i];
			entries[i].Init(achievementData);
			if(GameManager.instance.achievementsDatabase.IsAchievementUnlocked(achievementData.id))
			{
				numUnlocked++;
			}
		}

		unlockedAchievementsNum.text = numUnlocked.ToString();
		totalAchievementsNum.text = numAchievements.ToString();

		exitButton.gameObject.SetActive(true);
		exitPanel.gameObject.SetActive(true);
		animGroup.gameObject.SetActive(true);
		// Killing any running tween stops a hide that is still in progress from finishing and
		// deactivating the panel.
		animGroup.transform.DOKill();
		animGroup.transform
		         .DOLocalMove(onscreenLocalPosition, tweenDuration)
		         .SetEase(Ease.OutBack)
		         .OnComplete(()=>
		                     {
			exitButton.OnClick += HandleExitClicked;
			exitPanel.OnClick += HandleExitClicked;
		                     });
	}

	void Hide(bool animate = true)
	{
		// Unsubscribing first blocks further exit clicks during the outgoing tween.
		exitButton.OnClick -= HandleExitClicked;
		exitPanel.OnClick -= HandleExitClicked;
		if(animate)
		{
			animGroup.transform
			         .DOLocalMove(offscreenLocalPosition, tweenDuration)
			         .SetEase(Ease.InBack)
			         .OnComplete(HideImmediate);
		}
		else
		{
			HideImmediate();
		}
	}

	void HideImmediate()
	{
		animGroup.transform.localPosition = offscreenLocalPosition;
		animGroup.gameObject.SetActive(false);
		exitButton.gameObject.SetActive(false);
		exitPanel.gameObject.SetActive(false);

		// Closed is also raised by the non-animated hide in Awake.
		if(Closed != null)
		{
			Closed();
		}
	}

	void HandleExitClicked()
	{
		Hide();
	}
}
