using UnityEngine;
using System.Collections.Generic;//for List
using System;
using System.Threading; //For Thread, ThreadPriority
using System.Runtime.InteropServices; //MUST HAVE to use DllImport

/// <summary>
/// Static wrapper over the WiiU-nnPlugins account exports. Native calls that take a ref
/// nnPluginResult report failure only through that struct, so callers should check it before
/// trusting any string or number handed back. The two Async methods only complete if UpdatePlugin
/// is called regularly, for example once per frame.
/// </summary>
public class WiiUAccountSystemPlugin : MonoBehaviour 
{
	#region Structs

	/// <summary>
	/// State for the single pending eCommerce token request. It is shared between the thread that
	/// starts the request, the worker thread that fills result and the buffer, and UpdatePlugin,
	/// which reads and frees them.
	/// </summary>
	private struct AcquireEcServiceTokenAsyncData
	{
		public bool isInProgress;
		public Thread threadObject;
		public nnPluginResult result;
		public IntPtr serviceTokenAnsiBuffer;
		public TokenCallback callback;
	}
	/// <summary>
	/// State for the single pending independent server token request. Both ANSI buffers stay
	/// allocated from the start call until UpdatePlugin sees the worker thread finish.
	/// </summary>
	private struct AcquireIndependentServerTokenAsyncData
	{
		public bool isInProgress;
		public Thread threadObject;
		public nnPluginResult result;
		public IntPtr serverTokenAnsiBuffer;
		public IntPtr clientIdAnsiBuffer;
		public TokenCallback callback;
	}

	#endregion

	#region Accessors

	#endregion
	
	#region Module Constants / Data

	private const string MODULE_NAME = "WiiUAccountSystemPlugin";

	public const int ACT_SLOT_NO_CURRENT =254;

	public const int ACT_INVALID_SLOT_NO = 0;

	/// <summary>
	/// mii names are expected to be in this fixed size buffer for Miis (NOTE: internally a string of this length includes a /0 char at end of array for sprintf)
	///	*NOTE*  Mii names use standard 16 bit wide chars.
	/// </summary>
	public const int ACT_MII_NAME_SIZE = 11;

	/// <summary>
	/// country name is expected to be in this fixed size buffer for Miis (NOTE: internally a string of this length includes a /0 char at end of array for sprintf)
	/// </summary>
	public const int ACT_COUNTRY_SIZE = 3;//2 chars plus /0

	/// <summary>
	/// account id is expected to be in this fixed size array for Miis (NOTE: internally a string of this length includes a /0 char at end of array for sprintf)
	/// </summary>
	public const int ACT_ACCOUNT_ID_SIZE = 17;

	/// <summary>
	/// uuId is expected to be in this fixed size uchar array for Miis (NOTE: internally a string of this length includes a /0 char at end of array for sprintf)
	/// </summary>
	public const int ACT_UUID_SIZE = 16;

	/// <summary>
	/// time zone id is expected to be in this fixed size buffer (NOTE: internally a string of this length includes a /0 char at end of array for sprintf)
	/// </summary>
	public const int ACT_TIME_ZONE_ID_SIZE = 65;

	/// <summary>
	/// Passed as a string of this many spaces, so StringToHGlobalAnsi allocates 514 bytes including
	/// the terminator. The eCommerce token buffer uses this same size.
	/// </summary>
	public const int ACT_INDEPENDENT_SERVICE_TOKEN_SIZE = 513;

	public const int ACT_CLIENT_ID_SIZE = 33;


	/// <summary>
	/// These are static, so every instance and caller shares them. At most one request of each kind
	/// can be pending across the whole program.
	/// </summary>
	private static AcquireIndependentServerTokenAsyncData serverAsyncData;
	private static AcquireEcServiceTokenAsyncData ecServiceAsyncData;

#endregion


#region WiiU DLL Functions

