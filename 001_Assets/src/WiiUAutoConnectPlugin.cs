using UnityEngine;
using System.Runtime.InteropServices;

public class WiiUAutoConnectPlugin : MonoBehaviour 
{
	#region Constants, Delegates
	
	/** --------------------------- DLL CONSTANTS AND PLUGIN CONSTANTS FOR SYSTEM ------------------------ **/

	private const string MODULE_NAME = "WiiUAutoConnectPlugin";

	private const int FRAMES_TO_WAIT_FOR_CONNECTION_CHECK = 60;
	//rather than constantly poll the network, we just wait a number of frames and check how things go
	
	private const int STATUS_FAIL = -1;
	//maps to NN_NWM_ASYNC_RESULT_FAIL
	
	private const int STATUS_OK = 0;
	//maps to NN_NWM_ASYNC_RESULT_CONNECTED
	
	private const int STATUS_IN_PROGRESS = 1;
	//maps to NN_NWM_ASYNC_RESULT_IN_PROGRESS
	
	public delegate void ConnectedCallback(nnPluginResult result);
	public delegate void ConnectionClosedCallback(nnPluginResult result);
	public delegate void ConnectionLostCallback();
	
	#endregion

	#region Accessors

	public static bool GetIsConnected()
	{
		return mIsConnected;
	}

	private static bool mIsConnecting = false;
	public static bool GetIsConnecting()
	{
		return mIsConnecting;
	}
	
	public static bool GetIsClosing()
	{
		return mIsClosingConnection;
	}

	#endregion

	#region Module Data

	private static bool mIsClosingConnection;
	private static bool mIsConnected;
	private static int mUpdateFramesCount;
	
	private static ConnectedCallback mConnectedCallback;
	private static ConnectionClosedCallback mConnectionClosedCallback;
	private static ConnectionLostCallback mConnectionLostCallback;

	#endregion

	#region DLL dll:WiiU-nnPlugin

	[DllImport("WiiU-nnPlugins")]
	static extern void AutoConnect_Initialize (ref nnPluginResult result);
	[DllImport("WiiU-nnPlugins")]
	static extern void AutoConnect_Finalize ();
	[DllImport("WiiU-nnPlugins")]
	static extern void AutoConnect_Connect (ref nnPluginResult result);
	[DllImport("WiiU-nnPlugins")]
	static extern void AutoConnect_ConnectAsync (ref nnPluginResult result);
	[DllImport("WiiU-nnPlugins")]
	static extern void AutoConnect_Close (ref nnPluginResult result);
	[DllImport("WiiU-nnPlugins")]
	static extern int AutoConnect_GetConnectStatus (ref nnPluginResult result);
	[DllImport("WiiU-nnPlugins")]
	static extern int AutoConnect_GetCloseStatus (ref nnPluginResult result);
	[DllImport("WiiU-nnPlugins")]
	static extern void AutoConnect_GetConnectResult (ref nnPluginResult result, ref nnPluginResult connectResult);
	[DllImport("WiiU-nnPlugins")]
	static extern bool AutoConnect_IsApplicationConnected (ref nnPluginResult result);
	//Util
	[DllImport("WiiU-nnPlugins")]
	static extern int AutoConnect_GetLastErrorCode ();

	#endregion

	#region Plugin Life


	
	/// <summary>
	/// Executed during the Update() cycle, useful for checking async loops and closing connections.
	/// </summary>
	public static void UpdatePlugin ()
	{
		//check connection state (every x frames, so its basically like a 'heartbeat') ------------------
		mUpdateFramesCount++;
		
		if (mIsConnected == true && mUpdateFramesCount > FRAMES_TO_WAIT_FOR_CONNECTION_CHECK) 
		{
			mUpdateFramesCount = 0;
			nnPluginResult theResult = new nnPluginResult();
			bool tempConnected = AutoConnect_IsApplicationConnected (ref theResult);
			WiiUnnPlugins.DebugPrintResult(theResult, MODULE_NAME, "Update", "AutoConnect_IsApplicationConnected", true);
			
			if (tempConnected == false) 
			{
				WiiUnnPlugins.DebugPrint(MODULE_NAME, "Connection Lost.");
				mIsConnected = false;
				mConnectionLostCallback();
			}
		}
		
		//check connection state (in progress) ------------------------------------------------
		if (mIsConnecting)
		{	
			nnPluginResult theResult = new nnPluginResult ();
			//AutoConnect_GetConnectStatus returns:
			// -1 for fail
			// 0 for NN_NWM_ASYNC_RESULT_CONNECTED
			// 1 for NN_NWM_ASYNC_RESULT_IN_PROGRESS
			int netStatus = AutoConnect_GetConnectStatus (ref theResult);
			WiiUnnPlugins.DebugPrintResult(theResult, MODULE_NAME, "Update", "AutoConnect_GetConnectStatus", true);
			if (netStatus == STATUS_FAIL || netStatus == STATUS_OK) 
			{
				nnPluginResult connResult = new nnPluginResult();
				AutoConnect_GetConnectResult(ref theResult, ref connResult); //connResult is the RESULT! (populated)
				WiiUnnPlugins.DebugPrintResult(theResult, MODULE_NAME, "Update", "AutoConnect_GetConnectResult", true);
				WiiUnnPlugins.DebugPrintResult(connResult, MODULE_NAME, "Update", "AutoConnect_ConnectAsync", true);
				
				mIsConnecting = false;//both success or fail, this is not-in-Progress
				if (!connResult.isFail) 
				{
					mIsConnected = true;
					WiiUnnPlugins.DebugPrint(MODULE_NAME, "Connected to network asynchronously.");
				}
				mConnectedCallback(connResult);
			}
		}
		
		//lastly, check and handle the case where we are closing the connection
		if (mIsClosingConnection)
		{	
			nnPluginResult theResult = new nnPluginResult ();
			//AutoConnect_GetCloseStatus returns:
			// -1 for fail
			// 0 for NN_NWM_ASYNC_RESULT_CONNECTED
			// 1 for NN_NWM_ASYNC_RESULT_IN_PROGRESS
			int netStatus = AutoConnect_GetCloseStatus (ref theResult);
			WiiUnnPlugins.DebugPrintResult(theResult, MODULE_NAME, "Update", "AutoConnect_GetCloseStatus", true);
			if (netStatus == STATUS_FAIL || netStatus == STATUS_OK) 
			{
				//close has a very simple type of return
				nnPluginResult result = new nnPluginResult();
				result.netErrorCode = AutoConnect_GetLastErrorCode();
				result.isFail = false;
				if (result.netErrorCode != 0) {
					result.isFail = true;
				}
				else {
					WiiUnnPlugins.DebugPrint(MODULE_NAME, "Disconnected from network.");
				}
				WiiUnnPlugins.DebugPrintResult(result, MODULE_NAME, "Update", "Constructed close result.", true);
				mIsClosingConnection = false;//both success or fail, this is not-in-Progress          
				mConnectionClosedCallback(result);
			}
		}
	
	}

