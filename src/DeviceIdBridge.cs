using System;
using UnityEngine;

/// <summary>
/// The device's ids for analytics and support mails: the device id, and the vendor / advertising
/// id that arrives through a callback.
/// </summary>
public class DeviceIdBridge : MonoBehaviour
{
    private string _androidId;

    public void Init()
    {
        _androidId = SystemInfo.deviceUniqueIdentifier;
    }

    public string GetAndroidID()
    {
        if (_androidId == null)
        {
            Init();
        }
        return _androidId;
    }

    public void Getidfv_gadid(Action<string> callback)
    {
        callback(SystemInfo.deviceUniqueIdentifier);
    }
}