	[DllImport ("WiiU-nnPlugins")]
	static extern void AccountSystem_Initialize (ref nnPluginResult result);
	[DllImport ("WiiU-nnPlugins")]
	static extern void AccountSystem_Finalize (ref nnPluginResult result);
	[DllImport ("WiiU-nnPlugins")]
	static extern bool AccountSystem_IsAccountSlotOccupied (int slotNumber);
	[DllImport ("WiiU-nnPlugins")]
	static extern int AccountSystem_GetNumberOfExistingAccounts ();
	[DllImport ("WiiU-nnPlugins")]
	static extern int AccountSystem_GetCurrentAccountSlotNumber ();
	[DllImport ("WiiU-nnPlugins")]
	static extern int AccountSystem_GetAccountSlotNumber (System.IntPtr uuId);
	[DllImport ("WiiU-nnPlugins")]
	static extern bool AccountSystem_IsNetworkAccount (int slotNumber);
	[DllImport ("WiiU-nnPlugins")]
	static extern void AccountSystem_GetAccountMiiName (ref nnPluginResult result, System.IntPtr miiName, int slotNumber);
	[DllImport ("WiiU-nnPlugins")]
	static extern void AccountSystem_GetAccountCountry (ref nnPluginResult result, System.IntPtr countryName, int slotNumber);
	[DllImport ("WiiU-nnPlugins")]
	static extern void AccountSystem_GetAccountId (ref nnPluginResult result, System.IntPtr accountId, int slotNumber);
	[DllImport ("WiiU-nnPlugins")]
	static extern bool AccountSystem_IsAccountOverAge (int comparisonAge, int slotNumber);
	[DllImport ("WiiU-nnPlugins")]
	static extern int AccountSystem_GetAccountPrincipalId (ref nnPluginResult result, int slotNumber);
	[DllImport ("WiiU-nnPlugins")]
	static extern int AccountSystem_GetAccountResidenceAddressId (ref nnPluginResult result, int slotNumber);
	[DllImport ("WiiU-nnPlugins")]
	static extern void AccountSystem_GetAccountUuId (ref nnPluginResult result, System.IntPtr uuId, int slotNumber);
	[DllImport ("WiiU-nnPlugins")]
	static extern void AccountSystem_GetAccountTimeZone (ref nnPluginResult result, System.IntPtr timeZone, int slotNumber);
	[DllImport ("WiiU-nnPlugins")]
	static extern int AccountSystem_GetAccountUtcOffsetInHours (ref nnPluginResult result, int slotNumber);
	[DllImport ("WiiU-nnPlugins")]
	static extern void AccountSystem_GetIndependentServerToken (ref nnPluginResult result, System.IntPtr serverToken, System.IntPtr clientId, int reusableRangeInSeconds);
	[DllImport ("WiiU-nnPlugins")]
	static extern void AccountSystem_GetEcommerceServiceToken (ref nnPluginResult result, System.IntPtr serviceToken);
	[DllImport ("WiiU-nnPlugins")]
	static extern void AccountSystem_CancelServerCalls (ref nnPluginResult result);
	[DllImport ("WiiU-nnPlugins")]
	static extern void AccountSystem_GenerateUuid (ref nnPluginResult result, System.IntPtr uuId);
	[DllImport ("WiiU-nnPlugins")]
	static extern bool AccountSystem_IsParentalControlCheckEnabled ();
	[DllImport ("WiiU-nnPlugins")]
	static extern void AccountSystem_EnableParentalControlCheck (bool isEnabled);
	[DllImport ("WiiU-nnPlugins")]
	static extern bool SCI_GetParentalAccountNetCommunicationOnGame (int slotNumber, ref bool gotValueSuccessfully);
	[DllImport ("WiiU-nnPlugins")]
	static extern byte AccountSystem_GetFriendPresenceLanguageCode(ref uint errorCode);
	[DllImport ("WiiU-nnPlugins")]
	static extern bool AccountSystem_AddRecentPlayRecords(int numRecords, [In] byte[] myName, [In] byte[] opponentNames, [In] byte[] opponentLanguageCodes, [In] uint[] principalIds, ref uint errorCode);

#endregion

#region Callbacks
	public delegate void TokenCallback (nnPluginResult result, string serverToken);
#endregion

#region Plugin Life
	/// <summary>
	/// Polls both async requests and completes any whose worker thread has ended. The callback runs
	/// on whichever thread calls this, not on the worker. The isInProgress test comes first so
	/// threadObject, which is null until a request starts, is never dereferenced while idle.
	/// </summary>
	public static void UpdatePlugin ()
	{
		//Server Token Async

		if (serverAsyncData.isInProgress && !serverAsyncData.threadObject.IsAlive)
		{
			// The token must be copied to a managed string before the buffer is freed. Reading
			// after FreeHGlobal would touch released memory.
			string serverToken = Marshal.PtrToStringAnsi(serverAsyncData.serverTokenAnsiBuffer);

			//Free ANSI buffers (allocated in AcquireIndependentServerTokenAsync)
			Marshal.FreeHGlobal(serverAsyncData.serverTokenAnsiBuffer);
			// Freed only here, after the worker has ended, because the native call may still be
			// writing into these buffers while the thread is alive.
			Marshal.FreeHGlobal(serverAsyncData.clientIdAnsiBuffer);

			// Cleared before the callback so the callback can start a new request. Clearing it
			// afterwards would overwrite the flag that a new request had just set.
			serverAsyncData.isInProgress = false;
			
			WiiUnnPlugins.DebugPrint(MODULE_NAME, "Obtain Independent Server Token Async complete.");
			
			WiiUnnPlugins.DebugPrintResult(serverAsyncData.result, MODULE_NAME, "Update", "AcquireIndependentServerTokenAsync", true);
			// The callback is invoked without a null check, so a null callback passed to
			// AcquireIndependentServerTokenAsync throws here, after the buffers are already freed.
			serverAsyncData.callback(serverAsyncData.result, serverToken);
		}

		//eCommerce Service Token Async

		if (ecServiceAsyncData.isInProgress && !ecServiceAsyncData.threadObject.IsAlive)
		{
			// Same order as above: copy the token out, free the buffer, clear the flag, then call
			// back.
			string serviceToken = Marshal.PtrToStringAnsi(ecServiceAsyncData.serviceTokenAnsiBuffer);
			
			//Free ANSI buffer (allocated in AcquireEcServiceTokenAsync)
			Marshal.FreeHGlobal(ecServiceAsyncData.serviceTokenAnsiBuffer);

			ecServiceAsyncData.isInProgress = false;
			
			WiiUnnPlugins.DebugPrint(MODULE_NAME, "Obtain eCommerce Service Token Async complete.");
			
			WiiUnnPlugins.DebugPrintResult(ecServiceAsyncData.result, MODULE_NAME, "Update", "AcquireEcServiceTokenAsync", true);
			ecServiceAsyncData.callback(ecServiceAsyncData.result, serviceToken);
		}
	}

