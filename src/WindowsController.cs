/*
 * Loads window prefabs by type from a JSON list and keeps the open windows as a stack, where only
 * the top is visible unless background adding is on. ShowWindow instantiates the prefab, places it
 * just in front of the window point, shows a shared shadow for the first window and plays an open
 * sound. OnWindowClose removes and destroys a window, reveals the new top or hides the shadow, and
 * plays a close sound. Awake must run before any window is shown, because it builds the lookup
 * table and the active list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class WindowInfo
{
    public WindowType Type;
    public string Path;
}

public class WindowsController : MonoBehaviour
{
    /// <summary>
    /// Type-to-path table filled in Awake; GetWindowPath takes the first match and returns an empty
    /// path for a type that is not listed.
    /// </summary>
    private WindowInfo[] _windowsInfo;

    private const string PATH = "Windows/";
    private const string INFO_PATH = "windows";

    public GameObject Shadow;

    public class ActiveWindowData
    {
        public BaseWindow Window;
        public WindowType Type;

        public ActiveWindowData(WindowType type, BaseWindow window)
        {
            Window = window;
            Type = type;
        }
    }

    private List<ActiveWindowData> _activeWindows;

    private Vector3 _windowPosition;

    public AudioClip WindowOpenClip;
    public AudioClip WindowCloseClip;
    public AudioSource MainAudioSoure;

    private bool _addWindowsInBackground;


    public void Awake()
    {
        TextAsset textAsset = Resources.Load(INFO_PATH) as TextAsset;
        JsonObject.JSON json = new JsonObject.JSON(textAsset.text);
        // The JSON asset has an array under the same key as the resource name, and each entry
        // needs a "path" and a "type" whose text parses as a WindowType name, or Enum.Parse
        // throws.
        JsonObject.JSON[] jsons = json.ToArray<JsonObject.JSON>(INFO_PATH);

        _windowsInfo = new WindowInfo[jsons.Length];
        for (int i = 0; i < jsons.Length; i++)
        {
            _windowsInfo[i] = new WindowInfo();
            _windowsInfo[i].Path = jsons[i].ToString("path");
            _windowsInfo[i].Type = (WindowType)System.Enum.Parse(typeof(WindowType), jsons[i].ToString("type"));
        }

        _activeWindows = new List<ActiveWindowData>();
    }

    public void SetWindowPoint(Vector3 pos)
    {
        _windowPosition = pos;
        Shadow.transform.position = pos;
    }

    public BaseWindow ShowWindow(WindowType type)
    {
        if (_activeWindows.Count == 0)
        {
            EnableShadow(true);
        }

        // Normally the previous top window is hidden. With background adding on, it stays visible
        // and the new window is created hidden instead, but only when another window is already
        // open.
        if (!_addWindowsInBackground&&_activeWindows.Count > 0)
        {
            _activeWindows[_activeWindows.Count - 1].Window.gameObject.SetActive(false);
        }

        GameObject windowObject = null;
        windowObject = (GameObject)Instantiate(Resources.Load(PATH + GetWindowPath(type)));

        BaseWindow window = windowObject.GetComponent<BaseWindow>();
        window.SetController(this);

        Transform tr = window.transform;
        // Placed one unit nearer on z than the window point, so a point at z=0 gives z=-1.
        tr.position = _windowPosition - new Vector3(0, 0, 1f);

        if (_addWindowsInBackground && _activeWindows.Count > 0)
        {
            window.gameObject.SetActive(false);
        }

        _activeWindows.Add(new ActiveWindowData(type, window));

        PlaySound(true);

        return window;
    }

    public T ShowWindow<T>(WindowType type) where T : BaseWindow
    {
        return ShowWindow(type) as T;
    }

    public void OnWindowClose(BaseWindow window)
    {
        // For a window not in the list, Remove gets null and changes nothing, and the window is
        // still destroyed.
        ActiveWindowData data = _activeWindows.FirstOrDefault(c => c.Window == window);
        _activeWindows.Remove(data);
        window.gameObject.SetActive(false);
        Destroy(window.gameObject);

        if (_activeWindows.Count > 0)
        {
            // The new top is reactivated even if it was created hidden in background mode, so
            // background windows appear one at a time as the windows above them close.
            _activeWindows[_activeWindows.Count - 1].Window.gameObject.SetActive(true);
        }
        else
        {
            EnableShadow(false);
        }

        PlaySound(false);
        Resources.UnloadUnusedAssets();
    }

    public void EnableShadow(bool enable)
    {
        Shadow.SetActive(enable);
    }

    private string GetWindowPath(WindowType type)
    {
        foreach (var window in _windowsInfo)
        {
            if (window.Type == type)
            {
                return window.Path;
            }
        }

        return string.Empty;
    }

    public int GetWindowsCount()
    {
        if (_activeWindows != null)
        {
            return _activeWindows.Count;
        }
        return 0;
    }

    public void OnSceneChanged()
    {
        // Rebinds the audio source to the first one found in the new scene, then clears the stack
        // and hides the shadow.
        MainAudioSoure = FindObjectOfType(typeof(AudioSource)) as AudioSource;
        foreach (var window in _activeWindows)
        {
            Destroy(window.Window);
        }

        _activeWindows.Clear();
        EnableShadow(false);
    }

    public bool IsWindowActive(WindowType windowType)
    {
        // True if any window of this type is in the stack, whether visible or hidden.
        return _activeWindows.FirstOrDefault(c => c.Type == windowType) != null;
    }

    private void PlaySound(bool open)
    {
        if (MainAudioSoure != null)
        {
            // Sound plays only when an audio source is present and the sound option is on.
            if (UserDataHolder.Options.Sound)
            {
                if (open)
                {
                    MainAudioSoure.PlayOneShot(WindowOpenClip);
                }
                else
                {
                    MainAudioSoure.PlayOneShot(WindowCloseClip);
                }
            }
        }
    }

    public void EnableAddWindowsInBackground(bool isEnabled)
    {
        _addWindowsInBackground = isEnabled;
    }

}
