/*
 * Wraps HttpConnector with request-specific calls. Each call sends a message and passes the raw
 * reply string through to the caller's callback, which may be null. Init must be called before any
 * request so the connector has its config.
 */
using UnityEngine;
using System;
using ServerDataModel;
using Snappy;

public class HttpWorker : MonoBehaviour
{
    public HttpConnector connector;

    public void Init()
    {
        connector.Init();
    }

    public void GetFriendScore(string message, Action<string> callback)
    {
        connector.Send(message, (string responce) =>
        {
            OnGetFriendScoreFirst(responce, callback);
        });
    }

    private void OnGetFriendScoreFirst(string responce, Action<string> callback)
    {
        if (callback != null)
            callback(responce);
    }

    public void Sync(AuthenticationMessage request, Action<string, string, string> callback)
    {
        // The method is set before serialising, so the JSON that is sent and the JSON handed back
        // to the callback both carry it.
        request.method = "authentication/mobileSyncHTTP";

        connector.Send(request.ToJsonString(), (string responce) =>
        {
            OnSync(request, responce, callback);
        });
    }

    private void OnSync(AuthenticationMessage request, string responce, Action<string, string, string> callback)
    {
        // Passes back the reply together with the method and the request JSON, serialised again
        // after sending.
        if (callback != null)
            callback(responce, request.method, request.ToJsonString());

    }

    public void GetUnlimitedLives(UnlimitedLivesServerMessage request, Action<string> callback)
    {
        connector.Send(request.ToJsonString(), (string responce) =>
        {
            OnGetUnlimitedLivesResponce(responce, callback);
        });
    }

    private void OnGetUnlimitedLivesResponce(string responce, Action<string> callback)
    {
        if (callback != null)
            callback(responce);
    }

}