	public static nnPluginResult InitializeLibrary ()
	{
		nnPluginResult result = new nnPluginResult();
		AccountSystem_Initialize(ref result);
		WiiUnnPlugins.DebugPrint(MODULE_NAME, "Initializing Library.");
		WiiUnnPlugins.DebugPrintResult(result, MODULE_NAME, "InitializeLibrary", "AccountSystem_Initialize", true);
		return result;
	}

	public static nnPluginResult FinalizeLibrary()
	{
		nnPluginResult result = new nnPluginResult();
		AccountSystem_Finalize(ref result);
		WiiUnnPlugins.DebugPrint(MODULE_NAME, "Finalizing Library.");
		WiiUnnPlugins.DebugPrintResult(result, MODULE_NAME, "FinalizeLibrary", "AccountSystem_Finalize", true);
		return result;
	}

	#endregion

	#region Account Accessors
	
	/// <summary>
	/// Is the account slot occupied [ACT_IsAccountSlotOccupied]
	/// </summary>
	/// <returns><c>true</c> if this instance is account slot occupied the specified slotNumber; otherwise, <c>false</c>.</returns>
	/// <param name="slotNumber">Slot number.</param>
	public static bool IsAccountSlotOccupied (int slotNumber)
	{
		return AccountSystem_IsAccountSlotOccupied(slotNumber);
	}
	
	/// <summary>
	/// Gets the number of existing accounts [ACT_GetNumOfExistingAccounts]
	/// </summary>
	/// <returns>The number of existing accounts.</returns>
	public static int GetNumberOfExistingAccounts ()
	{
		return AccountSystem_GetNumberOfExistingAccounts();
	}
	
	/// <summary>
	/// Gets the current account slot number
	/// </summary>
	/// <returns>The current account slot number.</returns>
	public static int GetCurrentAccountSlotNumber ()
	{
		return AccountSystem_GetCurrentAccountSlotNumber();
	}

	/// <summary>
	/// Gets the account slot number using uuId interface. [ACT_GetAccountSlotNo]
	/// </summary>
	/// <returns>The account slot number.</returns>
	/// <param name="ACTUuId">A populated ACT Uuid that was retrieved from a call like GetUuid or GenerateUuid.</param>
	public static int GetAccountSlotNumber (ref byte[] ACTUuId)
	{
		// SizeOf(Byte) is 1, so this is 16 bytes. Marshal.Copy throws if ACTUuId is null or
		// shorter than ACT_UUID_SIZE, and only the first 16 bytes are used.
		int aSize = Marshal.SizeOf(typeof(Byte)) * ACT_UUID_SIZE;
		IntPtr uuId = Marshal.AllocHGlobal(aSize);
		//We need to preallocate a buffer for a char* to be passed to the DLL.
		Marshal.Copy(ACTUuId, 0, uuId, ACT_UUID_SIZE);
		
		int result = AccountSystem_GetAccountSlotNumber(uuId);
		Marshal.FreeHGlobal(uuId);
		return result;
	}
	
