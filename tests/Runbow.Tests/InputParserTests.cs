using UnityEngine;
using Xunit;

// Joining controllers and reading them: InputParser over WiiUInput, with the engine stepped frame by frame.
// GameManager.Update begins every frame with InputParser.Join(); this stands in for it.
public class JoinEachFrame : MonoBehaviour
{
	void Update()
	{
		InputParser.Join();
	}
}

public class InputParserTests
{
	public InputParserTests()
	{
		// Every test starts from a fresh start, with JoinEachFrame calling Join every frame.
		World.NewStart();
		new GameObject("_GameManager").AddComponent<JoinEachFrame>();
	}

	[Fact]
	public void GamePadAndRemoteJoinAndAreReadAsTheirOwnPlayers()
	{
		WiiUInput.ConnectGamePad();
		WiiUInput.Connect(0, WiiUInput.Kind.Remote);
		Engine.Step();
		// Connecting alone joins nobody; a controller joins on a button press.
		Assert.Equal(0, InputParser.ControllerCount());

		WiiUInput.Press(WiiUGamePadButton.A);
		Engine.Step();
		WiiUInput.Press(0, WiiUButton.Two);
		Engine.Step();

		Assert.Equal(2, InputParser.ControllerCount());
		// The GamePad is type 0 and the remote type 1, both on channel 0.
		Assert.Equal(0, InputParser.GetPlayerType(0));
		Assert.Equal(0, InputParser.GetPlayerChannel(0));
		Assert.Equal(1, InputParser.GetPlayerType(1));
		Assert.Equal(0, InputParser.GetPlayerChannel(1));
		Assert.Equal(0, InputParser.GetGamePad());

		// The remote's Two went down this frame; the GamePad's A is only held.
		Assert.True(InputParser.GetJumpDown(1));
		Assert.False(InputParser.GetJumpDown(0));
		Assert.True(InputParser.GetJump(0));

		WiiUInput.Press(WiiUGamePadButton.Y);
		Engine.Step();
		Assert.True(InputParser.GetPunch(0));
		Assert.False(InputParser.GetPunch(1));
		WiiUInput.Press(0, WiiUButton.One);
		Engine.Step();
		Assert.True(InputParser.GetPunch(1));

		// Paused, a fresh press reaches only callers that override the pause.
		WiiUInput.Release(0, WiiUButton.Two);
		Engine.Step();
		WiiUInput.Press(0, WiiUButton.Two);
		Engine.Step();
		InputParser.pause = true;
		Assert.False(InputParser.GetJumpDown(1));
		Assert.False(InputParser.GetJumpDown());
		Assert.True(InputParser.GetJumpDown(1, true));
		InputParser.pause = false;

		// Disconnecting the remote drops player 1; the GamePad stays.
		WiiUInput.Disconnect(0);
		Engine.Step();
		Assert.False(InputParser.CheckPlayer(1));
		Assert.False(InputParser.GetPunch(1));
		Assert.True(InputParser.CheckPlayer(0));
	}

	[Fact]
	public void NunchukCannotTakeTheFirstSlot()
	{
		WiiUInput.Connect(0, WiiUInput.Kind.RemoteNunchuk);
		WiiUInput.Press(0, WiiUButton.Z);
		Engine.Step();
		// Z alone does not join the nunchuk.
		Assert.Equal(0, InputParser.ControllerCount());

		WiiUInput.Press(0, WiiUButton.A);
		Engine.Step();
		// Z is released and pressed again, so it is fresh this frame.
		WiiUInput.Release(0, WiiUButton.Z);
		Engine.Step();
		WiiUInput.Press(0, WiiUButton.Z);
		Engine.Step();

		Assert.Equal(1, InputParser.GetPlayerType(0));
		// After the A press took slot 0 as type 1, the fresh Z fills slot 1 as type 4 and reads as
		// its jump.
		Assert.Equal(4, InputParser.GetPlayerType(1));
		Assert.True(InputParser.GetJumpDown(1));
		Assert.False(InputParser.GetJumpDown(0));
	}
}
