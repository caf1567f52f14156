// Stand-in for Unity 4's Wii U engine API (WiiUInput and the controller types, button enums, WiiUCore, WiiUErrorViewer, WiiUAutoConnection): controllers are connected and driven by the host and tests.
using System;

namespace UnityEngine
{
	// Button bits follow the SDK layouts (VPAD for the GamePad, KPAD core + extension for remotes). Remote and
	// Classic members of WiiUButton share values, so a channel keeps its remote bits and its Classic/Pro bits apart.
	public enum WiiUGamePadButton
	{
		Minus = 0x4, Plus = 0x8, R = 0x10, L = 0x20, ZR = 0x40, ZL = 0x80,
		Down = 0x100, Up = 0x200, Right = 0x400, Left = 0x800, Y = 0x1000, X = 0x2000, B = 0x4000, A = 0x8000
	}

	public enum WiiUButton
	{
		Left = 0x1, Right = 0x2, Down = 0x4, Up = 0x8, Plus = 0x10, Two = 0x100, One = 0x200, B = 0x400, A = 0x800,
		Minus = 0x1000, Z = 0x2000, C = 0x4000,
		ClassicUp = 0x1, ClassicLeft = 0x2, ClassicZR = 0x4, ClassicX = 0x8, ClassicA = 0x10, ClassicY = 0x20,
		ClassicB = 0x40, ClassicZL = 0x80, ClassicR = 0x200, ClassicPlus = 0x400, ClassicMinus = 0x1000,
		ClassicL = 0x2000, ClassicDown = 0x4000, ClassicRight = 0x8000
	}

	public enum WiiUProControllerButton
	{
		Up = 0x1, Left = 0x2, ZR = 0x4, X = 0x8, A = 0x10, Y = 0x20, B = 0x40, ZL = 0x80, R = 0x200,
		Plus = 0x400, Minus = 0x1000, L = 0x2000, Down = 0x4000, Right = 0x8000
	}

	public enum WiiUDevType { Core = 0, Nunchuk = 1, Classic = 2, ProController = 31, NotFound = 253 }
	public enum WiiUErrorStatus { Ok = 0, NoController = -1 }
	public enum WiiUDataFormat { Core = 0 }
	public enum WiiUGyroZeroDriftMode { Loose, Standard, Tight, None }
	public enum WiiUGamePadPlayMode { Loose, Tight }
	public enum WiiUGamePadButtonProcMode { Loose, Tight }

	[AttributeUsage(AttributeTargets.Method)]
	internal sealed class WrapperlessIcall : Attribute { }

	public struct WiiUGamePadTouch
	{
		public int x, y, touch, validity;
	}

	public struct WiiUGamePadDir
	{
		public Vector3 x, y, z;
	}

	// Field names and order follow the SDK's VPADStatus; 002_Back's WiiUGamePad reads them.
	public struct WiiUGamePadData
	{
		public int hold, trig, release;
		public Vector2 lStick, rStick;
		public Vector3 acc;
		public float accValue, accSpeed;
		public Vector2 accVertical;
		public Vector3 gyro, angle;
		public WiiUGamePadTouch tpData, tpFilteredData1, tpFilteredData2;
		public WiiUGamePadDir dir;
		public byte headphoneStatus;
		public Vector3 magnetometer;
		public byte slideVolume, batteryLevel, micStatus;
	}

	// Field names follow the SDK's KPADStatus; 002_Back's WiiURemote reads them.
	public struct WiiURemoteData
	{
		public int hold, trig, release;
		public Vector3 acc;
		public float accValue, accSpeed;
		public Vector2 pos, vec;
		public float speed;
		public Vector2 horizon, horiVec;
		public float horiSpeed, dist, distVec, distSpeed;
		public Vector2 accVertical;
		public byte devType;
		public sbyte err, dpdValidFG;
		public byte dataFormat;
	}

	public sealed class WiiUClassic
	{
		readonly WiiUInput.Buttons buttons;
		readonly Vector2 stick;

		internal WiiUClassic(WiiUInput.Buttons buttons, Vector2 stick) { this.buttons = buttons; this.stick = stick; }

		public Vector2 leftStick { get { return stick; } }
		public bool GetButtonDown(WiiUButton button) { return (buttons.trig & (int)button) != 0; }
		public bool GetButtonUp(WiiUButton button) { return (buttons.release & (int)button) != 0; }
		public bool GetButton(WiiUButton button) { return (buttons.hold & (int)button) != 0; }
	}

