/*
 * Layers authentication over SocketConnector. Sync sends a player sync when already authorised and
 * an authentication start otherwise; on a failed sync it closes the connection and
 * re-authenticates. GetFriendScore sends its message, and if the reply fails after a Sync has
 * supplied an authentication message, it re-authenticates with that message and sends the request
 * once more. Both flows share the last authentication message and the authorised flag. Each keeps
 * only its latest callback, so overlapping calls of the same kind replace each other's callback.
 */
using System;
using UnityEngine;
using ServerDataModel;

public class SocketWorker : MonoBehaviour
{
    public SocketConnector Connector;

    private Action<string> _getFriendScoreCallback;
    private string _getFriendScoreMessage;

    private AuthenticationMessage _prevAuthMessage;

    private Action<string, string, string> _syncCallback;

    /// <summary>
    /// Set once an authentication reply arrives and cleared by CloseConnection; it decides whether
    /// Sync sends player/sync or authentication/start.
    /// </summary>
    private bool _isAuthorized = false;

    public void Init()
    {
        Connector.Init();
    }

    public void GetFriendScore(string message, Action<string> callback)
    {
        _getFriendScoreMessage = message;
        _getFriendScoreCallback = callback;

        Connector.Send(message, OnGetFriendScoreFirst);
    }

    private void OnGetFriendScoreFirst(string responce)
    {
        // Before any Sync there is no authentication to repeat: the failure is passed on.
        if (IsNormalMessage(responce) || _prevAuthMessage == null)
        {
            if (_getFriendScoreCallback != null)
                _getFriendScoreCallback(responce);
        }
        else
        {
            // The connection is closed, which also clears the authorised flag, before
            // re-authenticating on a fresh socket.
            CloseConnection();

            // The stored message is changed in place, so later use of it carries the
            // authentication method.
            _prevAuthMessage.method = "authentication/start";

            Connector.Send(_prevAuthMessage.ToJsonString(), OnScoreAuth);
        }
    }

    private void OnScoreAuth(string message)
    {
        if (IsNormalMessage(message))
        {
            //if success
            _isAuthorized = true;
            // The stored score message is sent once more, and its reply goes straight to the
            // caller with no further retry.
            GetFriendScoreSecond(_getFriendScoreMessage);
        }
        else
        {
            if (_getFriendScoreCallback != null)
                _getFriendScoreCallback(message);
        }
    }

    private void GetFriendScoreSecond(string message)
    {
        Connector.Send(message, OnGetFreindScoreSecond);
    }

    private void OnGetFreindScoreSecond(string response)
    {
        if (_getFriendScoreCallback != null)
            _getFriendScoreCallback(response);
    }

    private bool IsNormalMessage(string message)
    {
        if (string.IsNullOrEmpty(message) ||
            message == SocketConnector.TIMEOUT_RESULT ||
            message == SocketConnector.NO_CONNECTION_RESULT ||
            message == SocketConnector.ANOTHER_REQUEST)
            return false;

        // Besides the failure constants, a reply counts as normal only if its JSON gives a
        // non-negative requestId and success set to true.
        BaseResponce responce = new BaseResponce();

        responce.ReadFromJson(message);



        if (responce.requestId < 0 || !responce.success)
            return false;

        return true;
    }

    public void Sync(AuthenticationMessage message, Action<string, string, string> callback)
	{
        _syncCallback = callback;

        _prevAuthMessage = message;

		if (_isAuthorized)
		{
            message.method = "player/sync";

			Connector.Send(message.ToJsonString(), OnSync);
		}
		else
		{
			message.method = "authentication/start";

			Connector.Send(message.ToJsonString(), OnSyncAuth);
		}
	}

	private void OnSync(string responce)
	{
        if (IsNormalMessage(responce))
		{
			if (_syncCallback != null)
				_syncCallback(responce, _prevAuthMessage.method, _prevAuthMessage.ToJsonString());
		}
		else
		{
            CloseConnection();

			_prevAuthMessage.method = "authentication/start";

            Connector.Send(_prevAuthMessage.ToJsonString(), OnSyncAuth);
		}
	}

    private void OnSyncAuth(string responce)
    {
        // The flag is set whatever the reply holds, and the caller receives the raw reply with the
        // method that was sent.
        _isAuthorized = true;

        if (_syncCallback != null)
            _syncCallback(responce, _prevAuthMessage.method, _prevAuthMessage.ToJsonString());
    }

    public void CloseConnection()
    {
        Connector.CloseConnection();
		// With authorisation cleared here, the next Sync starts with authentication.
		_isAuthorized = false;
    }
}
