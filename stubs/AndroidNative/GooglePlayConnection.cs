// Stand-in for the Android Native plugin's GooglePlayConnection (Google Play games services are absent): connecting always succeeds.
using System;
using UnityEngine;

public enum GPConnectionState
{
	STATE_DISCONNECTED,
	STATE_CONNECTED
}

public class GooglePlayConnectionResult
{
	public bool IsSuccess;
	// 0: connected.
	public int code;
}

public class GooglePlayConnection : SA_Singleton<GooglePlayConnection>
{
	public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived;
	public static GPConnectionState state = GPConnectionState.STATE_DISCONNECTED;

	public bool isInitialized
	{
		get { return true; }
	}

	public void connect()
	{
		state = GPConnectionState.STATE_CONNECTED;
		Debug.Log("Google Play: connected");
		if (ActionConnectionResultReceived != null)
		{
			ActionConnectionResultReceived(new GooglePlayConnectionResult {IsSuccess = true, code = 0});
		}
	}
}
