using System;

namespace Assets.MyScripts.Controllers.AppUpdateWindow
{
    /// <summary>
    /// The update prompt of the map: the store's newest version and its change log, with the
    /// button to the store page. The map's popup chain goes on when it closes.
    /// </summary>
    public class AppUpdateWindow : UpdateWindow
    {
        private Action _callback;

        public void Initialize(AppUpdateCallReason callReason, Action callback)
        {
            _callback = callback;
            AppUpdateController controller = AppUpdateController.Instance;
            Initialize(controller.Version, controller.ChangeLog);
            controller.ReportUpdateWindowShown();
            OnWindowDestroy += OnClosed;
        }

        private void OnClosed(WindowWithClose window)
        {
            if (_callback != null)
            {
                _callback();
            }
        }
    }
}
