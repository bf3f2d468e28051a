using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using JsonObject;
using UnityEngine;

/// <summary>
/// Reads UTC time from an NTP server over UDP, driven as a Unity coroutine. The result is delivered
/// through OnCheckFinished, never as a return value.
/// </summary>
public class RemoteTimeChecker
{
	/// <summary>
	/// The NTP server's address and port are settings of the Configuration data.
	/// </summary>
	private const string CONFIGURATION_PATH = "Configuration";
	private const string NTP_SERVER_KEY = "ntp_server";
	private const string NTP_PORT_KEY = "ntp_port";

	private float TIMEOUT = 15f;

	private SocketAsyncOperation _completedOperation;
	private bool _isTimeout;

	public event Action<RemoteTimeCheckResult, DateTime> OnCheckFinished;

	/// <summary>
	/// coroutineStarter runs the nested waits. Success reports UTC, while every failure path
	/// reports the local DateTime.Now.
	/// </summary>
	public IEnumerator CheckTimeRemote(MonoBehaviour coroutineStarter)
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			FireOnCheckFinishedEvent(RemoteTimeCheckResult.InternetDisabled, DateTime.Now);
			yield break;
		}

		// Reset so that a completion left over from an earlier run is not mistaken for this run's
		// connect.
		_completedOperation = SocketAsyncOperation.None;
		_isTimeout = false;
		byte[] ntpData = new byte[48];
		ntpData[0] = 0x23; //0x23 = 35 --> LeapIndicator = 0 (no warning), VersionNum = 4, Mode = 3 (Client Mode)

		Socket socket = null;
		try
		{
			// Prefers an IPv4 address on the configured port and falls back to the first address. An
			// empty address list throws inside this try and is reported as Failed.
			JSON configuration = new JSON(Resources.Load<TextAsset>(CONFIGURATION_PATH).text);
			int port = configuration.ToInt(NTP_PORT_KEY);
			IPAddress[] ips = Dns.GetHostAddresses(configuration.ToString(NTP_SERVER_KEY));
			IPEndPoint endPoint = null;
			foreach (var ip in ips)
			{
				if (ip.AddressFamily == AddressFamily.InterNetwork)
				{
					endPoint = new IPEndPoint(ip, port);
					break;
				}
			}

			if (endPoint == null)
				endPoint = new IPEndPoint(ips[0], port);

			socket = new Socket(endPoint.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
			SocketAsyncEventArgs args = new SocketAsyncEventArgs();
			args.RemoteEndPoint = endPoint;
			args.Completed += OperationCompleted;
			// Connecting a UDP socket sends nothing. It only fixes the default remote endpoint for
			// the SendAsync and ReceiveAsync calls that follow.
			// An operation that finishes at once raises no Completed event: record it here.
			if (!socket.ConnectAsync(args))
				OperationCompleted(socket, args);
		}
		catch (Exception e)
		{
			Debug.LogException(e);
			FireOnCheckFinishedEvent(RemoteTimeCheckResult.Failed, DateTime.Now);
			if(socket != null && socket.Connected)
				socket.Close();
			yield break;
		}

		yield return coroutineStarter.StartCoroutine(WaitSocketOperation(SocketAsyncOperation.Connect));

		// This check comes first, so a connect that never completes reports Failed here rather
		// than Timeout.
		if (!socket.Connected)
		{
			FireOnCheckFinishedEvent(RemoteTimeCheckResult.Failed, DateTime.Now);
			yield break;
		}

		if (_isTimeout)
		{
			FireOnCheckFinishedEvent(RemoteTimeCheckResult.Timeout, DateTime.Now);
			if(socket.Connected)
				socket.Close();
			yield break;
		}

		try
		{
			SocketAsyncEventArgs sendArgs = new SocketAsyncEventArgs();
			sendArgs.Completed += OperationCompleted;
			sendArgs.SetBuffer(ntpData, 0, ntpData.Length);
			if (!socket.SendAsync(sendArgs))
				OperationCompleted(socket, sendArgs);
		}
		catch (Exception e)
		{
			Debug.LogException(e);
			FireOnCheckFinishedEvent(RemoteTimeCheckResult.Failed, DateTime.Now);
			socket.Close();
			yield break;
		}

		yield return coroutineStarter.StartCoroutine(WaitSocketOperation(SocketAsyncOperation.Send));
		if (_isTimeout)
		{
			FireOnCheckFinishedEvent(RemoteTimeCheckResult.Timeout, DateTime.Now);
			socket.Close();
			yield break;
		}

		try
		{
			SocketAsyncEventArgs receiveArgs = new SocketAsyncEventArgs();
			receiveArgs.Completed += OperationCompleted;
			// Reuses the request buffer, so the 48-byte reply overwrites the request in place.
			receiveArgs.SetBuffer(ntpData, 0, ntpData.Length);
			if (!socket.ReceiveAsync(receiveArgs))
				OperationCompleted(socket, receiveArgs);
		}
		catch (Exception e)
		{
			Debug.LogException(e);
			socket.Close();
			FireOnCheckFinishedEvent(RemoteTimeCheckResult.Failed, DateTime.Now);
			yield break;
		}

		yield return coroutineStarter.StartCoroutine(WaitSocketOperation(SocketAsyncOperation.Receive));
		if (_isTimeout)
		{
			FireOnCheckFinishedEvent(RemoteTimeCheckResult.Timeout, DateTime.Now);
			socket.Close();
			yield break;
		}
		socket.Close();

		//Offset to get to the "Transmit Timestamp" field (time at which the reply 
		//departed the server for the client, in 64-bit timestamp format."
		ulong intPart = (ulong)ntpData[40] << 24 | (ulong)ntpData[41] << 16 | (ulong)ntpData[42] << 8 | (ulong)ntpData[43];
		//Get the fractional part
		ulong fractPart = (ulong)ntpData[44] << 24 | (ulong)ntpData[45] << 16 | (ulong)ntpData[46] << 8 | (ulong)ntpData[47];

		// Bytes 40 to 47 hold big-endian seconds and a 2^32-based fraction. For example, a
		// fraction of 0x80000000 gives 0x80000000*1000/2^32 = 500 ms.
		var milliseconds = (intPart * 1000) + ((fractPart * 1000) / 0x100000000L);

		//**UTC** time
		var networkDateTime = (new DateTime(1900, 1, 1)).AddMilliseconds((long)milliseconds);

		FireOnCheckFinishedEvent(RemoteTimeCheckResult.Success, networkDateTime);
	}

	/// <summary>
	/// May run on a socket worker thread. It only records which kind of operation finished, and
	/// WaitSocketOperation polls that value. A failed operation (e.g. a refused receive) is not
	/// recorded, so the wait runs into the timeout.
	/// </summary>
	void OperationCompleted(object sender, SocketAsyncEventArgs e) 
	{
		if (e.SocketError == SocketError.Success)
		{
			_completedOperation = e.LastOperation;
		}
	}

	/// <summary>
	/// Ends when the awaited operation kind is recorded, or sets _isTimeout once the timer passes
	/// TIMEOUT. The check runs every 0.3 s.
	/// </summary>
	IEnumerator WaitSocketOperation(SocketAsyncOperation operation)
	{
		float timer = 0f;
		while (true)
		{

			if (_completedOperation == operation)
				break;

			// Counts the 0.3 s waited between checks.
			if (timer < TIMEOUT)
				timer += 0.3f;
			else
			{
				_isTimeout = true;
				break;
			}

			yield return new WaitForSeconds(0.3f);
		}
	}

	/// <summary>
	/// Skips the call when nothing is subscribed, because invoking a null event would throw.
	/// </summary>
	void FireOnCheckFinishedEvent(RemoteTimeCheckResult result, DateTime time)
	{
		if (OnCheckFinished != null)
		{
			OnCheckFinished(result, time);
		}
	}
}
