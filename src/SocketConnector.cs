/*
 * Sends JSON messages to the game server over a TCP socket, one request at a time, and returns the
 * reply or a failure constant through a callback. Send connects if needed, frames the UTF-8
 * message with a four-byte length, writes it, then starts RecieveAsync. RecieveAsync polls the
 * socket, reads the length prefix and gathers bytes until a whole reply arrives or the timeout
 * passes. The connection stays open between requests until an error, a timeout or CloseConnection.
 * Init must run first so Host can read ServerConfig.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;

public class SocketConnector : MonoBehaviour
{
    private Socket _socket;
    private Action<string> _callback;
    /// <summary>
    /// Seconds waited so far for the current reply; reset at the start of each receive and on
    /// timeout.
    /// </summary>
    private float _timer;

    private const float TIMEOUT = 15f;

    public const string TIMEOUT_RESULT = "timeout";
    public const string NO_CONNECTION_RESULT = "no connection";
    public const string ANOTHER_REQUEST = "another request";

    private const int PORT = 10000;

    /// <summary>
    /// True while the next bytes to read are a length prefix; set to false once the prefix has been
    /// read.
    /// </summary>
    private bool _newPacket;
    /// <summary>
    /// Length in bytes of the reply body announced by the prefix.
    /// </summary>
    private uint _packetLength;
    /// <summary>
    /// Reply body bytes gathered so far; replaced with an empty array before each receive.
    /// </summary>
    private byte[] _buffer;
    /// <summary>
    /// Set while a request is in flight; any Send during that time is refused.
    /// </summary>
    private bool _requestStarted;

    private IAsyncResult _connectResult;
    private IPEndPoint _ipEndPoint;

    private ServerConfig _serverConfig;
    /// <summary>
    /// The current receive coroutine, kept so a new request can stop a leftover one.
    /// </summary>
    private Coroutine _recieveAsyncCoroutine;

    private string Host
    {
        get
        {
            // Host chosen by ServerType, with unknown types using the release host. The address it
            // resolves to is paired with PORT when connecting.
            switch (_serverConfig.ServerType)
            {
                case ServerType.Release:
                    return "game-mobile.example";

                case ServerType.Test:
                    return "game-mobile-test.example";

                case ServerType.Dev:
                    return "game-dev.example";

				default:
					return "game-mobile.example";
            }
        }
    }

    public void Init()
    {
        _serverConfig = Resources.Load("ServerConfig", typeof(ServerConfig)) as ServerConfig;

        _newPacket = true;
    }

    public void Send(string jsonMessage, Action<string> callback)
    {
        // Only one request may be pending. A second caller gets ANOTHER_REQUEST at once and the
        // request already in flight continues.
        if (_requestStarted)
        {
            callback(ANOTHER_REQUEST);
            return;
        }

        _requestStarted = true;

        Connect((bool connected) =>
        {
            if (connected)
            {
                byte[] buffer = PrepareMessage(jsonMessage);

                try
                {
                    _socket.Send(buffer);

                    // The callback is stored only after the write succeeds, because RecieveAsync
                    // reports through _callback via FireCallback.
                    _callback = callback;

                    // The buffer must be empty before receiving, since the completion check
                    // compares its length with the announced length.
                    _buffer = new byte[0];

                    if (_recieveAsyncCoroutine != null)
                        StopCoroutine(_recieveAsyncCoroutine);
                    _recieveAsyncCoroutine = StartCoroutine(RecieveAsync());
                }
                catch (Exception e)
                {
                    SendDebugMetrica("Send",e.ToString());
                    CloseConnection();
                    Debug.LogException(e);
                    // CloseConnection has cleared _requestStarted, so after this failure another
                    // Send can proceed.
                    callback(NO_CONNECTION_RESULT);
                }
            }
            else
            {
                // The flag is cleared so the next Send is accepted after a failed connect.
                _requestStarted = false;
                callback(NO_CONNECTION_RESULT);
            }
        });
    }

    private void Connect(Action<bool> callback)
    {
        // An open socket is reused, so consecutive requests share one connection.
        if (_socket != null && _socket.Connected)
        {
            callback(true);
            return;
        }

        try
        {
            // Only the first resolved address is tried. An empty list throws and is handled below
            // like any other failure.
            IPAddress[] ips = Dns.GetHostEntry(Host).AddressList;

            _ipEndPoint = new IPEndPoint(ips[0], PORT);

            _socket = new Socket(_ipEndPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);

            // The connect starts asynchronously and WaitConnect polls its result each frame, so
            // the main thread is not blocked.
            _connectResult = _socket.BeginConnect(_ipEndPoint, null, null);

            StartCoroutine(WaitConnect(callback));
        }
        catch (Exception e)
        {
            SendDebugMetrica("Connect",e.ToString());
            
            Debug.LogException(e);

            CloseConnection();

            callback(false);
        }
    }

    private IEnumerator WaitConnect(Action<bool> callback)
    {
        float timer = 0f;

        while (true)
        {
            // Success means the attempt completed and the socket is connected; only then is
            // EndConnect called. A completed attempt without a connection closes the socket and
            // reports false.
            if (_connectResult.IsCompleted)
            {
                if (_socket.Connected)
                {
                    _socket.EndConnect(_connectResult);

                    callback(true);
                }
                else
                {
                    SendAuthDebugEvent("WaitConnect", "Socket Disconnected");
                    CloseConnection();

                    callback(false);
                }

                break;
            }


            // Counts real frame time, unlike the receive loop, and gives up after TIMEOUT seconds.
            if (timer < TIMEOUT)
                timer += Time.deltaTime;
            else
            {
                SendAuthDebugEvent("WaitConnect", "Timeout");

                CloseConnection();

                callback(false);

                break;
            }


            yield return null;
        }
    }

    public void CloseConnection()
    {
        Debug.Log("closing socket");

        // The pending flag is cleared first, so a later Send works even if closing throws.
        _requestStarted = false;
        try
        {
            if (_socket != null)
            {
                // Shutdown runs only on a connected socket. Close and nulling the field happen
                // either way, so the next Connect builds a new socket.
                if (_socket.Connected)
                    _socket.Shutdown(SocketShutdown.Both);

                _socket.Close();

                _socket = null;
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Frames the message as a 4-byte length followed by the UTF-8 bytes. On a little-endian
    /// machine, a 5-byte body gives 00 00 00 05 and then the body.
    /// </summary>
    private byte[] PrepareMessage(string message)
    {

        byte[] messageBytes = Encoding.UTF8.GetBytes(message);

        byte[] resultBytes = new byte[messageBytes.Length + 4];

        uint messageLength = (uint)messageBytes.Length;

        byte[] length = BitConverter.GetBytes(messageLength);

        // Reverses BitConverter's byte order; on little-endian hosts this yields big-endian.
        SwapBytes(length);

        for (int i = 0; i < length.Length; i++)
            resultBytes[i] = length[i];

        for (int i = length.Length; i < resultBytes.Length; i++)
        {
            resultBytes[i] = messageBytes[i - length.Length];
        }

        return resultBytes;
    }

    /// <summary>
    /// Reverses exactly four bytes in place, so the array must have length 4.
    /// </summary>
    private void SwapBytes(byte[] bytes)
    {
        byte temp = bytes[0];
        bytes[0] = bytes[3];
        bytes[3] = temp;

        temp = bytes[1];
        bytes[1] = bytes[2];
        bytes[2] = temp;
    }

    private void FireCallback(string result)
    {
        // The pending flag is cleared before the callback, so the callback itself may start a new
        // Send.
        _requestStarted = false;

        if (_callback != null)
        {
            _callback(result);
        }
    }

    private IEnumerator RecieveAsync()
    {
        bool packetEnd = false;

        // Each receive starts out expecting a fresh length prefix with nothing counted yet.
        _newPacket = true;
        _packetLength = 0;

        _timer = 0f;

        while (true)
        {
            // Polls every 0.1 s, and the timer counts these steps, so the 15 s timeout is about
            // 150 polls.
            yield return new WaitForSeconds(0.1f);

            try
            {
                if (_socket.Connected && _socket.Available > 0)
                {
                    // The prefix is read only once four bytes are available; otherwise the loop
                    // waits for the next poll.
                    if (_newPacket && _socket.Available >= 4)
                    {
                        _packetLength = ReadPacketLength();
                        _newPacket = false;
                    }

                    // Reads what is available until the buffer reaches the announced length. An
                    // announced length of 0 never sets packetEnd, so that reply ends in a timeout.
                    if (!_newPacket && _buffer.Length < _packetLength)
                    {
                        ReadSocket();

                        if (_buffer.Length >= _packetLength)
                        {
                            packetEnd = true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                SendDebugMetrica("RecieveAsync", e.ToString());
                CloseConnection();
                FireCallback(NO_CONNECTION_RESULT);

                break;
            }

            // A complete reply is decoded as UTF-8 and delivered, and the connection stays open
            // for reuse.
            if (packetEnd)
            {
                _newPacket = true;

                string message = Encoding.UTF8.GetString(_buffer);

                FireCallback(message);

                break;
            }
            else
            {
                _timer += 0.1f;

                // Waiting time only builds up while no complete reply has arrived. Passing TIMEOUT
                // closes the socket and reports TIMEOUT_RESULT.
                if (_timer > TIMEOUT)
                {
                    _timer = 0f;

                    CloseConnection();

                    FireCallback(TIMEOUT_RESULT);

                    break;
                }
            }
        }
    }

    private void ReadSocket()
    {
        if (_socket.Available > 0 && _socket.Connected)
        {
            try
            {
                // Reads exactly the bytes currently available. If this fails, the connection is
                // closed, the next poll finds the socket gone, and the catch in RecieveAsync
                // reports NO_CONNECTION_RESULT.
                byte[] buffer = new byte[_socket.Available];
                _socket.Receive(buffer);
                AppendToBuffer(buffer);
            }
            catch (Exception e)
            {
                CloseConnection();
                Debug.LogException(e);
            }
        }
    }

    private uint ReadPacketLength()
    {
        byte[] buffer = new byte[4];

        if (_socket.Available >= 4 && _socket.Connected)
        {
            try
            {
                // Reads the four prefix bytes and swaps them back from big-endian before
                // converting.
                _socket.Receive(buffer, buffer.Length, SocketFlags.None);
                SwapBytes(buffer);
                uint length = BitConverter.ToUInt32(buffer, 0);

                return length;
            }
            catch (Exception e)
            {
                CloseConnection();
                Debug.LogException(e);
            }

            // A failed or unavailable read yields a length of 0.
            return 0;
        }

        return 0;
    }

    private void AppendToBuffer(byte[] bytes)
    {
        // Grows the buffer by copying both parts into a new array sized for them.
        byte[] newBuffer = new byte[_buffer.Length + bytes.Length];

        Buffer.BlockCopy(_buffer, 0, newBuffer, 0, _buffer.Length);
        Buffer.BlockCopy(bytes, 0, newBuffer, _buffer.Length, bytes.Length);

        _buffer = newBuffer;
    }

    private void SendDebugMetrica(string methodName, string exceptionStackTrace)
    {
        // Reports the failing method, the device id from the analytics bridge and the exception
        // text as an error.
        AppMetrica.Instance.ReportError(methodName, string.Format("{0}\n{1}\n{2}", methodName, AppController.GetInstance().AnalyticsSender.IdBridge.GetAndroidID(), exceptionStackTrace));
    }
    
    private void SendAuthDebugEvent(string method_name, string helpfulText)
    {
        AnalyticsEvent analyticsEvent = new AnalyticsEvent();

        analyticsEvent.event_name = "DEBUG";
        analyticsEvent.event_label = method_name;
        analyticsEvent.event_id = "666";
        analyticsEvent.text1 = helpfulText;

        AppController.GetInstance().AnalyticsSender.SendEvent(analyticsEvent);
    }
}