	public sealed class WiiUProController
	{
		readonly WiiUInput.Buttons buttons;
		readonly Vector2 stick;

		internal WiiUProController(WiiUInput.Buttons buttons, Vector2 stick) { this.buttons = buttons; this.stick = stick; }

		public Vector2 leftStick { get { return stick; } }
		public bool GetButtonDown(WiiUProControllerButton button) { return (buttons.trig & (int)button) != 0; }
		public bool GetButtonUp(WiiUProControllerButton button) { return (buttons.release & (int)button) != 0; }
		public bool GetButton(WiiUProControllerButton button) { return (buttons.hold & (int)button) != 0; }
	}

	// Z and C are read through the remote (WiiURemote.GetButton*(WiiUButton.Z / C)).
	public sealed class WiiUNunchuk
	{
		readonly Vector2 nunchukStick;
		readonly float acceleration;

		internal WiiUNunchuk(Vector2 stick, float accelerationValue) { nunchukStick = stick; acceleration = accelerationValue; }

		public Vector2 stick { get { return nunchukStick; } }
		public float accelerationValue { get { return acceleration; } }
	}

	public static class WiiUInput
	{
		// What is plugged into a remote channel.
		public enum Kind { None, Remote, RemoteNunchuk, Classic, Pro }

		// One set of button bits. Press/Release change hold at once; Tick turns what was pressed and released
		// since the last frame into this frame's trig and release, so a tap between two frames still counts.
		internal struct Buttons
		{
			public int hold, trig, release, pressed, released;

			public void Press(int bit) { if ((hold & bit) == 0) { hold |= bit; pressed |= bit; } }
			public void Release(int bit) { if ((hold & bit) != 0) { hold &= ~bit; released |= bit; } }
			public void Tick() { trig = pressed; release = released; pressed = released = 0; }
		}

		sealed class Channel
		{
			public Kind kind;
			public Buttons remote;		// remote buttons, nunchuk Z/C
			public Buttons extension;	// Classic or Pro buttons
			public Vector2 stick;		// nunchuk stick, or the Classic/Pro left stick
			public float shake;			// nunchuk accelerationValue
		}

		static bool gamePadConnected;
		static Buttons gamePadButtons;
		static Vector2 gamePadStick;
		static Channel[] channels = NewChannels();

		public static bool motorEnabled { get { return false; } }	// the GamePad motor is a device

		static Channel[] NewChannels()
		{
			return new Channel[] { new Channel(), new Channel(), new Channel(), new Channel() };
		}

		static Channel At(uint channel)
		{
			return channel < channels.Length ? channels[channel] : null;
		}

		// ---- the engine API ----

		public static WiiUGamePad GetGamePad()
		{
			if (!gamePadConnected)
				return null;
			WiiUGamePadData data = new WiiUGamePadData();
			data.hold = gamePadButtons.hold;
			data.trig = gamePadButtons.trig;
			data.release = gamePadButtons.release;
			data.lStick = gamePadStick;
			data.batteryLevel = 5;
			return new WiiUGamePad(data);
		}

		public static WiiURemote GetRemote(uint channel)
		{
			Channel c = At(channel);
			if (c == null || (c.kind != Kind.Remote && c.kind != Kind.RemoteNunchuk))
				return null;
			WiiURemoteData data = new WiiURemoteData();
			data.hold = c.remote.hold;
			data.trig = c.remote.trig;
			data.release = c.remote.release;
			data.devType = (byte)(c.kind == Kind.RemoteNunchuk ? WiiUDevType.Nunchuk : WiiUDevType.Core);
			return new WiiURemote(data);
		}

		public static WiiUClassic GetClassic(uint channel)
		{
			Channel c = At(channel);
			return c != null && c.kind == Kind.Classic ? new WiiUClassic(c.extension, c.stick) : null;
		}

		public static WiiUProController GetProController(uint channel)
		{
			Channel c = At(channel);
			return c != null && c.kind == Kind.Pro ? new WiiUProController(c.extension, c.stick) : null;
		}

		public static WiiUNunchuk GetNunchuk(uint channel)
		{
			Channel c = At(channel);
			return c != null && c.kind == Kind.RemoteNunchuk ? new WiiUNunchuk(c.stick, c.shake) : null;
		}

		// Its motor members are InternalCalls; the game reaches them only when motorEnabled is true.
		public static WiiUGamePadState GamePadState(int index)
		{
			return new WiiUGamePadState(index);
		}