	/// <summary>
	/// True if this account is a registered network account, so is the connection SERVER-CONTROLLED and VALID.  Use IsParentalConnectionEnabled to be 100% sure.  [SCI_IsNetworkAccount]
	/// </summary>
	/// <returns><c>true</c> if this instance is network account the specified slotNumber; otherwise, <c>false</c>.</returns>
	/// <param name="slotNumber">Slot number.</param>
	public static bool IsNetworkAccount (int slotNumber)
	{
		return AccountSystem_IsNetworkAccount(slotNumber);
	}
	
	/// <summary>
	/// Gets the mii name provided a pre-existing buffer is passed to DLL. [ACT_GetMiiName]
	/// *NOTE* Mii names use standard 16 bit wide chars.
	/// </summary>
	/// <returns>The mii name.</returns>
	/// <param name="miiName">Mii name.</param>
	/// <param name="slotNumber">Slot number.</param>
	public static nnPluginResult GetMiiName (ref string miiName, int slotNumber)
	{
		nnPluginResult result = new nnPluginResult();
		// A Unicode string of 11 spaces gives a buffer of (11 + 1) * 2 = 24 bytes. Its size is set
		// by the string length, so it must not shrink below ACT_MII_NAME_SIZE.
		string wideMiiName = new string(' ', ACT_MII_NAME_SIZE);

		//*NOTE* Must populate buffer before calling DLL.
		//size of ACT_MII_NAME_SIZE in bytes is (ACT_MII_NAME_SIZE *2)
		IntPtr pMiiName = Marshal.StringToHGlobalUni(wideMiiName);
		
		AccountSystem_GetAccountMiiName(ref result, pMiiName, slotNumber);

		WiiUnnPlugins.DebugPrintResult(result, MODULE_NAME, "GetMiiName", "AccountSystem_GetAccountMiiName", true);

		// Reads up to the first null character. If the native call wrote nothing, this returns the
		// padding spaces, so check result rather than the string.
		miiName = Marshal.PtrToStringUni(pMiiName);
		Marshal.FreeHGlobal(pMiiName);
		
		return result;
	}
	
	/// <summary>
	/// Gets the country using caller saved buffer to DLL. [ACT_GetCountry]
	/// </summary>
	/// <returns>The country.</returns>
	/// <param name="countryCode">Country code.</param>
	/// <param name="slotNumber">Slot number.</param>
	public static nnPluginResult GetCountry (ref string countryCode, int slotNumber)
	{
		// The ANSI buffer from 3 spaces is 4 bytes. The spaces come back unchanged if the native
		// call fails.
		nnPluginResult result = new nnPluginResult();
		//wii u strings are Ascii data
		string wideCountry = new string(' ', ACT_COUNTRY_SIZE);
		//*NOTE* Must populate buffer before calling DLL.
		IntPtr pCountryName = Marshal.StringToHGlobalAnsi(wideCountry);
		
		AccountSystem_GetAccountCountry(ref result, pCountryName, slotNumber);
		WiiUnnPlugins.DebugPrintResult(result, MODULE_NAME, "GetCountry", "AccountSystem_GetAccountCountry", true);

		countryCode = Marshal.PtrToStringAnsi(pCountryName);
		Marshal.FreeHGlobal(pCountryName);
		
		return result;
	}
	
	/// <summary>
	/// Gets the account identifier using caller saved buffer to DLL. [ACT_GetAccountId]
	/// *NOTE* Return is nn::act::AccountId but packed into a 17 length uchar array as defined by ACT_ACCOUNT_ID_SIZE
	/// </summary>
	/// <returns>The account identifier.</returns>
	/// <param name="accountId">Account identifier.</param>
	/// <param name="slotNumber">Slot number.</param>
	public static nnPluginResult GetAccountId (ref string accountId, int slotNumber)
	{
		// 17 spaces give an 18-byte ANSI buffer. As with the other string getters, the spaces are
		// returned if nothing is written.
		nnPluginResult result = new nnPluginResult();
		//wii u strings are Ascii data
		string wideAccountId = new string(' ', ACT_ACCOUNT_ID_SIZE);
		//*NOTE* Must populate buffer before calling DLL.
		IntPtr pAccountId = Marshal.StringToHGlobalAnsi(wideAccountId);
		
		AccountSystem_GetAccountId(ref result, pAccountId, slotNumber);
		WiiUnnPlugins.DebugPrintResult(result, MODULE_NAME, "GetAccountId", "AccountSystem_GetAccountId", true);

		accountId = Marshal.PtrToStringAnsi(pAccountId);
		Marshal.FreeHGlobal(pAccountId);
		
		return result;
	}
	
