// Stand-in for the Unity engine (UnityEngine.Application): platform facts of the stand-in's player, level loading and opening links (printed).
using System;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        WP8Player = 20
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian,
        Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish,
        Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public static class Application
    {
        /// <summary>The stand-in plays as a Linux player unless the host says otherwise.</summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;

        /// <summary>
        /// Unlike Unity, which reports the device's actual network state and offers no setter, this
        /// stub reports local-network reachability until the host sets another value.
        /// </summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static bool isEditor { get; set; }

        public static string version { get; set; } = "1.0";

        /// <summary>
        /// Unity reads the operating system's language; this stub gives English unless the host
        /// sets another.
        /// </summary>
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        public static int loadedLevel
        {
            get { return World.ActiveSceneIndex; }
        }

        public static string loadedLevelName
        {
            get { return World.ActiveScene; }
        }

        public static void OpenURL(string url)
        {
            Console.WriteLine("[Application.OpenURL] " + url);
        }

        /// <summary>Closes the app: OnApplicationQuit to every script, prefs written; the host sees EngineHost.QuitRequested.</summary>
        public static void Quit()
        {
            EngineHost.Quit();
        }

        public static void LoadLevel(int index)
        {
            World.RequestScene(index, null);
        }

        public static void LoadLevel(string name)
        {
            World.RequestScene(name, null);
        }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            AsyncOperation op = new AsyncOperation();
            World.RequestScene(name, op);
            return op;
        }

        public static AsyncOperation LoadLevelAsync(int index)
        {
            AsyncOperation op = new AsyncOperation();
            World.RequestScene(index, op);
            return op;
        }
    }
}
