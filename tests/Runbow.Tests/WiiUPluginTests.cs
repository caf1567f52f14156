/*
 * Calls the account and auto-connect plugin classes as the game's network and menu code does, and
 * checks each result. The account test reads the Mii name, the principal id and a server token,
 * then the parental-control check. The connection test follows the library's order: initialize,
 * connect with callbacks, pump UpdatePlugin until the connected callback runs, close and pump once
 * more, then finalize.
 */
using Xunit;

// Wii U account and network auto-connect, through the game's plugin classes over the native WiiU-nnPlugins library.
public class WiiUPluginTests
{
	[Fact]
	public void WiiUAccountSignsInWithMiiNameTokenAndOnlineAllowed()
	{
		string myName = null;	// as NetworkManager.Start: slot 254 = the current account
		nnPluginResult nameResult = WiiUAccountSystemPlugin.GetMiiName(ref myName, WiiUAccountSystemPlugin.ACT_SLOT_NO_CURRENT);
		Assert.False(nameResult.isFail);
		Assert.Equal("Runner", myName);

		int principalId = 0;	// as NetworkManager.SendPlayerRecord
		nnPluginResult idResult = WiiUAccountSystemPlugin.GetPrincipalId(ref principalId, WiiUAccountSystemPlugin.GetCurrentAccountSlotNumber());
		Assert.False(idResult.isFail);
		Assert.NotEqual(0, principalId);

		string serverToken = "";	// as NetworkManager.Connect
		nnPluginResult tokenResult = WiiUAccountSystemPlugin.AcquireIndependentServerToken(ref serverToken, "YOUR_CLIENT_ID", 0);
		Assert.False(tokenResult.isFail);
		// Trim also rejects a token of only whitespace.
		Assert.False(string.IsNullOrEmpty(serverToken.Trim()));

		Assert.True(WiiUAccountSystemPlugin.IsParentalControlCheckEnabled());	// as MenuObject.PreActivate
		bool gotValue = false;
		bool allowed = WiiUAccountSystemPlugin.IsOnlineInteractionInGamesAllowed(WiiUAccountSystemPlugin.GetCurrentAccountSlotNumber(), ref gotValue);
		// gotValue says whether the allowed flag was read at all.
		Assert.True(gotValue);
		Assert.True(allowed);
	}

	[Fact]
	public void NetworkAutoConnectConnectsAsyncAndCloses()
	{
		Assert.False(WiiUAutoConnectPlugin.InitializeLibrary().isFail);
		// Nullable so a callback not yet run stays null.
		nnPluginResult? connected = null, closed = null;
		bool lost = false;
		Assert.False(WiiUAutoConnectPlugin.ConnectAsync(r => connected = r, () => lost = true).isFail);
		Assert.True(WiiUAutoConnectPlugin.GetIsConnecting());

		for (int frame = 0; frame < 90; frame++)	// past the 60-frame connection heartbeat
			WiiUAutoConnectPlugin.UpdatePlugin();
		// After 90 updates the connected callback must have run and reported success.
		Assert.NotNull(connected);
		Assert.False(connected.Value.isFail);
		Assert.True(WiiUAutoConnectPlugin.GetIsConnected());
		Assert.False(lost);

		Assert.False(WiiUAutoConnectPlugin.Close(r => closed = r).isFail);
		// One update is enough for the close callback to report.
		WiiUAutoConnectPlugin.UpdatePlugin();
		Assert.NotNull(closed);
		Assert.False(closed.Value.isFail);
		Assert.False(WiiUAutoConnectPlugin.GetIsConnected());
		Assert.False(WiiUAutoConnectPlugin.GetIsClosing());
		WiiUAutoConnectPlugin.FinalizeLibrary();
	}
}
