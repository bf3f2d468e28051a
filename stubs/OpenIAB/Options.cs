// Stand-in for the OpenIAB billing plug-in (OnePF.Options, OptionsVerifyMode, store names): the settings passed to OpenIAB.init.
using System.Collections.Generic;

namespace OnePF
{
    public enum OptionsVerifyMode
    {
        VERIFY_EVERYTHING = 0,
        VERIFY_SKIP = 1,
        VERIFY_ONLY_KNOWN = 2
    }

    public class Options
    {
        public Dictionary<string, string> storeKeys = new Dictionary<string, string>();
        public OptionsVerifyMode verifyMode = OptionsVerifyMode.VERIFY_EVERYTHING;
    }

    public static class OpenIAB_Android
    {
        public const string STORE_GOOGLE = "com.google.play";
        public const string STORE_AMAZON = "com.amazon.apps";
    }

    public static class OpenIAB_iOS
    {
        public const string STORE = "appstore";
    }
}
