/*
 * One page of saved-fish items: RefreshSeason activates the page and each subgroup, giving
 * subgroup i the season four times the page index plus i.
 */
using UnityEngine;

public class SavedFishesGroup : MonoBehaviour
{
	public SavedFishesSubgroup[] subgroups;

	public void RefreshSeason(int screenIndex)
	{
		for (var i = 0; i < subgroups.Length; i++)
		{
			int season = SavedFishesController.SEASON_PER_SCREEN * screenIndex + i;

			gameObject.SetActive(true);
			subgroups[i].gameObject.SetActive(true);
			subgroups[i].EnableItem(season);
		}
	}

	public void DisableGroup()
	{
		// Only the group object is hidden; subgroups keep their state until the next refresh.
		gameObject.SetActive(false);
	}

	public SavedFishesSubgroup[] GetSubgroups() { return subgroups; }
}