	/// <summary>
	/// Is the account over age [ACT_IsAccountOverAge]
	/// </summary>
	/// <returns><c>true</c> if this instance is over age the specified comparisonAge slotNumber; otherwise, <c>false</c>.</returns>
	/// <param name="comparisonAge">Comparison age.</param>
	/// <param name="slotNumber">Slot number.</param>
	public static bool IsOverAge (int comparisonAge, int slotNumber)
	{
		return AccountSystem_IsAccountOverAge(comparisonAge, slotNumber);
	}
	
	/// <summary>
	/// Gets the principal identifier of the account passed as a reference. [ACT_GetPrincipalId]
	/// </summary>
	/// <returns>The principal identifier.</returns>
	/// <param name="principalId">Principal identifier.</param>
	/// <param name="slotNumber">Slot number.</param>
	public static nnPluginResult GetPrincipalId (ref int principalId, int slotNumber)
	{
		nnPluginResult result = new nnPluginResult();
		// principalId is assigned whatever the native call returns, even on failure. Only result
		// says whether it is valid.
		principalId = AccountSystem_GetAccountPrincipalId(ref result, slotNumber);
		WiiUnnPlugins.DebugPrintResult(result, MODULE_NAME, "GetPrincipalId", "AccountSystem_GetAccountPrincipalId", true);
		
		return result;
	}
	
	/// <summary>
	/// Gets the simple address identifier of the player. [ACT_GetAccountResidenceAddressId]
	/// </summary>
	/// <returns>The simple address identifier.</returns>
	/// <param name="simpleAddressId">Simple address identifier.</param>
	/// <param name="slotNumber">Slot number.</param>
	public static nnPluginResult GetSimpleAddressId (ref int simpleAddressId, int slotNumber)
	{
		nnPluginResult result = new nnPluginResult();
		// Same as GetPrincipalId: simpleAddressId is overwritten even when result reports an
		// error.
		simpleAddressId = AccountSystem_GetAccountResidenceAddressId(ref result, slotNumber);
		WiiUnnPlugins.DebugPrintResult(result, MODULE_NAME, "GetSimpleAddressId", "AccountSystem_GetAccountResidenceAddressId", true);
		
		return result;
	}
	
	/// <summary>
	/// Gets the uuId of the account. [ACT_GetUuId]
	/// *NOTE* return type of nn::act::Uuid is 16 bytes, NOT 17 as it is in API docs
	/// </summary>
	/// <returns>The result structure from calling this endpoint.</returns>
	/// <param name="ACTUuId">A pre-allocated buffer of bytes to modify.  *NOTE* This function expects ACT_UUID_SIZE length allocated to then generate into.</param>
	/// <param name="slotNumber">Slot number.</param>
	public static nnPluginResult GetUuid (ref byte[] ACTUuId, int slotNumber)
	{
		nnPluginResult result = new nnPluginResult();
		// The caller's bytes are copied in first and copied back after the call. The array must
		// hold at least 16 bytes, and it keeps its old contents if the native side writes nothing.
		int aSize = Marshal.SizeOf(typeof(Byte)) * ACT_UUID_SIZE;
		IntPtr uuId = Marshal.AllocHGlobal(aSize);
		//We need to preallocate a buffer for a char* to be passed to the DLL.
		Marshal.Copy(ACTUuId, 0, uuId, ACT_UUID_SIZE);
		
		AccountSystem_GetAccountUuId(ref result, uuId, slotNumber);
		WiiUnnPlugins.DebugPrintResult(result, MODULE_NAME, "GetUuid", "AccountSystem_GetAccountUuId", true);
		// Copies out before the buffer is freed. The array is filled in place, so the ref is not
		// needed to see the new bytes.
		Marshal.Copy(uuId, ACTUuId, 0, ACT_UUID_SIZE);
		//free buffer after using it
		Marshal.FreeHGlobal(uuId);
		
		return result;
	}
	
