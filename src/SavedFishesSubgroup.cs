using UnityEngine;

/// <summary>
/// One season's sea friends: a friend is saved by passing each of the levels 10, 20, 30 and 40.
/// </summary>
public class SavedFishesSubgroup : MonoBehaviour
{
    private const int LEVELS_PER_FRIEND = 10;

    [SerializeField] private tk2dSprite[] _fishes;

    /// <summary>
    /// A saved friend shows in colour, one still to save in grey; past the last season the
    /// subgroup is hidden.
    /// </summary>
    public void EnableItem(int season)
    {
        if (season >= Constants.MAX_SEASON_COUNT)
        {
            gameObject.SetActive(false);
            return;
        }

        for (int i = 0; i < _fishes.Length; i++)
        {
            int level = (i + 1) * LEVELS_PER_FRIEND - 1;
            bool isSaved = UserDataHolder.IsLevelPassed(season, level, LevelType.Normal);
            _fishes[i].SetSprite(string.Format(isSaved ? "SeaFriend_{0}_{1}" : "SeaFriend_{0}_{1}_grey", season, i));
        }
    }
}
