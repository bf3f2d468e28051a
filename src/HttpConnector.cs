/*
 * Posts JSON messages to the game server over HTTP and hands the reply, or one of the string
 * result constants on failure, to a callback. Init must run first: it loads ServerConfig, which
 * the Host property reads to choose the address. Each Send signs the message with a CRC32 over the
 * message plus a key and wraps both in a SerializedHTTPQuery. It then runs a coroutine that polls
 * the request until it completes or the timeout passes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Snappy;

public class HttpConnector : MonoBehaviour
{
    /// <summary>
    /// Seconds to wait for a reply before giving up with TIMEOUT_RESULT.
    /// </summary>
    private const float TIMEOUT = 15f;

    public const string TIMEOUT_RESULT = "timeout";
    public const string NO_CONNECTION_RESULT = "no connection";
    public const string ANOTHER_REQUEST = "another request";
    public const string ERROR_RESULT = "error request";

    private const string SECRET_KEY = "YOUR_SECRET_KEY";

    private ServerConfig _serverConfig;

    private string Host
    {
        get
        {
            // An explicit URL wins. Otherwise the address is chosen by ServerType, and unknown
            // types fall back to the release address.
            if (!string.IsNullOrEmpty(_serverConfig.ServerUrl))
                return _serverConfig.ServerUrl;

            switch (_serverConfig.ServerType)
            {
                case ServerType.Release:
                    return "https://game-mobile-http.example/mobile/";

                case ServerType.Test:
                    return "http://game-mobile-test.example:10080/mobile/";

                case ServerType.Dev:
                    return "game-dev.example";

				default:
					return "https://game-mobile-http.example/mobile/";
            }

        }
    }

    public void Init()
    {
        _serverConfig = Resources.Load<ServerConfig>("ServerConfig");
        // The environment may point the game at another server than the ServerConfig data.
        string serverUrl = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
        if (!string.IsNullOrEmpty(serverUrl))
            _serverConfig.ServerUrl = serverUrl;
    }

    public void Send(string jsonMessage, Action<string> callback)
    {
        uint secretCode = CalculateSecretCode(jsonMessage);

        SerializedHTTPQuery query = new SerializedHTTPQuery(jsonMessage, secretCode);

        try
        {
            StartCoroutine(HttpEnumerator(Host, query, callback));
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            // If starting the request throws, the caller gets NO_CONNECTION_RESULT instead of a
            // reply.
            callback(NO_CONNECTION_RESULT);
        }
    }

    private uint CalculateSecretCode(string message)
    {
        // The key is appended before hashing, so the code covers message and key together;
        // changing either changes the CRC.
        string query = message + SECRET_KEY;

        byte[] bytes = Encoding.UTF8.GetBytes(query);

        uint crc = Crc32.Compute(bytes);

        return crc;
    }

    private IEnumerator HttpEnumerator(string address, SerializedHTTPQuery query, Action<string> callback)
    {
        string formString = JsonUtility.ToJson(query);
        byte[] form = Encoding.UTF8.GetBytes(formString.ToCharArray());

        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "application/json");

        WWW www = new WWW(address, form, headers);

        float timer = 0f;

        // Polls every 0.3 s and counts waited time in fixed steps rather than real time. With
        // TIMEOUT 15 that is about 50 polls.
        while (timer < TIMEOUT && !www.isDone)
        {
            timer += 0.3f;
            yield return new WaitForSeconds(0.3f);
        }

        string result = string.Empty;

        if (www.isDone)
        {
            if (string.IsNullOrEmpty(www.error))
            {
                // A completed request with no error returns the body text. One with an error
                // collapses to ERROR_RESULT, and the error detail is dropped.
                result = string.Copy(www.text);
            }
            else
                result = ERROR_RESULT;
        }

        else
        {
            result = TIMEOUT_RESULT;
        }

        // The request is disposed before the callback, so the callback only sees the copied
        // string.
        www.Dispose();

        callback(result);
    }

    /// <summary>
    /// True only for a non-empty reply that is none of the failure constants. A server error body
    /// still counts as normal here.
    /// </summary>
    public static bool IsNormalResponce(string responce)
    {
        return !(string.IsNullOrEmpty(responce) ||
                 responce == TIMEOUT_RESULT ||
                 responce == NO_CONNECTION_RESULT ||
                 responce == ANOTHER_REQUEST ||
                 responce == ERROR_RESULT);
    }
}