	/// <summary>
	/// The time zone id of the player. [ACT_GetAccountTimeZone]
	/// *NOTE* return type of nn::act::TimeZone is an Ascii string of size 64 for ID (up to 65 bytes allocated) plus terminator
	/// </summary>
	/// <returns>The time zone identifier.</returns>
	/// <param name="timeZoneId">Time zone identifier.</param>
	/// <param name="slotNumber">Slot number.</param>
	public static nnPluginResult GetTimeZoneId (ref string timeZoneId, int slotNumber)
	{
		// 65 spaces give a 66-byte ANSI buffer.
		nnPluginResult result = new nnPluginResult();
		//wii u strings are Ascii data
		string wideTimeZone = new string(' ', ACT_TIME_ZONE_ID_SIZE);
		//*NOTE* Must populate buffer before calling DLL.
		IntPtr pTimeZone = Marshal.StringToHGlobalAnsi(wideTimeZone);
		
		AccountSystem_GetAccountTimeZone(ref result, pTimeZone, slotNumber);
		WiiUnnPlugins.DebugPrintResult(result, MODULE_NAME, "GetTimeZoneId", "AccountSystem_GetAccountTimeZone", true);
		
		timeZoneId = Marshal.PtrToStringAnsi(pTimeZone);
		Marshal.FreeHGlobal(pTimeZone);
		
		return result;
	}
	
	/// <summary>
	/// Gets the UTC offset in hours. [ACT_GetUTCOffsetInHours]
	/// </summary>
	/// <returns>The UTC offset in hours.</returns>
	/// <param name="utcOffsetHours">UTC offset hours.</param>
	/// <param name="slotNumber">Slot number.</param>
	public static nnPluginResult GetUtcOffsetInHours (ref int utcOffsetHours, int slotNumber)
	{
		nnPluginResult result = new nnPluginResult();
		// utcOffsetHours is assigned even when result reports an error.
		utcOffsetHours = AccountSystem_GetAccountUtcOffsetInHours(ref result, slotNumber);
		WiiUnnPlugins.DebugPrintResult(result, MODULE_NAME, "GetUtcOffsetInHours", "AccountSystem_GetAccountUtcOffsetInHours", true);
		
		return result;
	}
	
	#endregion

	#region Account Server Calls
	
	/// <summary>
	/// Acquires server token using asynchronous technique and provided callback delegate. [ACT_GetIndependentServerToken]
	/// </summary>
	/// <param name="callback">Callback.</param>
	/// <param name="clientId">Client identifier.</param>
	/// <param name="reusableRangeInSeconds">Reusable range in seconds.</param>
	public static void AcquireIndependentServerTokenAsync (TokenCallback callback, string clientId, int reusableRangeInSeconds)
	{
		// A call made while a request is pending is ignored without notice. Its callback is never
		// invoked, and the earlier request's callback still fires.
		if (!serverAsyncData.isInProgress)
		{
			serverAsyncData.result = new nnPluginResult();
			
			string wideServerToken = new string(' ', ACT_INDEPENDENT_SERVICE_TOKEN_SIZE);
			
			//We need to preallocate a buffer for a char* to be passed to the DLL.
			//size of ACT_INDEPENDENT_SERVICE_TOKEN_SIZE in bytes is ACT_INDEPENDENT_SERVICE_TOKEN_SIZE
			serverAsyncData.serverTokenAnsiBuffer = Marshal.StringToHGlobalAnsi(wideServerToken);
			
			// StringToHGlobalAnsi returns IntPtr.Zero for a null clientId, so the native side then
			// receives a null pointer. FreeHGlobal later treats that as a no-op.
			serverAsyncData.clientIdAnsiBuffer = Marshal.StringToHGlobalAnsi(clientId);
			
			serverAsyncData.callback = callback;

			// Set before Start so that UpdatePlugin never sees the thread without the flag. It is
			// only safe to poll IsAlive once threadObject has been assigned on the next line.
			serverAsyncData.isInProgress = true;
			serverAsyncData.threadObject = new Thread(() =>
			{
				// Passing the static field by ref lets the native call write the result straight
				// into shared state. A local copy would leave serverAsyncData.result empty when
				// UpdatePlugin reads it.
				AccountSystem_GetIndependentServerToken(ref serverAsyncData.result, serverAsyncData.serverTokenAnsiBuffer, serverAsyncData.clientIdAnsiBuffer, reusableRangeInSeconds);
			});
			
			WiiUnnPlugins.DebugPrint(MODULE_NAME, "AcquireIndependentServerTokenAsync starting...");
			serverAsyncData.threadObject.Start();
		}
	}
	
