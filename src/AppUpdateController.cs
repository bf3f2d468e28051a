using System;
using JsonObject;
using UnityEngine;

namespace Assets.MyScripts.Controllers.AppUpdateWindow
{
    /// <summary>
    /// Knows the newest version in the store (the "app_update" resource: its version and change
    /// log) and whether the player was already told about it. The prompt is shown once for each
    /// new version.
    /// </summary>
    public class AppUpdateController
    {
        private const string INFO_PATH = "app_update";
        private const string SHOWN_VERSION_KEY = "app_update_shown_version";

        private static AppUpdateController _instance;

        public static AppUpdateController Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new AppUpdateController();
                }
                return _instance;
            }
        }

        public string Version { get; private set; }
        public string ChangeLog { get; private set; }

        private AppUpdateController()
        {
            JSON json = new JSON(Resources.Load<TextAsset>(INFO_PATH).text);
            Version = json.ToString("version");
            ChangeLog = json.ToString("changelog");
        }

        public bool IsUpdateAvailable
        {
            get { return new Version(Version).CompareTo(new Version(Application.version)) > 0; }
        }

        public bool IsUpdateWindowAvailable
        {
            get { return PlayerPrefs.GetString(SHOWN_VERSION_KEY, string.Empty) != Version; }
        }

        public void ReportUpdateWindowShown()
        {
            PlayerPrefs.SetString(SHOWN_VERSION_KEY, Version);
            PlayerPrefs.Save();
        }
    }
}
