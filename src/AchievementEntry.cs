/*
 * Fills one achievement row from its data: the icon sprite, plus a title and description looked up
 * by the achievement id (the description under the id with "_DESC" appended). It then colours the
 * row by unlock state. Locked rows get a black icon, grey text and background, and a visible
 * question mark; unlocked rows are all white with the mark hidden.
 */
using TMPro;
using UnityEngine;
using System.Text;

public class AchievementEntry : MonoBehaviour
{
	public tk2dSprite iconSprite;
	public tk2dBaseSprite bgSprite;
	public TextMeshPro titleTextMesh;
	public TextMeshPro descriptionTextMesh;
	public GameObject questionMarkObj;

	public void Init(AchievementData achievementData)
	{
		// With null data the row keeps whatever it showed before.
		if(achievementData == null)
		{
			return;
		}

		iconSprite.SetSprite(achievementData.icon);

		var titleBuilder = new StringBuilder(Language.Get(achievementData.id, "ABILS,CHIPS,ACHVS,LDBS"));
		titleTextMesh.SetText(titleBuilder);

		var descriptionBuilder = new StringBuilder(Language.Get(achievementData.id + "_DESC", "ABILS,CHIPS,ACHVS,LDBS"));
		descriptionTextMesh.SetText(descriptionBuilder);

		if(!GameManager.instance.achievementsDatabase.IsAchievementUnlocked(achievementData.id))
		{
			iconSprite.color = Color.black;
			descriptionTextMesh.color = titleTextMesh.color = bgSprite.color = Color.gray;
			questionMarkObj.SetActive(true);
		}
		else
		{
			descriptionTextMesh.color = titleTextMesh.color = bgSprite.color = iconSprite.color = Color.white;
			questionMarkObj.SetActive(false);
		}
	}
}