	/// <summary>
	/// Acquires the server token. [ACT_GetIndependentServerToken]
	/// *NOTE* This is a syncronous call.  Use of the async version is recommended.
	/// </summary>
	/// <returns>The result structure from calling this endpoint.</returns>
	/// <param name="serverToken">REF to the buffer we expect to be modified with generated token.</param>
	/// <param name="clientId">Client identifier.</param>
	/// <param name="reusableRangeInSeconds">Reusable range in seconds.</param>
	public static nnPluginResult AcquireIndependentServerToken (ref string serverToken, string clientId, int reusableRangeInSeconds)
	{
		// Blocks the calling thread until the native call returns. Both buffers are freed here
		// before returning.
		nnPluginResult result = new nnPluginResult();
		
		//wii u strings are Ascii data
		string wideServerToken = new string(' ', ACT_INDEPENDENT_SERVICE_TOKEN_SIZE);
		//*NOTE* Must populate buffer before calling DLL.
		//size of ACT_INDEPENDENT_SERVICE_TOKEN_SIZE in bytes is ACT_INDEPENDENT_SERVICE_TOKEN_SIZE
		IntPtr pServerToken = Marshal.StringToHGlobalAnsi(wideServerToken);
		
		IntPtr pClientId = Marshal.StringToHGlobalAnsi(clientId);
		
		AccountSystem_GetIndependentServerToken(ref result, pServerToken, pClientId, reusableRangeInSeconds);
		WiiUnnPlugins.DebugPrintResult(result, MODULE_NAME, "AcquireIndependentServerToken", "AccountSystem_GetIndependentServerToken", true);
		
		serverToken = Marshal.PtrToStringAnsi(pServerToken);
		Marshal.FreeHGlobal(pServerToken);
		
		Marshal.FreeHGlobal(pClientId);
		
		return result;
	}

	/// <summary>
	/// Acquires the EC service token async. [ACT_GetEcServiceToken]
	/// <see cref="AcquireEcServiceToken"/>
	/// </summary>
	/// <param name="callback">Callback.</param>
	public static void AcquireEcServiceTokenAsync(TokenCallback callback)
	{
		// Same single-request rule as the server token: a second call while one is pending is
		// dropped.
		if (!ecServiceAsyncData.isInProgress)
		{
			ecServiceAsyncData.result = new nnPluginResult();
			
			string wideServiceToken = new string(' ', ACT_INDEPENDENT_SERVICE_TOKEN_SIZE);
			
			//We need to preallocate a buffer for a char* to be passed to the DLL.
			ecServiceAsyncData.serviceTokenAnsiBuffer = Marshal.StringToHGlobalAnsi(wideServiceToken);
			
			ecServiceAsyncData.callback = callback;

			ecServiceAsyncData.isInProgress = true;
			ecServiceAsyncData.threadObject = new Thread(() =>
			{
				// Writes into the static result field by ref, for the same reason as the server
				// token worker.
				AccountSystem_GetEcommerceServiceToken(ref ecServiceAsyncData.result, ecServiceAsyncData.serviceTokenAnsiBuffer);
			});
			
			WiiUnnPlugins.DebugPrint(MODULE_NAME, "AcquireEcServiceTokenAsync starting...");
			ecServiceAsyncData.threadObject.Start();
		}
	}

	/// <summary>
	/// Acquires the EC service token. [ACT_GetEcServiceToken]
	/// *NOTE* This is a syncronous call.  Use of the async version is recommended.
	/// </summary>
	/// <returns>The result structure from calling this endpoint.</returns>
	/// <param name="serviceToken">REF to the buffer we expect to be modified with generated token.</param>
	public static nnPluginResult AcquireEcServiceToken(ref string serviceToken)
	{
		nnPluginResult result = new nnPluginResult();
		
		//wii u strings are Ascii data
		string wideServiceToken = new string(' ', ACT_INDEPENDENT_SERVICE_TOKEN_SIZE);
		IntPtr pServiceToken = Marshal.StringToHGlobalAnsi(wideServiceToken);

		// Blocks the calling thread until the token call returns.
		AccountSystem_GetEcommerceServiceToken(ref result, pServiceToken);
		WiiUnnPlugins.DebugPrintResult(result, MODULE_NAME, "AcquireEcServiceToken", "AccountSystem_GetEcommerceServiceToken", true);
		
		serviceToken = Marshal.PtrToStringAnsi(pServiceToken);

		Marshal.FreeHGlobal(pServiceToken);
		
		return result;
	}

