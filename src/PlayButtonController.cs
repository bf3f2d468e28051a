using UnityEngine;

namespace Assets.MyScripts.Controllers
{
    /// <summary>
    /// A level button of the map: a season's level (its readable number and stars), or one of the
    /// season's bonus levels, which open by the conches collected in the season.
    /// </summary>
    [RequireComponent(typeof(tk2dUIItem))]
    public class PlayButtonController : MonoBehaviour
    {
        [SerializeField] private TextMeshController _numberText;
        [SerializeField] private tk2dSprite _sprite;
        [SerializeField] private tk2dSprite _stars;

        private int _season;
        private int _level;
        private bool _isActive;

        public int LevelNumber
        {
            get { return _level; }
        }

        public int GetLevelNumber()
        {
            return _level;
        }

        public int GetSeasonNumber()
        {
            return _season;
        }

        public bool GetActiveState()
        {
            return _isActive;
        }

        public void SetLevelNumber(int season, int level)
        {
            _season = season;
            _level = level;
            _numberText.SetText(AppController.GetInstance().GetReadableLevelNubmer(season, level).ToString());
        }

        /// <summary>
        /// Open are the levels up to the open one. With the paywall ready, the open level is the
        /// first one of the next season.
        /// </summary>
        public void SetLevelActive(int openSeason, int openLevel, bool paywallReady)
        {
            _isActive = _season < openSeason
                        || (_season == openSeason && _level <= openLevel)
                        || (paywallReady && _season == openSeason + 1 && _level == 0);
            _sprite.SetSprite(_isActive ? "LevelButtonOpened" : "LevelButtonLocked");

            int stars = UserDataHolder.GetStarsForLevel(_season, _level);
            _stars.gameObject.SetActive(_isActive && stars > 0);
            _stars.SetSprite("Stars" + stars);
        }

        public void SetBonusLevelNumber(int season, int level)
        {
            _season = season;
            _level = level;
            _numberText.SetText(UserDataHolder.GetConchesForBonusLevel(level).ToString());
        }

        /// <summary>
        /// Bonus level n opens with (n+1)*20 conches of the season; a passed one shows an opened
        /// chest.
        /// </summary>
        public void SetBonusLevelActive(int conches)
        {
            _isActive = conches >= UserDataHolder.GetConchesForBonusLevel(_level);
            if (UserDataHolder.GetChestState(_season, _level))
            {
                _sprite.SetSprite("BonusButtonPassed");
            }
            else
            {
                _sprite.SetSprite(_isActive ? "BonusButtonOpened" : "BonusButtonLocked");
            }
            _stars.gameObject.SetActive(false);
        }
    }
}