		public static void PlayRumbleMotor(uint channel, byte[] pattern, int bits)
		{
		}

		// ---- engine hooks ----

		// Called by the engine at the start of every frame, before any Update.
		internal static void Tick()
		{
			gamePadButtons.Tick();
			foreach (Channel c in channels)
			{
				c.remote.Tick();
				c.extension.Tick();
			}
		}

		// Called by Engine.Reset: nothing connected, WiiUCore back to its defaults.
		internal static void Reset()
		{
			gamePadConnected = false;
			gamePadButtons = new Buttons();
			gamePadStick = Vector2.zero;
			channels = NewChannels();
			WiiUCore.homeMenuEnabled = true;
			WiiUCore.gamePadSource = 0;
		}

		// ---- driver for the host and tests ----

		public static void ConnectGamePad() { gamePadConnected = true; }

		public static void DisconnectGamePad()
		{
			gamePadConnected = false;
			gamePadButtons = new Buttons();
			gamePadStick = Vector2.zero;
		}

		public static void Connect(uint channel, Kind kind)
		{
			Disconnect(channel);
			ChannelOf(channel).kind = kind;
		}

		public static void Disconnect(uint channel)
		{
			ChannelOf(channel);
			channels[channel] = new Channel();
		}

		public static void Press(WiiUGamePadButton button) { GamePadButtons().Press((int)button); }
		public static void Release(WiiUGamePadButton button) { GamePadButtons().Release((int)button); }

		// A remote's buttons (Z and C with a nunchuk), or the Classic members on a Classic channel.
		public static void Press(uint channel, WiiUButton button) { RemoteOrClassic(channel).Press((int)button); }
		public static void Release(uint channel, WiiUButton button) { RemoteOrClassic(channel).Release((int)button); }

		public static void Press(uint channel, WiiUProControllerButton button) { Pro(channel).Press((int)button); }
		public static void Release(uint channel, WiiUProControllerButton button) { Pro(channel).Release((int)button); }

		public static void SetGamePadStick(Vector2 stick)
		{
			GamePadButtons();	// throws unless connected
			gamePadStick = stick;
		}

		// The nunchuk stick, or the left stick of a Classic or Pro controller.
		public static void SetStick(uint channel, Vector2 stick)
		{
			Channel c = Connected(channel);
			if (c.kind == Kind.Remote)
				throw new InvalidOperationException("remote" + channel + " has no stick");
			c.stick = stick;
		}

		public static void SetNunchukShake(uint channel, float accelerationValue)
		{
			Channel c = Connected(channel);
			if (c.kind != Kind.RemoteNunchuk)
				throw new InvalidOperationException("no nunchuk on channel " + channel);
			c.shake = accelerationValue;
		}

		// Name-based entry for the host's commands. Devices: "gamepad", "remoteN", "nunchukN" (a remote with a
		// nunchuk), "classicN", "proN" for channel N = 0..3. Buttons are the enum member names ("A", "Two", "Z";
		// on a Classic "A" and "ClassicA" both work). Errors throw ArgumentException / InvalidOperationException.
		public static void Connect(string device)
		{
			uint channel;
			Kind kind = ParseDevice(device, out channel);
			if (kind == Kind.None)
				ConnectGamePad();
			else
				Connect(channel, kind);
		}

		public static void Disconnect(string device)
		{
			uint channel;
			if (ParseDevice(device, out channel) == Kind.None)
				DisconnectGamePad();
			else
				Disconnect(channel);
		}

		public static void Press(string device, string button) { Set(device, button, true); }
		public static void Release(string device, string button) { Set(device, button, false); }

		public static void SetStick(string device, float x, float y)
		{
			uint channel;
			Kind kind = ParseDevice(device, out channel);
			if (kind == Kind.None)
				SetGamePadStick(new Vector2(x, y));
			else
			{
				Expect(channel, kind, device);
				SetStick(channel, new Vector2(x, y));
			}
		}

		static void Set(string device, string button, bool down)
		{
			uint channel;
			Kind kind = ParseDevice(device, out channel);
			if (kind == Kind.None)
			{
				WiiUGamePadButton b = ParseButton<WiiUGamePadButton>(button);
				if (down) Press(b); else Release(b);
				return;
			}
			Expect(channel, kind, device);
			if (kind == Kind.Pro)
			{
				WiiUProControllerButton b = ParseButton<WiiUProControllerButton>(button);
				if (down) Press(channel, b); else Release(channel, b);
				return;
			}
			bool classicName = button.StartsWith("Classic", StringComparison.OrdinalIgnoreCase);
			if (kind == Kind.Classic && !classicName)
				button = "Classic" + button;
			else if (kind != Kind.Classic && classicName)
				throw new ArgumentException(button + " is not a button of " + device);
			WiiUButton wb = ParseButton<WiiUButton>(button);
			if (down) Press(channel, wb); else Release(channel, wb);
		}