	/// <summary>
	/// Cancel any server call in progress. [ACT_CancelServerCalls]
	/// </summary>
	/// <returns>The result structure from calling this endpoint.</returns>
	public static nnPluginResult Cancel()
	{
		nnPluginResult result = new nnPluginResult();

		// The worker threads of the async methods end once their native call returns, including a
		// cancelled one. UpdatePlugin then still delivers their callbacks with whatever result was
		// recorded.
		AccountSystem_CancelServerCalls(ref result);
		WiiUnnPlugins.DebugPrintResult(result, MODULE_NAME, "Cancel", "AccountSystem_CancelServerCalls", true);

		return result;
	}
	
	#endregion

	#region Parental control manipulatoin
	
	/// <summary>
	/// Generates a new uuId. [ACT_GenerateUuid]
	/// </summary>
	/// <returns>The result structure from calling this endpoint.</returns>
	/// <param name="ACTUuId">Act uu identifier.</param>
	public static nnPluginResult GenerateUuid (ref byte[] ACTUuId)
	{
		nnPluginResult result = new nnPluginResult();
		// The array must hold at least ACT_UUID_SIZE bytes. Its old contents are copied in and
		// then replaced with what the native call writes.
		int aSize = Marshal.SizeOf(typeof(Byte)) * ACT_UUID_SIZE;
		IntPtr uuId = Marshal.AllocHGlobal(aSize);
		//We need to preallocate a buffer for a char* to be passed to the DLL.
		Marshal.Copy(ACTUuId, 0, uuId, ACT_UUID_SIZE);
		
		AccountSystem_GenerateUuid(ref result, uuId);
		WiiUnnPlugins.DebugPrintResult(result, MODULE_NAME, "GenerateUuid", "AccountSystem_GenerateUuid", true);
		
		Marshal.Copy(uuId, ACTUuId, 0, ACT_UUID_SIZE);
		//free buffer
		Marshal.FreeHGlobal(uuId);
		
		return result;
	}
	
	/// <summary>
	/// Used to determine if the SCI parental control checks are currently enabled. [SCI_IsParentalControlCheckEnabled]
	/// *NOTE* SCI_EnableParentalControl() enables and disable this.
	/// </summary>
	/// <returns><c>true</c> if this instance is parental control check enabled; otherwise, <c>false</c>.</returns>
	public static bool IsParentalControlCheckEnabled ()
	{
		return AccountSystem_IsParentalControlCheckEnabled();
	}
	
	/// <summary>
	/// Enables or Disables the SCI parental control check using the DLL. [SCI_EnableParentalControl]
	/// </summary>
	/// <param name="isEnabled">If set to <c>true</c> is enabled.</param>
	public static void EnableParentalControlCheck (bool isEnabled)
	{
		AccountSystem_EnableParentalControlCheck(isEnabled);
	}
	
	/// <summary>
	/// Determines whether this game allows online interaction in games the specified slotNumber and gotValueSuccessfully. [SCI_GetParentalAccountNetCommunicationOnGame]
	/// </summary>
	/// <returns><c>true</c> if this instance is online interaction in games allowed the specified slotNumber gotValueSuccessfully; otherwise, <c>false</c>.</returns>
	/// <param name="slotNumber">Slot number.</param>
	/// <param name="gotValueSuccessfully">If set to <c>true</c> got value successfully.</param>
	public static bool IsOnlineInteractionInGamesAllowed (int slotNumber, ref bool gotValueSuccessfully)
	{
		// The returned bool and gotValueSuccessfully are both set by the native call. Read them
		// together.
		return SCI_GetParentalAccountNetCommunicationOnGame(slotNumber, ref gotValueSuccessfully);
	}

	/// <summary>
	/// Sets the friend presence language code to 0 and reports success.
	/// </summary>
	/// <param name="languageCode">Language code.</param>
	/// <returns>Always <c>true</c>.</returns>
	public static bool GetFriendPresenceLanguageCode(out byte languageCode)
	{
		languageCode = 0;
		return true;
	}

	/// <summary>
	/// Recent play records are not sent; always reports success.
	/// </summary>
	/// <param name="myName">My name.</param>
	/// <param name="opponentNames">Opponent names.</param>
	/// <param name="opponentLanguageCodes">Opponent language codes.</param>
	/// <param name="principalIds">Principal identifiers.</param>
	/// <returns>Always <c>true</c>.</returns>
	public static bool AddRecentPlayRecords(string myName, List<string> opponentNames, List<byte> opponentLanguageCodes, List<uint> principalIds)
	{
		return true;
	}

	#endregion
}
