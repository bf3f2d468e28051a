using UnityEngine;

namespace Assets.MyScripts.Controllers.Map.Tutorial
{
    /// <summary>
    /// The map's first tutorial: until the first level is passed, a pointer shows its button and
    /// the map opens no other popups after the chests.
    /// </summary>
    public class MapTutorialsController : MonoBehaviour
    {
        [SerializeField] private GameObject _pointer;

        private bool _isTutorialMode;

        /// <summary>
        /// Returns whether the map is in tutorial mode.
        /// </summary>
        public bool Init()
        {
            _isTutorialMode = !UserDataHolder.IsLevelPassed(0, 0, LevelType.Normal);
            _pointer.SetActive(_isTutorialMode);
            return _isTutorialMode;
        }

        /// <summary>
        /// The pointer goes away once the player picks the level it shows.
        /// </summary>
        public void OnCheckpointSelected(int level, int season)
        {
            if (_isTutorialMode && level == 0 && season == 0)
            {
                _isTutorialMode = false;
                _pointer.SetActive(false);
            }
        }
    }
}
