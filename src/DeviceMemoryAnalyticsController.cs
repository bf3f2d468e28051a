/*
 * Gathers memory readings from a DeviceMemoryController it creates and owns, and sends them as one
 * analytics event tagged with why it was sent.
 */
using System;
using UnityEngine;

public class DeviceMemoryAnalyticsController
{
    private readonly DeviceMemoryController _deviceMemoryController;

    public DeviceMemoryAnalyticsController()
    {
        _deviceMemoryController = new DeviceMemoryController();
    }

    public void SendMemoryEvent(MemoryAnalyticsSendReason reason)
    {
        // Any exception while reading memory or sending is logged and not rethrown, so a failed
        // report does not interrupt the caller.
        try
        {
            var memoryEvent = new AnalyticsEvent();
            memoryEvent.event_id = "10.74";
            memoryEvent.event_name = "free memory";
            memoryEvent.event_category = "system";

            switch (reason)
            {
                case MemoryAnalyticsSendReason.Appstart:
                    memoryEvent.event_label = "appstart";
                    break;
                case MemoryAnalyticsSendReason.SceneLoaded:
                    memoryEvent.event_label = "scene loaded";
                    break;
                // An unhandled reason only logs; the event is still sent, without a label.
                default:
                    Debug.Log("No implementation for reason");
                    break;
            }

            memoryEvent.event_value = (int) _deviceMemoryController.GetFreeMemoryFromMemoryInfo();
            // These readings are divided by 1048576 (1024 × 1024) before the cast to int, while
            // event_value is cast as returned.
            memoryEvent.value2 = (int) (_deviceMemoryController.GetFreeMemory() / 1048576);
            memoryEvent.value3 = (int) (_deviceMemoryController.GetTotalMemory() / 1048576);
            memoryEvent.value4 = (int) (_deviceMemoryController.GetUsedMemory() / 1048576);
            memoryEvent.value5 = (int) (_deviceMemoryController.GetMaxMemory() / 1048576);
            memoryEvent.value6 = (int) (_deviceMemoryController.GetTotalFreeMemory() / 1048576);
            // Unity's reported system memory size, sent as text.
            memoryEvent.text1 = SystemInfo.systemMemorySize.ToString();

            AppController.GetInstance().AnalyticsSender.SendEvent(memoryEvent);
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
    }
}