	/// <summary>
	/// Initializes the library.
	/// </summary>
	/// <returns>The result structure from calling this endpoint.</returns>
	public static nnPluginResult InitializeLibrary ()
	{
		nnPluginResult result = new nnPluginResult();
		AutoConnect_Initialize(ref result);
		WiiUnnPlugins.DebugPrint(MODULE_NAME, "Initializing Library");
		WiiUnnPlugins.DebugPrintResult(result, MODULE_NAME, "InitializeLibrary", "AutoConnect_Initialize", true);
		return result;
	}
	
	/// <summary>
	/// Executed by Controller on exit of application 
	/// This should always be called, when the libraries usage is finished, prior to termination of the OS Task. (basically, you are done and off the wii now)
	/// *NOTE* yields "SetupServiceEnd Error"
	/// </summary>
	public static void FinalizeLibrary ()
	{ 
		AutoConnect_Finalize();
		WiiUnnPlugins.DebugPrint(MODULE_NAME, "Finalizing Library");
	}
	
	//blocks main thread
	//called by Controller
	public static nnPluginResult Connect (ConnectionLostCallback connectionLostCalback)
	{
		nnPluginResult result = new nnPluginResult();
		WiiUnnPlugins.DebugPrint(MODULE_NAME, "Connecting to network synchronously...");
		AutoConnect_Connect (ref result);
		WiiUnnPlugins.DebugPrintResult(result, MODULE_NAME, "Connect", "AutoConnect_Connect", true);
		
		if (!result.isFail) 
		{
			WiiUnnPlugins.DebugPrint(MODULE_NAME, "Connected to network synchronously.");
			mIsConnected = true;
			mConnectionLostCallback = connectionLostCalback;
		}
		return result;
	}
	
	//returns nn::result
	//called by Controller
	public static nnPluginResult ConnectAsync (ConnectedCallback callback, ConnectionLostCallback connectionLostCalback)
	{
		nnPluginResult result = new nnPluginResult();
		AutoConnect_ConnectAsync (ref result);
		WiiUnnPlugins.DebugPrintResult(result, MODULE_NAME, "ConnectAsync", "AutoConnect_ConnectAsync", true);
		if (!result.isFail) 
		{
			WiiUnnPlugins.DebugPrint(MODULE_NAME, "Connecting to network asynchronously...");
			mIsConnecting = true;
			mConnectedCallback = callback;
			mConnectionLostCallback = connectionLostCalback;
		}
		return result;
	}

	//returns nn::result
	//called by Controller
	public static nnPluginResult Close(ConnectionClosedCallback callback)
	{
		nnPluginResult result = new nnPluginResult();
		AutoConnect_Close (ref result); //start Async close
		WiiUnnPlugins.DebugPrintResult(result, MODULE_NAME, "Close", "AutoConnect_Close", true);
		if (!result.isFail) 
		{
			WiiUnnPlugins.DebugPrint(MODULE_NAME, "Disconnecting from network...");
			mIsClosingConnection = true;
			mIsConnected = false;
			mConnectionClosedCallback = callback;
		}
		return result;
	}
	
	//returns nn::result and sets isConnected true if connected
	//called by Controller
	public static nnPluginResult CheckIsApplicationConnected (ref bool isConnected)
	{
		nnPluginResult result = new nnPluginResult();
		isConnected = AutoConnect_IsApplicationConnected (ref result);
		WiiUnnPlugins.DebugPrintResult(result, MODULE_NAME, "CheckIsApplicationConnected", "AutoConnect_IsApplicationConnected", true);
		return result;
	}

	#endregion
}