		// Kind.None stands for the GamePad here.
		static Kind ParseDevice(string device, out uint channel)
		{
			channel = 0;
			string d = device.Trim().ToLowerInvariant();
			if (d == "gamepad")
				return Kind.None;
			string[] prefixes = { "remote", "nunchuk", "classic", "pro" };
			Kind[] kinds = { Kind.Remote, Kind.RemoteNunchuk, Kind.Classic, Kind.Pro };
			for (int i = 0; i < prefixes.Length; i++)
			{
				if (d.Length == prefixes[i].Length + 1 && d.StartsWith(prefixes[i]) && d[d.Length - 1] >= '0' && d[d.Length - 1] <= '3')
				{
					channel = (uint)(d[d.Length - 1] - '0');
					return kinds[i];
				}
			}
			throw new ArgumentException("unknown device '" + device + "' (gamepad, remoteN, nunchukN, classicN, proN; N = 0..3)");
		}

		static T ParseButton<T>(string name) where T : struct
		{
			T value;
			if (!Enum.TryParse<T>(name, true, out value) || !Enum.IsDefined(typeof(T), value) || char.IsDigit(name.Trim()[0]))
				throw new ArgumentException("unknown button '" + name + "' (" + string.Join(" ", Enum.GetNames(typeof(T))) + ")");
			return value;
		}

		// The named device must be what is connected ("remoteN" also names the remote of a remote+nunchuk).
		static void Expect(uint channel, Kind named, string device)
		{
			Kind kind = channels[channel].kind;
			if (kind != named && !(named == Kind.Remote && kind == Kind.RemoteNunchuk))
				throw new InvalidOperationException(device + " is not connected");
		}

		static Channel ChannelOf(uint channel)
		{
			Channel c = At(channel);
			if (c == null)
				throw new ArgumentOutOfRangeException("channel", "channels are 0..3");
			return c;
		}

		static Channel Connected(uint channel)
		{
			Channel c = ChannelOf(channel);
			if (c.kind == Kind.None)
				throw new InvalidOperationException("nothing connected on channel " + channel);
			return c;
		}

		static ref Buttons GamePadButtons()
		{
			if (!gamePadConnected)
				throw new InvalidOperationException("the GamePad is not connected");
			return ref gamePadButtons;
		}

		static ref Buttons RemoteOrClassic(uint channel)
		{
			Channel c = Connected(channel);
			if (c.kind == Kind.Pro)
				throw new InvalidOperationException("channel " + channel + " is a Pro Controller");
			if (c.kind == Kind.Classic)
				return ref c.extension;
			return ref c.remote;
		}

		static ref Buttons Pro(uint channel)
		{
			Channel c = Connected(channel);
			if (c.kind != Kind.Pro)
				throw new InvalidOperationException("no Pro Controller on channel " + channel);
			return ref c.extension;
		}
	}

	public static class WiiUCore
	{
		public static bool homeMenuEnabled { get; set; } = true;
		public static int gamePadSource { get; set; }	// 0 TV, 1 GamePad: which camera's image the GamePad shows

		// Screen 0 is the TV (1280x720), 1 the GamePad (854x480).
		public static int GetScreenHeight(int screen)
		{
			return screen == 1 ? 480 : 720;
		}
	}

	public class WiiUErrorViewerArg
	{
		public enum ErrorType { NETWORK, ParentalControlSystemErrorCode }

		public ErrorType errorType;
		public int errorCode;
	}

	// The system error viewer: here the error goes to the log.
	public static class WiiUErrorViewer
	{
		public static void Invoke(WiiUErrorViewerArg arg)
		{
			Debug.Log("WiiUErrorViewer: " + arg.errorType + " " + arg.errorCode);
		}
	}

	public struct WiiUNNResult
	{
		public bool IsSuccess { get; internal set; }
	}

	// The system's network connection: this machine is connected.
	public static class WiiUAutoConnection
	{
		public static WiiUNNResult Connect()
		{
			return new WiiUNNResult { IsSuccess = true };
		}

		public static int GetLastErrorCode()
		{
			return 0;
		}

		public static void Close()
		{
		}
	}
}
