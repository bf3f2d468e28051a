/*
 * Builds a support email and passes it to AppController for sending to a support address chosen by
 * platform. The body begins with the device ID, the app version and the device model, followed by
 * the user's text.
 */
using UnityEngine;

public class EmailHelper : MonoBehaviour
{
    private const string ANDROID_EMAIL = "android.support@studio.example";
    private const string APPLE_EMAIL = "apple.support@studio.example";

    public static void SendEmail(string header, string messageDescribe)
    {
        string address = SelectAddress();
        if (!string.IsNullOrEmpty(address))
        {
            string id = string.Empty;
            id = AppController.GetInstance().AnalyticsSender.IdBridge.GetAndroidID();
            // With ID abc, version 1.2 and model X, the body reads "Id: abc", "Version: 1.2" and
            // "Device: X" on separate lines, then the message.
            string bodyMessage = string.Format("Id: {0}\nVersion: {1}\nDevice: {2}\n{3}", id,
                                                                                  AppController.GetInstance().AnalyticsSender.bundle_version, SystemInfo.deviceModel,
                                                                                  messageDescribe);
            Debug.Log(bodyMessage);
            AppController.SendEmail(address, header, bodyMessage);
        }
        else
        {
            Debug.LogError("support email on exitst for this platform!");
        }
    }

    private static string SelectAddress()
    {
        // The editor is treated as Android and uses the Android address. Any other platform gets
        // an empty string, so no email is sent and an error is logged.
        if (Application.platform == RuntimePlatform.Android || Application.isEditor)
        {
            return ANDROID_EMAIL;
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            return APPLE_EMAIL;
        }
        else
        {
            return string.Empty;
        }
    }
}
