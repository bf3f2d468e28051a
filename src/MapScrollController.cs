using UnityEngine;

namespace Assets.MyScripts.Controllers
{
    /// <summary>
    /// Scrolls the map content. The position is kept in UserDataHolder.PreviousMapPosition while
    /// the player is away from the map; Vector3.zero there means none is kept, and the map is
    /// scrolled to the button it is given.
    /// </summary>
    public class MapScrollController : MonoBehaviour
    {
        public Transform Content;

        private Vector3 _defaultPosition;

        /// <summary>
        /// The default position puts the button in the middle of the screen.
        /// </summary>
        public void ChangePrevPostition(Vector3 buttonPosition)
        {
            _defaultPosition = new Vector3(Content.localPosition.x, -buttonPosition.y, Content.localPosition.z);
            if (UserDataHolder.PreviousMapPosition == Vector3.zero)
            {
                UserDataHolder.PreviousMapPosition = _defaultPosition;
            }
            Content.localPosition = UserDataHolder.PreviousMapPosition;
        }

        public void GoToDefaultPosition()
        {
            Content.localPosition = _defaultPosition;
            UserDataHolder.PreviousMapPosition = _defaultPosition;
        }

        private void OnDisable()
        {
            UserDataHolder.PreviousMapPosition = Content.localPosition;
        }
    }
}
