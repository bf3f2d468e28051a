using UnityEngine;

namespace Assets.MyScripts.Controllers
{
    /// <summary>
    /// Base of the map scenes' controllers: holds the app and windows controllers and puts the
    /// windows and the loading screen at the scene's points.
    /// </summary>
    public abstract class BaseMapController : MonoBehaviour
    {
        public Transform WindowPoint;
        public Transform LoadingBackgroundPoint;

        protected AppController _ac;
        protected WindowsController _wc;

        /// <summary>
        /// OnEnable runs before Start, and the subscriptions made there already need the
        /// controllers.
        /// </summary>
        protected virtual void OnEnable()
        {
            _ac = AppController.GetInstance();
            _wc = _ac.WindowsController;
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void Start()
        {
            _wc.SetWindowPoint(WindowPoint.position);
            _ac.SetBackgroundLoadingPoint(LoadingBackgroundPoint, false);
        }

        /// <summary>
        /// Android Back on the scene.
        /// </summary>
        protected abstract void Escape();
    }
}

// MapGUIController imports these namespaces too; the types named after them (ActionWindow,
// UserOptions, ...) are used from files without those using lines, so they stay global.
namespace Actions
{
}

namespace Assets.MyScripts.User
{
}
