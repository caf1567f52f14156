// Stand-in for the C# side of Nintendo's WiiU-nnPlugins package: the result struct shared with the native library and its debug print helpers.
using System;
using System.Runtime.InteropServices;

// Shared with native/WiiU-nnPlugins.c: { int32 isFail (4-byte BOOL); int32 netErrorCode; }
[StructLayout(LayoutKind.Sequential)]
public struct nnPluginResult
{
	[MarshalAs(UnmanagedType.Bool)]
	public bool isFail;
	public int netErrorCode;
}

public static class WiiUnnPlugins
{
	public static void DebugPrint(string module, string message)
	{
		Console.WriteLine("[" + module + "] " + message);
	}

	// printAlways false: only failures are printed.
	public static void DebugPrintResult(nnPluginResult result, string module, string caller, string callee, bool printAlways)
	{
		if (printAlways || result.isFail)
			DebugPrint(module, caller + ": " + callee + (result.isFail ? " failed, error " + result.netErrorCode : " ok"));
	}
}
