/*
 * Maps up to nine player slots onto Wii U controllers and answers every gameplay and menu input
 * query through those slots. Join watches devices that no slot holds yet and assigns the first one
 * that shows input, or the first connected one when forced, to the lowest free slot. Each
 * per-player query checks the shared pause flag, checks the slot's device is still reachable, then
 * reads that device's buttons or sticks through its own mapping. The parameterless overloads
 * combine the per-player answers over all nine slots, and GetShake keeps a running acceleration
 * average for each slot between calls.
 */
using System;
using UnityEngine;

public static class InputParser
{
	/// <summary>
	/// One slot's binding to a physical device: a type code from 0 to 4 and the channel used to
	/// reach it through WiiUInput.
	/// </summary>
	public class Player
	{
		/// <summary>
		/// Exactly one of these five flags is set when the type code is 0 to 4, and every query
		/// branches on them in the same order.
		/// </summary>
		public bool isGamePad;
		public bool isRemote;
		public bool isClassic;
		public bool isPro;
		public bool isNunchuk;
		
		/// <summary>
		/// Channel passed to the WiiUInput getters for remotes, classic controllers, pro
		/// controllers and nunchuks. The gamepad branches never read it, and Join registers the
		/// gamepad with channel 0.
		/// </summary>
		public uint channel;
		/// <summary>
		/// Index of the slot this player occupies. AddPlayer sets it to the array index, so it
		/// matches the player's position in players.
		/// </summary>
		public int playerNum = -1;
		
		/// <summary>
		/// Turns the numeric type into the five flags: 0 gamepad, 1 remote, 2 classic, 3 pro, 4
		/// nunchuk. Any other number leaves all flags false, and Check on that player always fails.
		/// </summary>
		public Player(int newNum, int newType, uint newChannel)
		{
			playerNum = newNum;
			channel = newChannel;
			isGamePad = newType == 0;
			isRemote = newType == 1;
			isClassic = newType == 2;
			isPro = newType == 3;
			isNunchuk = newType == 4;
		}
		
		/// <summary>
		/// Reports whether the bound device can be fetched right now. Every per-player query calls
		/// it first, so a disconnected device reads as no input instead of being used through a
		/// null reference.
		/// </summary>
		public bool Check()
		{
			bool check = isGamePad || isRemote || isClassic || isPro || isNunchuk;
			
			// Only the branch for the set flag runs. A nunchuk slot checks just the nunchuk
			// getter, even though its buttons are later read from the remote on the same channel.
			if(isGamePad)
				check = check && WiiUInput.GetGamePad() != null;
			else if(isRemote)
				check = check && WiiUInput.GetRemote(channel) != null;
			else if(isClassic)
				check = check && WiiUInput.GetClassic(channel) != null;
			else if(isPro)
				check = check && WiiUInput.GetProController(channel) != null;
			else if(isNunchuk)
				check = check && WiiUInput.GetNunchuk(channel) != null;
			
			return check;
		}
		
		/// <summary>
		/// Inverse of the constructor's mapping. It returns -1 only when no flag is set.
		/// </summary>
		public int GetControllerType()
		{
			if(isGamePad) return 0;
			if(isRemote) return 1;
			if(isClassic) return 2;
			if(isPro) return 3;
			if(isNunchuk) return 4;
			
			return -1;
		}
	}
	
	/// <summary>
	/// Nine player slots indexed by player number. A null entry is a free slot, and AddPlayer
	/// always fills the lowest free one.
	/// </summary>
	static Player[] players = new Player[9];
	
	/// <summary>
	/// Per-slot running average of nunchuk acceleration, updated by GetShake. ClearPlayers leaves
	/// these values in place.
	/// </summary>
	static float[] nunchukShake = new float[9];
	/// <summary>
	/// Global input gate. While it is true, every query returns its neutral value (0, false, -1 or
	/// the default touch position) unless the caller passes overridePause.
	/// </summary>
	public static bool pause = false;
	
	/// <summary>
	/// Returns the lowest slot holding a gamepad, or -1 when none has joined.
	/// </summary>
	public static int GetGamePad()
	{
		for(int i = 0; i < players.Length; i++)
			if(players[i] != null && players[i].GetControllerType() == 0)
				return i;
		return -1;
	}
	
	/// <summary>
	/// Returns the slot's type code from 0 to 4, or -1 for an empty slot or an index below zero.
	/// </summary>
	public static int GetPlayerType(int player)
	{
		if(player >= 0 && player <= 9 && players[player] != null)
			return players[player].GetControllerType();
		return -1;
	}
	
	/// <summary>
	/// Returns the slot's channel as an int, or -1 for an empty slot. The -1 cannot be mistaken for
	/// a real channel, because Join only assigns channels 0 to 3.
	/// </summary>
	public static int GetPlayerChannel(int player)
	{
		if(player >= 0 && player <= 9 && players[player] != null)
			return (int)players[player].channel;
		return -1;
	}
	
	/// <summary>
	/// Frees one slot. The device it held becomes available to Join again, and other players keep
	/// their slot numbers.
	/// </summary>
	public static void ClearPlayer(int player)
	{
		if(player >= 0 && player <= 9)
			players[player] = null;
	}
	
	/// <summary>
	/// Replaces the array, so every slot becomes free and the next Join starts again at slot 0.
	/// </summary>
	public static void ClearPlayers()
	{
		players = new Player[9];
	}
	
	/// <summary>
	/// Indexes players directly, so a negative index throws here instead of returning false.
	/// Otherwise it is true only for an occupied slot whose device is reachable.
	/// </summary>
	public static bool CheckPlayer(int playerNum) 
	{
		if(players[playerNum] != null)
			return players[playerNum].Check();
		return false;
	}
	
	/// <summary>
	/// Adds at most one player per call and returns true only when a slot was filled. It is meant
	/// to be polled, so several calls are needed to seat several players. The checks run in a fixed
	/// order: the gamepad first, then channels 0 to 3, and within each channel remote, classic, pro
	/// and nunchuk. With forceFill set, the first device in that order that is free and connected
	/// joins without any input.
	/// </summary>
	public static bool Join(bool forceFill=false)
	{
		//Double safety!
		bool check = true;
		// Every slot must be occupied for check to stay true. When all nine are, no device is
		// examined and the call returns false.
		for(int i = 0; i < players.Length; i++) 
			check = check && players[i] != null;
		
		if(check)
			return false;
		
		bool look;
		// CheckOpen stops a device that already holds a slot from being added twice. The gamepad
		// is always looked up with type 0 on channel 0.
		if(CheckOpen(0, 0))
		{
			WiiUGamePad gamePad = WiiUInput.GetGamePad();
			if(gamePad != null)
			{
				// A touch on the screen, a left stick pushed past 0.8, or a fresh press of the
				// d-pad, plus, minus or a face button counts as a request to join. Held buttons do
				// not count, because GetButtonDown fires only in the frame the press starts.
				look = Input.touchCount > 0 || 
					gamePad.leftStick.magnitude > 0.8f ||
					gamePad.GetButtonDown(WiiUGamePadButton.Up) ||
					gamePad.GetButtonDown(WiiUGamePadButton.Down) ||
					gamePad.GetButtonDown(WiiUGamePadButton.Left) ||
					gamePad.GetButtonDown(WiiUGamePadButton.Right) ||
					gamePad.GetButtonDown(WiiUGamePadButton.Plus) ||
					gamePad.GetButtonDown(WiiUGamePadButton.Minus) ||
					gamePad.GetButtonDown(WiiUGamePadButton.A) ||
					gamePad.GetButtonDown(WiiUGamePadButton.B) ||
					gamePad.GetButtonDown(WiiUGamePadButton.Y) ||
					gamePad.GetButtonDown(WiiUGamePadButton.X);
				
				// Returning at once means devices later in the order wait for a later call, even
				// if they also showed input this frame.
				if(look || forceFill)
				{
					return AddPlayer(0, 0);
				}
			}
		}
		// Channels 0 to 3 are scanned. Because free-ness is keyed on type and channel, a remote
		// and a nunchuk on the same channel can hold two separate slots.
		for(int i = 0; i < 4; i++)
		{
			//Wii Remote
			uint channel = (uint)i;
			
			// A remote joins on a fresh press of its d-pad, plus, minus, A, B, 1 or 2. The remote
			// has no stick, so there is no magnitude test.
			if(CheckOpen(1, channel))
			{
				WiiURemote remote = WiiUInput.GetRemote(channel);
				if(remote != null)
				{
					look = remote.GetButtonDown(WiiUButton.Up) ||
						remote.GetButtonDown(WiiUButton.Down) ||
						remote.GetButtonDown(WiiUButton.Left) ||
						remote.GetButtonDown(WiiUButton.Right) ||
						remote.GetButtonDown(WiiUButton.Plus) ||
						remote.GetButtonDown(WiiUButton.Minus) ||
						remote.GetButtonDown(WiiUButton.A) ||
						remote.GetButtonDown(WiiUButton.B) ||
						remote.GetButtonDown(WiiUButton.One) ||
						remote.GetButtonDown(WiiUButton.Two);
					
					if(look || forceFill)
					{
						return AddPlayer(1, channel);
					}
				}
			}
			
			//Wii U Classic Controller
			if(CheckOpen(2, channel))
			{
				// Classic and pro controllers use a lower stick threshold than the gamepad: 0.5
				// instead of 0.8.
				WiiUClassic classic = WiiUInput.GetClassic(channel);
				if(classic != null)
				{
					look = classic.leftStick.magnitude > 0.5f ||
						classic.GetButtonDown(WiiUButton.ClassicUp) ||
						classic.GetButtonDown(WiiUButton.ClassicDown) ||
						classic.GetButtonDown(WiiUButton.ClassicLeft) ||
						classic.GetButtonDown(WiiUButton.ClassicRight) ||
						classic.GetButtonDown(WiiUButton.ClassicPlus) ||
						classic.GetButtonDown(WiiUButton.ClassicMinus) ||
						classic.GetButtonDown(WiiUButton.ClassicB) ||
						classic.GetButtonDown(WiiUButton.ClassicA) ||
						classic.GetButtonDown(WiiUButton.ClassicY) ||
						classic.GetButtonDown(WiiUButton.ClassicX);
					
					if(look || forceFill)
					{
						return AddPlayer(2, channel);
					}
				}
			}
			
			//Pro Controller
			if(CheckOpen(3, channel))
			{
				// Same join test as the classic controller, using the pro controller's own button
				// enum.
				WiiUProController pro = WiiUInput.GetProController(channel);
				if(pro != null)
				{
					look = pro.leftStick.magnitude > 0.5f ||
						pro.GetButtonDown(WiiUProControllerButton.Up) ||
						pro.GetButtonDown(WiiUProControllerButton.Down) ||
						pro.GetButtonDown(WiiUProControllerButton.Left) ||
						pro.GetButtonDown(WiiUProControllerButton.Right) ||
						pro.GetButtonDown(WiiUProControllerButton.Plus) ||
						pro.GetButtonDown(WiiUProControllerButton.Minus) ||
						pro.GetButtonDown(WiiUProControllerButton.B) ||
						pro.GetButtonDown(WiiUProControllerButton.A) ||
						pro.GetButtonDown(WiiUProControllerButton.Y) ||
						pro.GetButtonDown(WiiUProControllerButton.X);
					
					if(look || forceFill)
					{
						return AddPlayer(3, channel);
					}
				}
			}
			
			//Nunchuk
			if(CheckOpen(4, channel))
			{
				// A nunchuk needs both the nunchuk and the remote on its channel, because its C
				// and Z presses come from the remote.
				WiiURemote remote = WiiUInput.GetRemote(channel);
				WiiUNunchuk nunchuk = WiiUInput.GetNunchuk(channel);
				if(remote != null && nunchuk != null)
				{
					// The stick past 0.5, or a fresh press of Z or C, asks to join. Pressing Z or
					// C can therefore seat the nunchuk while the remote on that channel waits for
					// its own buttons.
					look = nunchuk.stick.magnitude > 0.5f ||
						remote.GetButtonDown(WiiUButton.Z) ||
						remote.GetButtonDown(WiiUButton.C);
					
					if(look || forceFill)
					{
						return AddPlayer(4, channel);
					}
				}
			}
		}
		// Reached when nothing showed input, or when every free device failed to join.
		return false;
	}
	
	/// <summary>
	/// Counts occupied slots without checking whether their devices are still connected.
	/// </summary>
	public static int ControllerCount()
	{
		int count = 0;
		for(int i = 0; i < players.Length; i++) 
			if(players[i] != null)
				count++;
		
		return count;
	}
	
	//Adds a new controller
	static bool AddPlayer(int newType, uint newChannel)
	{
		// Fills the first null slot. If that slot is 0 and the new device is a nunchuk, the add is
		// refused outright instead of trying a later slot, so a nunchuk can only join once slot 0
		// is already taken.
		for(int i = 0; i < players.Length; i++)
		{
			if(players[i] == null)
			{
				if(i == 0 && newType == 4)
					return false;
				
				// The slot index becomes the player number. The log line records slot, type and
				// channel, for example "Player 2 set to 1-3" for a remote on channel 3 in slot 2.
				players[i] = new Player(i, newType, newChannel);
				Debug.Log("Player " + i + " set to " + newType + "-" + newChannel);
				return true;
			}
		}
		return false;
	}
	
	//Checks if there's already a controller with these values
	//Returns true if not
	static bool CheckOpen(int newType, uint newChannel)
	{
		// Looks for any occupied slot with the same type and channel. It does not check whether
		// that slot's device is still connected.
		for(int i = 0; i < players.Length; i++)
		{
			// Empty slots are skipped, so freeing a slot with ClearPlayer makes its device
			// joinable again.
			if(players[i] != null && players[i].GetControllerType() == newType && players[i].channel == newChannel)
			{
				return false;
			}
		}
		return true;
	}
	
	//Returns the movement of the horizontal on a certain player (by number)
	public static float GetHorizontal(int player, bool overridePause=false)
	{
		// Every per-player query opens with the same two gates: the pause flag, then slot
		// existence plus the live Check on the device.
		if(!pause || overridePause)
		{
			if(player >= 0 && player <= 9 && players[player] != null && players[player].Check())
			{
				if(players[player].isGamePad)
				{
					WiiUGamePad gamepad = WiiUInput.GetGamePad();
					// The stick's x value and the d-pad are added before clamping, so the result
					// stays in -1 to 1. For example, a stick x of 0.6 with Right held gives 1.6,
					// clamped to 1. A stick x of 0.6 with Left held gives -0.4.
					return Mathf.Clamp(gamepad.leftStick.x + 
					(BoolToInt(gamepad.GetButton(WiiUGamePadButton.Right)) - 
					BoolToInt(gamepad.GetButton(WiiUGamePadButton.Left))), -1, 1);
				}
				else if(players[player].isRemote)
				{
					WiiURemote remote = WiiUInput.GetRemote(players[player].channel);
					// On a remote, Down minus Up is the horizontal axis, giving exactly -1, 0 or
					// 1. The clamp does not change these values.
					return Mathf.Clamp((float)(BoolToInt(remote.GetButton(WiiUButton.Down)) - BoolToInt(remote.GetButton(WiiUButton.Up))), -1, 1);
				}
				else if(players[player].isClassic)
				{
					WiiUClassic classic = WiiUInput.GetClassic(players[player].channel);
					return Mathf.Clamp(classic.leftStick.x + 
					(BoolToInt(classic.GetButton(WiiUButton.ClassicRight)) - 
					BoolToInt(classic.GetButton(WiiUButton.ClassicLeft))), -1, 1);
				}
				else if(players[player].isPro)
				{
					WiiUProController pro = WiiUInput.GetProController(players[player].channel);
					return Mathf.Clamp(pro.leftStick.x + 
					(BoolToInt(pro.GetButton(WiiUProControllerButton.Right)) - 
					BoolToInt(pro.GetButton(WiiUProControllerButton.Left))), -1, 1);
				}
				else if(players[player].isNunchuk)
				{
					WiiUNunchuk nunchuk = WiiUInput.GetNunchuk(players[player].channel);
					// The nunchuk stick x is returned as is, with no d-pad term and no clamp.
					return nunchuk.stick.x;
				}
			}
			return 0;
		}
		return 0;
	}
	
	//Returns the movement of the vertical on a certain player (by number)
	public static float GetVertical(int player, bool overridePause=false)
	{
		// Mirrors GetHorizontal: stick y plus Up minus Down, with the same clamping and the same
		// gates.
		if(!pause || overridePause)
		{
			if(player >= 0 && player <= 9 && players[player] != null && players[player].Check())
			{
				if(players[player].isGamePad)
				{
					WiiUGamePad gamepad = WiiUInput.GetGamePad();
					return Mathf.Clamp(gamepad.leftStick.y + 
					(BoolToInt(gamepad.GetButton(WiiUGamePadButton.Up)) - 
					BoolToInt(gamepad.GetButton(WiiUGamePadButton.Down))), -1, 1);
				}
				else if(players[player].isRemote)
				{
					WiiURemote remote = WiiUInput.GetRemote(players[player].channel);
					// On a remote, Right minus Left is the vertical axis, the counterpart of the
					// Down and Up mapping used for horizontal.
					return Mathf.Clamp((float)(BoolToInt(remote.GetButton(WiiUButton.Right)) - BoolToInt(remote.GetButton(WiiUButton.Left))), -1, 1);
				}
				else if(players[player].isClassic)
				{
					WiiUClassic classic = WiiUInput.GetClassic(players[player].channel);
					return Mathf.Clamp(classic.leftStick.y + 
					(BoolToInt(classic.GetButton(WiiUButton.ClassicUp)) - 
					BoolToInt(classic.GetButton(WiiUButton.ClassicDown))), -1, 1);
				}
				else if(players[player].isPro)
				{
					WiiUProController pro = WiiUInput.GetProController(players[player].channel);
					return Mathf.Clamp(pro.leftStick.y + 
					(BoolToInt(pro.GetButton(WiiUProControllerButton.Up)) - 
					BoolToInt(pro.GetButton(WiiUProControllerButton.Down))), -1, 1);
				}
				else if(players[player].isNunchuk)
				{
					WiiUNunchuk nunchuk = WiiUInput.GetNunchuk(players[player].channel);
					// The raw nunchuk stick y is returned unclamped, like its x value.
					return nunchuk.stick.y;
				}
			}
			return 0;
		}
		return 0;
	}
	
	/// <summary>
	/// True for each frame the jump button is held. The Down and Up variants that follow share this
	/// mapping and report only the frame a press starts or ends.
	/// </summary>
	public static bool GetJump(int player, bool overridePause=false)
	{
		if(!pause || overridePause)
		{
			if(player >= 0 && player <= 9 && players[player] != null && players[player].Check())
			{
				if(players[player].isGamePad)
				{
					// On the gamepad, either B or A counts as jump, and the classic and pro
					// controllers use the same pair. A is also the boost button, so holding A
					// reports both actions.
					return WiiUInput.GetGamePad().GetButton(WiiUGamePadButton.B) || WiiUInput.GetGamePad().GetButton(WiiUGamePadButton.A);
				}
				else if(players[player].isRemote)
				{
					// The remote's 2 button jumps. It is also the remote's menu confirm, so a held
					// 2 satisfies both queries.
					return WiiUInput.GetRemote(players[player].channel).GetButton(WiiUButton.Two);
				}
				else if(players[player].isClassic)
				{
					return WiiUInput.GetClassic(players[player].channel).GetButton(WiiUButton.ClassicB) || WiiUInput.GetClassic(players[player].channel).GetButton(WiiUButton.ClassicA);
				}
				else if(players[player].isPro)
				{
					return WiiUInput.GetProController(players[player].channel).GetButton(WiiUProControllerButton.B) || WiiUInput.GetProController(players[player].channel).GetButton(WiiUProControllerButton.A);
				}
				else if(players[player].isNunchuk)
				{
					// A nunchuk slot reads Z from the remote on its channel. Check only confirmed
					// that the nunchuk is present.
					return WiiUInput.GetRemote(players[player].channel).GetButton(WiiUButton.Z);
				}
			}
			return false;
		}
		return false;
	}
	
	/// <summary>
	/// Jump pressed this frame, with the same button mapping as GetJump.
	/// </summary>
	public static bool GetJumpDown(int player, bool overridePause=false)
	{
		if(!pause || overridePause)
		{
			if(player >= 0 && player <= 9 && players[player] != null && players[player].Check())
			{
				if(players[player].isGamePad)
				{
					return WiiUInput.GetGamePad().GetButtonDown(WiiUGamePadButton.B) || WiiUInput.GetGamePad().GetButtonDown(WiiUGamePadButton.A);
				}
				else if(players[player].isRemote)
				{
					return WiiUInput.GetRemote(players[player].channel).GetButtonDown(WiiUButton.Two);
				}
				else if(players[player].isClassic)
				{
					return WiiUInput.GetClassic(players[player].channel).GetButtonDown(WiiUButton.ClassicB) || WiiUInput.GetClassic(players[player].channel).GetButtonDown(WiiUButton.ClassicA);
				}
				else if(players[player].isPro)
				{
					return WiiUInput.GetProController(players[player].channel).GetButtonDown(WiiUProControllerButton.B) || WiiUInput.GetProController(players[player].channel).GetButtonDown(WiiUProControllerButton.A);
				}
				else if(players[player].isNunchuk)
				{
					return WiiUInput.GetRemote(players[player].channel).GetButtonDown(WiiUButton.Z);
				}
			}
			return false;
		}
		return false;
	}
	
	/// <summary>
	/// Jump released this frame, with the same button mapping as GetJump.
	/// </summary>
	public static bool GetJumpUp(int player, bool overridePause=false)
	{
		if(!pause || overridePause)
		{
			if(player >= 0 && player <= 9 && players[player] != null && players[player].Check())
			{
				if(players[player].isGamePad)
				{
					return WiiUInput.GetGamePad().GetButtonUp(WiiUGamePadButton.B) || WiiUInput.GetGamePad().GetButtonUp(WiiUGamePadButton.A);
				}
				else if(players[player].isRemote)
				{
					return WiiUInput.GetRemote(players[player].channel).GetButtonUp(WiiUButton.Two);
				}
				else if(players[player].isClassic)
				{
					return WiiUInput.GetClassic(players[player].channel).GetButtonUp(WiiUButton.ClassicB) || WiiUInput.GetClassic(players[player].channel).GetButtonUp(WiiUButton.ClassicA);
				}
				else if(players[player].isPro)
				{
					return WiiUInput.GetProController(players[player].channel).GetButtonUp(WiiUProControllerButton.B) || WiiUInput.GetProController(players[player].channel).GetButtonUp(WiiUProControllerButton.A);
				}
				else if(players[player].isNunchuk)
				{
					return WiiUInput.GetRemote(players[player].channel).GetButtonUp(WiiUButton.Z);
				}
			}
			return false;
		}
		return false;
	}
	
	/// <summary>
	/// Punch is Y or X on the gamepad, classic and pro controllers. The remote uses its 1 button
	/// and the nunchuk uses C.
	/// </summary>
	public static bool GetPunch(int player, bool overridePause=false)
	{
		if(!pause || overridePause)
		{
			if(player >= 0 && player <= 9 && players[player] != null && players[player].Check())
			{
				if(players[player].isGamePad)
				{
					return WiiUInput.GetGamePad().GetButton(WiiUGamePadButton.Y) || WiiUInput.GetGamePad().GetButton(WiiUGamePadButton.X);
				}
				else if(players[player].isRemote)
				{
					// The remote's 1 button is also its menu back button, so a press reports both.
					return WiiUInput.GetRemote(players[player].channel).GetButton(WiiUButton.One);
				}
				else if(players[player].isClassic)
				{
					return WiiUInput.GetClassic(players[player].channel).GetButton(WiiUButton.ClassicY) || WiiUInput.GetClassic(players[player].channel).GetButton(WiiUButton.ClassicX);
				}
				else if(players[player].isPro)
				{
					return WiiUInput.GetProController(players[player].channel).GetButton(WiiUProControllerButton.Y) || WiiUInput.GetProController(players[player].channel).GetButton(WiiUProControllerButton.X);
				}
				else if(players[player].isNunchuk)
				{
					// C is read from the remote on the nunchuk's channel, the same way Z is read
					// for jump.
					return WiiUInput.GetRemote(players[player].channel).GetButton(WiiUButton.C);
				}
				
			}
			return false;
		}
		return false;
	}
	/// <summary>
	/// Punch pressed this frame, with the same mapping as GetPunch.
	/// </summary>
	public static bool GetPunchDown(int player, bool overridePause=false)
	{
		if(!pause || overridePause)
		{
			if(player >= 0 && player <= 9 && players[player] != null && players[player].Check())
			{
				if(players[player].isGamePad)
				{
					return WiiUInput.GetGamePad().GetButtonDown(WiiUGamePadButton.Y) || WiiUInput.GetGamePad().GetButtonDown(WiiUGamePadButton.X);
				}
				else if(players[player].isRemote)
				{
					return WiiUInput.GetRemote(players[player].channel).GetButtonDown(WiiUButton.One);
				}
				else if(players[player].isClassic)
				{
					return WiiUInput.GetClassic(players[player].channel).GetButtonDown(WiiUButton.ClassicY) || WiiUInput.GetClassic(players[player].channel).GetButtonDown(WiiUButton.ClassicX);
				}
				else if(players[player].isPro)
				{
					return WiiUInput.GetProController(players[player].channel).GetButtonDown(WiiUProControllerButton.Y) || WiiUInput.GetProController(players[player].channel).GetButtonDown(WiiUProControllerButton.X);
				}
				else if(players[player].isNunchuk)
				{
					return WiiUInput.GetRemote(players[player].channel).GetButtonDown(WiiUButton.C);
				}
			}
			return false;
		}
		return false;
	}
	/// <summary>
	/// Punch released this frame, with the same mapping as GetPunch.
	/// </summary>
	public static bool GetPunchUp(int player, bool overridePause=false)
	{
		if(!pause || overridePause)
		{
			if(player >= 0 && player <= 9 && players[player] != null && players[player].Check())
			{
				if(players[player].isGamePad)
				{
					return WiiUInput.GetGamePad().GetButtonUp(WiiUGamePadButton.Y) || WiiUInput.GetGamePad().GetButtonUp(WiiUGamePadButton.X);
				}
				else if(players[player].isRemote)
				{
					return WiiUInput.GetRemote(players[player].channel).GetButtonUp(WiiUButton.One);
				}
				else if(players[player].isClassic)
				{
					return WiiUInput.GetClassic(players[player].channel).GetButtonUp(WiiUButton.ClassicY) || WiiUInput.GetClassic(players[player].channel).GetButtonUp(WiiUButton.ClassicX);
				}
				else if(players[player].isPro)
				{
					return WiiUInput.GetProController(players[player].channel).GetButtonUp(WiiUProControllerButton.Y) || WiiUInput.GetProController(players[player].channel).GetButtonUp(WiiUProControllerButton.X);
				}
				else if(players[player].isNunchuk)
				{
					return WiiUInput.GetRemote(players[player].channel).GetButtonUp(WiiUButton.C);
				}
			}
			return false;
		}
		return false;
	}
	
	/// <summary>
	/// Boost has no nunchuk branch, so a nunchuk slot always falls through to false.
	/// </summary>
	public static bool GetBoost(int player, bool overridePause=false)
	{
		if(!pause || overridePause)
		{
			if(player >= 0 && player <= 9 && players[player] != null && players[player].Check())
			{
				if(players[player].isGamePad)
				{
					return WiiUInput.GetGamePad().GetButton(WiiUGamePadButton.A);
				}
				else if(players[player].isRemote)
				{
					// The remote boosts with its B button, while the pads boost with A.
					return WiiUInput.GetRemote(players[player].channel).GetButton(WiiUButton.B);
				}
				else if(players[player].isClassic)
				{
					return WiiUInput.GetClassic(players[player].channel).GetButton(WiiUButton.ClassicA);
				}
				else if(players[player].isPro)
				{
					return WiiUInput.GetProController(players[player].channel).GetButton(WiiUProControllerButton.A);
				}
			}
			return false;
		}
		return false;
	}	
	/// <summary>
	/// Boost pressed this frame. There is no nunchuk branch, like GetBoost.
	/// </summary>
	public static bool GetBoostDown(int player, bool overridePause=false)
	{
		if(!pause || overridePause)
		{
			if(player >= 0 && player <= 9 && players[player] != null && players[player].Check())
			{
				if(players[player].isGamePad)
				{
					return WiiUInput.GetGamePad().GetButtonDown(WiiUGamePadButton.A);
				}
				else if(players[player].isRemote)
				{
					return WiiUInput.GetRemote(players[player].channel).GetButtonDown(WiiUButton.B);
				}
				else if(players[player].isClassic)
				{
					return WiiUInput.GetClassic(players[player].channel).GetButtonDown(WiiUButton.ClassicA);
				}
				else if(players[player].isPro)
				{
					return WiiUInput.GetProController(players[player].channel).GetButtonDown(WiiUProControllerButton.A);
				}
			}
			return false;
		}
		return false;
	}	
	/// <summary>
	/// Boost released this frame. There is no nunchuk branch, like GetBoost.
	/// </summary>
	public static bool GetBoostUp(int player, bool overridePause=false)
	{
		if(!pause || overridePause)
		{
			if(player >= 0 && player <= 9 && players[player] != null && players[player].Check())
			{
				if(players[player].isGamePad)
				{
					return WiiUInput.GetGamePad().GetButtonUp(WiiUGamePadButton.A);
				}
				else if(players[player].isRemote)
				{
					return WiiUInput.GetRemote(players[player].channel).GetButtonUp(WiiUButton.B);
				}
				else if(players[player].isClassic)
				{
					return WiiUInput.GetClassic(players[player].channel).GetButtonUp(WiiUButton.ClassicA);
				}
				else if(players[player].isPro)
				{
					return WiiUInput.GetProController(players[player].channel).GetButtonUp(WiiUProControllerButton.A);
				}
			}
			return false;
		}
		return false;
	}
	
	/// <summary>
	/// Taunt is the minus button on every device except the nunchuk, which taunts by shaking.
	/// </summary>
	public static bool GetTaunt(int player, bool overridePause=false)
	{
		if(!pause || overridePause)
		{
			if(player >= 0 && player <= 9 && players[player] != null && players[player].Check())
			{
				if(players[player].isGamePad)
				{
					return WiiUInput.GetGamePad().GetButton(WiiUGamePadButton.Minus);
				}
				else if(players[player].isRemote)
				{
					return WiiUInput.GetRemote(players[player].channel).GetButton(WiiUButton.Minus);
				}
				else if(players[player].isClassic)
				{
					return WiiUInput.GetClassic(players[player].channel).GetButton(WiiUButton.ClassicMinus);
				}
				else if(players[player].isPro)
				{
					return WiiUInput.GetProController(players[player].channel).GetButton(WiiUProControllerButton.Minus);
				}
				else if(players[player].isNunchuk)
				{
					// GetShake moves that slot's running average forward each time it is called.
					// Any call to a taunt method on a nunchuk slot therefore changes state, and
					// the next result depends on how often the taunt methods are called.
					return GetShake(player);
				}
			}
			return false;
		}
		return false;
	}
	/// <summary>
	/// Minus pressed this frame. For a nunchuk this returns the same shake test as GetTaunt,
	/// because there is no separate press edge for a shake.
	/// </summary>
	public static bool GetTauntDown(int player, bool overridePause=false)
	{
		if(!pause || overridePause)
		{
			if(player >= 0 && player <= 9 && players[player] != null && players[player].Check())
			{
				if(players[player].isGamePad)
				{
					return WiiUInput.GetGamePad().GetButtonDown(WiiUGamePadButton.Minus);
				}
				else if(players[player].isRemote)
				{
					return WiiUInput.GetRemote(players[player].channel).GetButtonDown(WiiUButton.Minus);
				}
				else if(players[player].isClassic)
				{
					return WiiUInput.GetClassic(players[player].channel).GetButtonDown(WiiUButton.ClassicMinus);
				}
				else if(players[player].isPro)
				{
					return WiiUInput.GetProController(players[player].channel).GetButtonDown(WiiUProControllerButton.Minus);
				}
				else if(players[player].isNunchuk)
				{
					// Calling GetTaunt, GetTauntDown and GetTauntUp in the same frame advances
					// this slot's average three times, not once.
					return GetShake(player);
				}
			}
			return false;
		}
		return false;
	}
	/// <summary>
	/// Minus released this frame. For a nunchuk it again returns the shake level, not a release
	/// edge.
	/// </summary>
	public static bool GetTauntUp(int player, bool overridePause=false)
	{
		if(!pause || overridePause)
		{
			if(player >= 0 && player <= 9 && players[player] != null && players[player].Check())
			{
				if(players[player].isGamePad)
				{
					return WiiUInput.GetGamePad().GetButtonUp(WiiUGamePadButton.Minus);
				}
				else if(players[player].isRemote)
				{
					return WiiUInput.GetRemote(players[player].channel).GetButtonUp(WiiUButton.Minus);
				}
				else if(players[player].isClassic)
				{
					return WiiUInput.GetClassic(players[player].channel).GetButtonUp(WiiUButton.ClassicMinus);
				}
				else if(players[player].isPro)
				{
					return WiiUInput.GetProController(players[player].channel).GetButtonUp(WiiUProControllerButton.Minus);
				}
				else if(players[player].isNunchuk)
				{
					return GetShake(player);
				}
			}
			return false;
		}
		return false;
	}
	
	/// <summary>
	/// Start is the plus button. There is no nunchuk branch, so a nunchuk slot can never report
	/// start or pause. Only the remote on its channel, holding its own slot, can do that.
	/// </summary>
	public static bool GetStart(int player, bool overridePause=false)
	{
		if(!pause || overridePause)
		{
			if(player >= 0 && player <= 9 && players[player] != null && players[player].Check())
			{
				if(players[player].isGamePad)
				{
					return WiiUInput.GetGamePad().GetButton(WiiUGamePadButton.Plus);
				}
				else if(players[player].isRemote)
				{
					return WiiUInput.GetRemote(players[player].channel).GetButton(WiiUButton.Plus);
				}
				else if(players[player].isClassic)
				{
					return WiiUInput.GetClassic(players[player].channel).GetButton(WiiUButton.ClassicPlus);
				}
				else if(players[player].isPro)
				{
					return WiiUInput.GetProController(players[player].channel).GetButton(WiiUProControllerButton.Plus);
				}
			}
			return false;
		}
		return false;
	}
	/// <summary>
	/// Plus pressed this frame. GetPause uses it to find which slot asked to pause.
	/// </summary>
	public static bool GetStartDown(int player, bool overridePause=false)
	{
		if(!pause || overridePause)
		{
			if(player >= 0 && player <= 9 && players[player] != null && players[player].Check())
			{
				if(players[player].isGamePad)
				{
					return WiiUInput.GetGamePad().GetButtonDown(WiiUGamePadButton.Plus);
				}
				else if(players[player].isRemote)
				{
					return WiiUInput.GetRemote(players[player].channel).GetButtonDown(WiiUButton.Plus);
				}
				else if(players[player].isClassic)
				{
					return WiiUInput.GetClassic(players[player].channel).GetButtonDown(WiiUButton.ClassicPlus);
				}
				else if(players[player].isPro)
				{
					return WiiUInput.GetProController(players[player].channel).GetButtonDown(WiiUProControllerButton.Plus);
				}
			}
			return false;
		}
		return false;
	}
	/// <summary>
	/// Plus released this frame. There is no nunchuk branch.
	/// </summary>
	public static bool GetStartUp(int player, bool overridePause=false)
	{
		if(!pause || overridePause)
		{
			if(player >= 0 && player <= 9 && players[player] != null && players[player].Check())
			{
				if(players[player].isGamePad)
				{
					return WiiUInput.GetGamePad().GetButtonUp(WiiUGamePadButton.Plus);
				}
				else if(players[player].isRemote)
				{
					return WiiUInput.GetRemote(players[player].channel).GetButtonUp(WiiUButton.Plus);
				}
				else if(players[player].isClassic)
				{
					return WiiUInput.GetClassic(players[player].channel).GetButtonUp(WiiUButton.ClassicPlus);
				}
				else if(players[player].isPro)
				{
					return WiiUInput.GetProController(players[player].channel).GetButtonUp(WiiUProControllerButton.Plus);
				}
			}
			return false;
		}
		return false;
	}
	
	/// <summary>
	/// Shoulder buttons exist only on the gamepad, classic and pro controllers. Remote and nunchuk
	/// slots fall through to false for all bumper queries.
	/// </summary>
	public static bool GetLeftBumper(int player, bool overridePause=false)
	{
		if(!pause || overridePause)
		{
			if(player >= 0 && player <= 9 && players[player] != null && players[player].Check())
			{
				if(players[player].isGamePad)
				{
					return WiiUInput.GetGamePad().GetButton(WiiUGamePadButton.L);
				}
				else if(players[player].isClassic)
				{
					return WiiUInput.GetClassic(players[player].channel).GetButton(WiiUButton.ClassicL);
				}
				else if(players[player].isPro)
				{
					return WiiUInput.GetProController(players[player].channel).GetButton(WiiUProControllerButton.L);
				}
			}
			return false;
		}
		return false;
	}
	/// <summary>
	/// L pressed this frame on the three devices that have it.
	/// </summary>
	public static bool GetLeftBumperDown(int player, bool overridePause=false)
	{
		if(!pause || overridePause)
		{
			if(player >= 0 && player <= 9 && players[player] != null && players[player].Check())
			{
				if(players[player].isGamePad)
				{
					return WiiUInput.GetGamePad().GetButtonDown(WiiUGamePadButton.L);
				}
				else if(players[player].isClassic)
				{
					return WiiUInput.GetClassic(players[player].channel).GetButtonDown(WiiUButton.ClassicL);
				}
				else if(players[player].isPro)
				{
					return WiiUInput.GetProController(players[player].channel).GetButtonDown(WiiUProControllerButton.L);
				}
			}
			return false;
		}
		return false;
	}
	/// <summary>
	/// L released this frame on the three devices that have it.
	/// </summary>
	public static bool GetLeftBumperUp(int player, bool overridePause=false)
	{
		if(!pause || overridePause)
		{
			if(player >= 0 && player <= 9 && players[player] != null && players[player].Check())
			{
				if(players[player].isGamePad)
				{
					return WiiUInput.GetGamePad().GetButtonUp(WiiUGamePadButton.L);
				}
				else if(players[player].isClassic)
				{
					return WiiUInput.GetClassic(players[player].channel).GetButtonUp(WiiUButton.ClassicL);
				}
				else if(players[player].isPro)
				{
					return WiiUInput.GetProController(players[player].channel).GetButtonUp(WiiUProControllerButton.L);
				}
			}
			return false;
		}
		return false;
	}
	
	/// <summary>
	/// Same structure as the left bumper queries, using R.
	/// </summary>
	public static bool GetRightBumper(int player, bool overridePause=false)
	{
		if(!pause || overridePause)
		{
			if(player >= 0 && player <= 9 && players[player] != null && players[player].Check())
			{
				if(players[player].isGamePad)
				{
					return WiiUInput.GetGamePad().GetButton(WiiUGamePadButton.R);
				}
				else if(players[player].isClassic)
				{
					return WiiUInput.GetClassic(players[player].channel).GetButton(WiiUButton.ClassicR);
				}
				else if(players[player].isPro)
				{
					return WiiUInput.GetProController(players[player].channel).GetButton(WiiUProControllerButton.R);
				}
			}
			return false;
		}
		return false;
	}
	public static bool GetRightBumperDown(int player, bool overridePause=false)
	{
		if(!pause || overridePause)
		{
			if(player >= 0 && player <= 9 && players[player] != null && players[player].Check())
			{
				if(players[player].isGamePad)
				{
					return WiiUInput.GetGamePad().GetButtonDown(WiiUGamePadButton.R);
				}
				else if(players[player].isClassic)
				{
					return WiiUInput.GetClassic(players[player].channel).GetButtonDown(WiiUButton.ClassicR);
				}
				else if(players[player].isPro)
				{
					return WiiUInput.GetProController(players[player].channel).GetButtonDown(WiiUProControllerButton.R);
				}
			}
			return false;
		}
		return false;
	}
	public static bool GetRightBumperUp(int player, bool overridePause=false)
	{
		if(!pause || overridePause)
		{
			if(player >= 0 && player <= 9 && players[player] != null && players[player].Check())
			{
				if(players[player].isGamePad)
				{
					return WiiUInput.GetGamePad().GetButtonUp(WiiUGamePadButton.R);
				}
				else if(players[player].isClassic)
				{
					return WiiUInput.GetClassic(players[player].channel).GetButtonUp(WiiUButton.ClassicR);
				}
				else if(players[player].isPro)
				{
					return WiiUInput.GetProController(players[player].channel).GetButtonUp(WiiUProControllerButton.R);
				}
			}
			return false;
		}
		return false;
	}
	
	/// <summary>
	/// The ZL trigger read as a plain button, with no analog value. Remote and nunchuk slots return
	/// false.
	/// </summary>
	public static bool GetLeftZBumper(int player, bool overridePause=false)
	{
		if(!pause || overridePause)
		{
			if(player >= 0 && player <= 9 && players[player] != null && players[player].Check())
			{
				if(players[player].isGamePad)
				{
					return WiiUInput.GetGamePad().GetButton(WiiUGamePadButton.ZL);
				}
				else if(players[player].isClassic)
				{
					return WiiUInput.GetClassic(players[player].channel).GetButton(WiiUButton.ClassicZL);
				}
				else if(players[player].isPro)
				{
					return WiiUInput.GetProController(players[player].channel).GetButton(WiiUProControllerButton.ZL);
				}
			}
			return false;
		}
		return false;
	}
	public static bool GetLeftZBumperDown(int player, bool overridePause=false)
	{
		if(!pause || overridePause)
		{
			if(player >= 0 && player <= 9 && players[player] != null && players[player].Check())
			{
				if(players[player].isGamePad)
				{
					return WiiUInput.GetGamePad().GetButtonDown(WiiUGamePadButton.ZL);
				}
				else if(players[player].isClassic)
				{
					return WiiUInput.GetClassic(players[player].channel).GetButtonDown(WiiUButton.ClassicZL);
				}
				else if(players[player].isPro)
				{
					return WiiUInput.GetProController(players[player].channel).GetButtonDown(WiiUProControllerButton.ZL);
				}
			}
			return false;
		}
		return false;
	}
	public static bool GetLeftZBumperUp(int player, bool overridePause=false)
	{
		if(!pause || overridePause)
		{
			if(player >= 0 && player <= 9 && players[player] != null && players[player].Check())
			{
				if(players[player].isGamePad)
				{
					return WiiUInput.GetGamePad().GetButtonUp(WiiUGamePadButton.ZL);
				}
				else if(players[player].isClassic)
				{
					return WiiUInput.GetClassic(players[player].channel).GetButtonUp(WiiUButton.ClassicZL);
				}
				else if(players[player].isPro)
				{
					return WiiUInput.GetProController(players[player].channel).GetButtonUp(WiiUProControllerButton.ZL);
				}
			}
			return false;
		}
		return false;
	}
	
	/// <summary>
	/// The ZR trigger read as a plain button. Remote and nunchuk slots return false.
	/// </summary>
	public static bool GetRightZBumper(int player, bool overridePause=false)
	{
		if(!pause || overridePause)
		{
			if(player >= 0 && player <= 9 && players[player] != null && players[player].Check())
			{
				if(players[player].isGamePad)
				{
					return WiiUInput.GetGamePad().GetButton(WiiUGamePadButton.ZR);
				}
				else if(players[player].isClassic)
				{
					return WiiUInput.GetClassic(players[player].channel).GetButton(WiiUButton.ClassicZR);
				}
				else if(players[player].isPro)
				{
					return WiiUInput.GetProController(players[player].channel).GetButton(WiiUProControllerButton.ZR);
				}
			}
			return false;
		}
		return false;
	}	
	public static bool GetRightZBumperDown(int player, bool overridePause=false)
	{
		if(!pause || overridePause)
		{
			if(player >= 0 && player <= 9 && players[player] != null && players[player].Check())
			{
				if(players[player].isGamePad)
				{
					return WiiUInput.GetGamePad().GetButtonDown(WiiUGamePadButton.ZR);
				}
				else if(players[player].isClassic)
				{
					return WiiUInput.GetClassic(players[player].channel).GetButtonDown(WiiUButton.ClassicZR);
				}
				else if(players[player].isPro)
				{
					return WiiUInput.GetProController(players[player].channel).GetButtonDown(WiiUProControllerButton.ZR);
				}
			}
			return false;
		}
		return false;
	}
	public static bool GetRightZBumperUp(int player, bool overridePause=false)
	{
		if(!pause || overridePause)
		{
			if(player >= 0 && player <= 9 && players[player] != null && players[player].Check())
			{
				if(players[player].isGamePad)
				{
					return WiiUInput.GetGamePad().GetButtonUp(WiiUGamePadButton.ZR);
				}
				else if(players[player].isClassic)
				{
					return WiiUInput.GetClassic(players[player].channel).GetButtonUp(WiiUButton.ClassicZR);
				}
				else if(players[player].isPro)
				{
					return WiiUInput.GetProController(players[player].channel).GetButtonUp(WiiUProControllerButton.ZR);
				}
			}
			return false;
		}
		return false;
	}
	
	/// <summary>
	/// Menu confirm is A on the gamepad, classic and pro controllers, 2 on the remote and Z on the
	/// nunchuk, so it shares buttons with jump on every device.
	/// </summary>
	public static bool GetMenuNext(int player, bool overridePause=false)
	{
		if(!pause || overridePause)
		{
			if(player >= 0 && player <= 9 && players[player] != null && players[player].Check())
			{
				if(players[player].isGamePad)
				{
					return WiiUInput.GetGamePad().GetButton(WiiUGamePadButton.A);
				}
				else if(players[player].isRemote)
				{
					return WiiUInput.GetRemote(players[player].channel).GetButton(WiiUButton.Two);
				}
				else if(players[player].isClassic)
				{
					return WiiUInput.GetClassic(players[player].channel).GetButton(WiiUButton.ClassicA);
				}
				else if(players[player].isPro)
				{
					return WiiUInput.GetProController(players[player].channel).GetButton(WiiUProControllerButton.A);
				}
				else if(players[player].isNunchuk)
				{
					// Z is read from the remote sharing the nunchuk's channel.
					return WiiUInput.GetRemote(players[player].channel).GetButton(WiiUButton.Z);
				}
			}
			return false;
		}
		return false;
	}
	
	public static bool GetMenuNextDown(int player, bool overridePause=false)
	{
		if(!pause || overridePause)
		{
			if(player >= 0 && player <= 9 && players[player] != null && players[player].Check())
			{
				if(players[player].isGamePad)
				{
					return WiiUInput.GetGamePad().GetButtonDown(WiiUGamePadButton.A);
				}
				else if(players[player].isRemote)
				{
					return WiiUInput.GetRemote(players[player].channel).GetButtonDown(WiiUButton.Two);
				}
				else if(players[player].isClassic)
				{
					return WiiUInput.GetClassic(players[player].channel).GetButtonDown(WiiUButton.ClassicA);
				}
				else if(players[player].isPro)
				{
					return WiiUInput.GetProController(players[player].channel).GetButtonDown(WiiUProControllerButton.A);
				}
				else if(players[player].isNunchuk)
				{
					return WiiUInput.GetRemote(players[player].channel).GetButtonDown(WiiUButton.Z);
				}
			}
			return false;
		}
		return false;
	}
	public static bool GetMenuNextUp(int player, bool overridePause=false)
	{
		if(!pause || overridePause)
		{
			if(player >= 0 && player <= 9 && players[player] != null && players[player].Check())
			{
				if(players[player].isGamePad)
				{
					return WiiUInput.GetGamePad().GetButtonUp(WiiUGamePadButton.A);
				}
				else if(players[player].isRemote)
				{
					return WiiUInput.GetRemote(players[player].channel).GetButtonUp(WiiUButton.Two);
				}
				else if(players[player].isClassic)
				{
					return WiiUInput.GetClassic(players[player].channel).GetButtonUp(WiiUButton.ClassicA);
				}
				else if(players[player].isPro)
				{
					return WiiUInput.GetProController(players[player].channel).GetButtonUp(WiiUProControllerButton.A);
				}
				else if(players[player].isNunchuk)
				{
					return WiiUInput.GetRemote(players[player].channel).GetButtonUp(WiiUButton.Z);
				}
			}
			return false;
		}
		return false;
	}
	
	/// <summary>
	/// Menu back is B on the pads, 1 on the remote and C on the nunchuk. On the pads B is also a
	/// jump button, so pressing B reports both jump and back.
	/// </summary>
	public static bool GetMenuBack(int player, bool overridePause=false)
	{
		if(!pause || overridePause)
		{
			if(player >= 0 && player <= 9 && players[player] != null && players[player].Check())
			{
				if(players[player].isGamePad)
				{
					return WiiUInput.GetGamePad().GetButton(WiiUGamePadButton.B);
				}
				else if(players[player].isRemote)
				{
					return WiiUInput.GetRemote(players[player].channel).GetButton(WiiUButton.One);
				}
				else if(players[player].isClassic)
				{
					return WiiUInput.GetClassic(players[player].channel).GetButton(WiiUButton.ClassicB);
				}
				else if(players[player].isPro)
				{
					return WiiUInput.GetProController(players[player].channel).GetButton(WiiUProControllerButton.B);
				}
				else if(players[player].isNunchuk)
				{
					return WiiUInput.GetRemote(players[player].channel).GetButton(WiiUButton.C);
				}
			}
			return false;
		}
		return false;
	}
	/// <summary>
	/// Back pressed this frame. GetBack uses it to find which slot pressed back first.
	/// </summary>
	public static bool GetMenuBackDown(int player, bool overridePause=false)
	{
		if(!pause || overridePause)
		{
			if(player >= 0 && player <= 9 && players[player] != null && players[player].Check())
			{
				if(players[player].isGamePad)
				{
					return WiiUInput.GetGamePad().GetButtonDown(WiiUGamePadButton.B);
				}
				else if(players[player].isRemote)
				{
					return WiiUInput.GetRemote(players[player].channel).GetButtonDown(WiiUButton.One);
				}
				else if(players[player].isClassic)
				{
					return WiiUInput.GetClassic(players[player].channel).GetButtonDown(WiiUButton.ClassicB);
				}
				else if(players[player].isPro)
				{
					return WiiUInput.GetProController(players[player].channel).GetButtonDown(WiiUProControllerButton.B);
				}
				else if(players[player].isNunchuk)
				{
					return WiiUInput.GetRemote(players[player].channel).GetButtonDown(WiiUButton.C);
				}
			}
			return false;
		}
		return false;
	}
	/// <summary>
	/// Back released this frame, with the same mapping as GetMenuBack.
	/// </summary>
	public static bool GetMenuBackUp(int player, bool overridePause=false)
	{
		if(!pause || overridePause)
		{
			if(player >= 0 && player <= 9 && players[player] != null && players[player].Check())
			{
				if(players[player].isGamePad)
				{
					return WiiUInput.GetGamePad().GetButtonUp(WiiUGamePadButton.B);
				}
				else if(players[player].isRemote)
				{
					return WiiUInput.GetRemote(players[player].channel).GetButtonUp(WiiUButton.One);
				}
				else if(players[player].isClassic)
				{
					return WiiUInput.GetClassic(players[player].channel).GetButtonUp(WiiUButton.ClassicB);
				}
				else if(players[player].isPro)
				{
					return WiiUInput.GetProController(players[player].channel).GetButtonUp(WiiUProControllerButton.B);
				}
				else if(players[player].isNunchuk)
				{
					return WiiUInput.GetRemote(players[player].channel).GetButtonUp(WiiUButton.C);
				}
			}
			return false;
		}
		return false;
	}
	
	/// <summary>
	/// Only plus, minus and the face buttons count. The d-pad, the sticks and the shoulder buttons
	/// never make this true.
	/// </summary>
	public static bool GetAny(int player, bool overridePause=false)
	{
		if(!pause || overridePause)
		{
			if(player >= 0 && player <= 9 && players[player] != null && players[player].Check())
			{
				if(players[player].isGamePad)
				{
					WiiUGamePad gamePad = WiiUInput.GetGamePad();
					// Gamepad touches are not included here, although Join treats a touch as
					// input.
					return gamePad.GetButton(WiiUGamePadButton.Plus)
						|| gamePad.GetButton(WiiUGamePadButton.Minus)
						|| gamePad.GetButton(WiiUGamePadButton.A)
						|| gamePad.GetButton(WiiUGamePadButton.B)
						|| gamePad.GetButton(WiiUGamePadButton.Y)
						|| gamePad.GetButton(WiiUGamePadButton.X);
				}
				else if(players[player].isRemote)
				{
					WiiURemote remote = WiiUInput.GetRemote(players[player].channel);
					return remote.GetButton(WiiUButton.Plus)
						|| remote.GetButton(WiiUButton.Minus)
						|| remote.GetButton(WiiUButton.A)
						|| remote.GetButton(WiiUButton.B)
						|| remote.GetButton(WiiUButton.One)
						|| remote.GetButton(WiiUButton.Two);
				}
				else if(players[player].isClassic)
				{
					WiiUClassic classic = WiiUInput.GetClassic(players[player].channel);
					return classic.GetButton(WiiUButton.ClassicPlus)
						|| classic.GetButton(WiiUButton.ClassicMinus)
						|| classic.GetButton(WiiUButton.ClassicB)
						|| classic.GetButton(WiiUButton.ClassicA)
						|| classic.GetButton(WiiUButton.ClassicY)
						|| classic.GetButton(WiiUButton.ClassicX);
				}
				else if(players[player].isPro)
				{
					WiiUProController pro = WiiUInput.GetProController(players[player].channel);
					return pro.GetButton(WiiUProControllerButton.Plus)
						|| pro.GetButton(WiiUProControllerButton.Minus)
						|| pro.GetButton(WiiUProControllerButton.B)
						|| pro.GetButton(WiiUProControllerButton.A)
						|| pro.GetButton(WiiUProControllerButton.Y)
						|| pro.GetButton(WiiUProControllerButton.X);
				}
				else if(players[player].isNunchuk)
				{
					WiiURemote remote = WiiUInput.GetRemote(players[player].channel);
					// A nunchuk slot counts only Z and C, both read from its remote.
					return remote.GetButton(WiiUButton.Z)
						|| remote.GetButton(WiiUButton.C);
				}
			}
			return false;
		}
		return false;
	}
	/// <summary>
	/// Any of the same buttons pressed this frame. The parameterless GetAnyDown below is built from
	/// it.
	/// </summary>
	public static bool GetAnyDown(int player, bool overridePause=false)
	{
		if(!pause || overridePause)
		{
			if(player >= 0 && player <= 9 && players[player] != null && players[player].Check())
			{
				if(players[player].isGamePad)
				{
					WiiUGamePad gamePad = WiiUInput.GetGamePad();
					return gamePad.GetButtonDown(WiiUGamePadButton.Plus)
						|| gamePad.GetButtonDown(WiiUGamePadButton.Minus)
						|| gamePad.GetButtonDown(WiiUGamePadButton.A)
						|| gamePad.GetButtonDown(WiiUGamePadButton.B)
						|| gamePad.GetButtonDown(WiiUGamePadButton.Y)
						|| gamePad.GetButtonDown(WiiUGamePadButton.X);
				}
				else if(players[player].isRemote)
				{
					WiiURemote remote = WiiUInput.GetRemote(players[player].channel);
					return remote.GetButtonDown(WiiUButton.Plus)
						|| remote.GetButtonDown(WiiUButton.Minus)
						|| remote.GetButtonDown(WiiUButton.A)
						|| remote.GetButtonDown(WiiUButton.B)
						|| remote.GetButtonDown(WiiUButton.One)
						|| remote.GetButtonDown(WiiUButton.Two);
				}
				else if(players[player].isClassic)
				{
					WiiUClassic classic = WiiUInput.GetClassic(players[player].channel);
					return classic.GetButtonDown(WiiUButton.ClassicPlus)
						|| classic.GetButtonDown(WiiUButton.ClassicMinus)
						|| classic.GetButtonDown(WiiUButton.ClassicB)
						|| classic.GetButtonDown(WiiUButton.ClassicA)
						|| classic.GetButtonDown(WiiUButton.ClassicY)
						|| classic.GetButtonDown(WiiUButton.ClassicX);
				}
				else if(players[player].isPro)
				{
					WiiUProController pro = WiiUInput.GetProController(players[player].channel);
					return pro.GetButtonDown(WiiUProControllerButton.Plus)
						|| pro.GetButtonDown(WiiUProControllerButton.Minus)
						|| pro.GetButtonDown(WiiUProControllerButton.B)
						|| pro.GetButtonDown(WiiUProControllerButton.A)
						|| pro.GetButtonDown(WiiUProControllerButton.Y)
						|| pro.GetButtonDown(WiiUProControllerButton.X);
				}
				else if(players[player].isNunchuk)
				{
					WiiURemote remote = WiiUInput.GetRemote(players[player].channel);
					return remote.GetButtonDown(WiiUButton.Z)
						|| remote.GetButtonDown(WiiUButton.C);
				}
			}
			return false;
		}
		return false;
	}
	/// <summary>
	/// Any of the same buttons released this frame.
	/// </summary>
	public static bool GetAnyUp(int player, bool overridePause=false)
	{
		if(!pause || overridePause)
		{
			if(player >= 0 && player <= 9 && players[player] != null && players[player].Check())
			{
				if(players[player].isGamePad)
				{
					WiiUGamePad gamePad = WiiUInput.GetGamePad();
					return gamePad.GetButtonUp(WiiUGamePadButton.Plus)
						|| gamePad.GetButtonUp(WiiUGamePadButton.Minus)
						|| gamePad.GetButtonUp(WiiUGamePadButton.A)
						|| gamePad.GetButtonUp(WiiUGamePadButton.B)
						|| gamePad.GetButtonUp(WiiUGamePadButton.Y)
						|| gamePad.GetButtonUp(WiiUGamePadButton.X);
				}
				else if(players[player].isRemote)
				{
					WiiURemote remote = WiiUInput.GetRemote(players[player].channel);
					return remote.GetButtonUp(WiiUButton.Plus)
						|| remote.GetButtonUp(WiiUButton.Minus)
						|| remote.GetButtonUp(WiiUButton.A)
						|| remote.GetButtonUp(WiiUButton.B)
						|| remote.GetButtonUp(WiiUButton.One)
						|| remote.GetButtonUp(WiiUButton.Two);
				}
				else if(players[player].isClassic)
				{
					WiiUClassic classic = WiiUInput.GetClassic(players[player].channel);
					return classic.GetButtonUp(WiiUButton.ClassicPlus)
						|| classic.GetButtonUp(WiiUButton.ClassicMinus)
						|| classic.GetButtonUp(WiiUButton.ClassicB)
						|| classic.GetButtonUp(WiiUButton.ClassicA)
						|| classic.GetButtonUp(WiiUButton.ClassicY)
						|| classic.GetButtonUp(WiiUButton.ClassicX);
				}
				else if(players[player].isPro)
				{
					WiiUProController pro = WiiUInput.GetProController(players[player].channel);
					return pro.GetButtonUp(WiiUProControllerButton.Plus)
						|| pro.GetButtonUp(WiiUProControllerButton.Minus)
						|| pro.GetButtonUp(WiiUProControllerButton.B)
						|| pro.GetButtonUp(WiiUProControllerButton.A)
						|| pro.GetButtonUp(WiiUProControllerButton.Y)
						|| pro.GetButtonUp(WiiUProControllerButton.X);
				}
				else if(players[player].isNunchuk)
				{
					WiiURemote remote = WiiUInput.GetRemote(players[player].channel);
					return remote.GetButtonUp(WiiUButton.Z)
						|| remote.GetButtonUp(WiiUButton.C);
				}
			}
			return false;
		}
		return false;
	}
	
	/// <summary>
	/// Adds every slot's horizontal value and then clamps the sum. Players pushing opposite ways
	/// cancel out: slot 0 at 1 and slot 1 at -1 give 0. Two players at 0.7 give 1.4, which is
	/// clamped to 1.
	/// </summary>
	public static float GetHorizontal(bool overridePause=false)
	{
		if(pause && !overridePause)
			return 0;
		
		float move = 0;
		for(int i = 0; i < 9; i++)
		{
			move += GetHorizontal(i, overridePause);
		}
		// Each slot's value is already clamped, except unclamped nunchuk sticks, but the sum of
		// nine can still go past ±1. That is why this second clamp is applied.
		return Mathf.Clamp(move, -1, 1);
	}
	/// <summary>
	/// Vertical counterpart of the summed horizontal, with the same cancellation and clamping.
	/// </summary>
	public static float GetVertical(bool overridePause=false)
	{
		if(pause && !overridePause)
			return 0;
		
		float move = 0;
		for(int i = 0; i < 9; i++)
		{
			move += GetVertical(i, overridePause);
		}
		return Mathf.Clamp(move, -1, 1);
	}
	
	/// <summary>
	/// True if any slot is holding jump. There is no pause check at the top, but every per-player
	/// call returns false while paused, so the result is the same.
	/// </summary>
	public static bool GetJump(bool overridePause=false)
	{
		bool input = false;
		for(int i = 0; i < 9; i++)
		{
			// Because of short-circuiting, later slots are not queried once one slot reports true.
			// The loop runs through slot 8.
			input = input || GetJump(i, overridePause);
		}
		return input;
	}	
	/// <summary>
	/// True if any slot pressed jump this frame. The early return saves nine per-player calls while
	/// paused.
	/// </summary>
	public static bool GetJumpDown(bool overridePause=false)
	{
		if(pause && !overridePause)
			return false;
		
		bool input = false;
		for(int i = 0; i < 9; i++)
		{
			input = input || GetJumpDown(i, overridePause);
		}
		return input;
	}	
	/// <summary>
	/// True if any slot released jump this frame.
	/// </summary>
	public static bool GetJumpUp(bool overridePause=false)
	{
		if(pause && !overridePause)
			return false;
		
		bool input = false;
		for(int i = 0; i < 9; i++)
		{
			input = input || GetJumpUp(i, overridePause);
		}
		return input;
	}
	
	/// <summary>
	/// True if any slot is holding punch.
	/// </summary>
	public static bool GetPunch(bool overridePause=false)
	{
		if(pause && !overridePause)
			return false;
		
		bool input = false;
		for(int i = 0; i < 9; i++)
		{
			input = input || GetPunch(i, overridePause);
		}
		return input;
	}
	/// <summary>
	/// True if any slot pressed punch this frame.
	/// </summary>
	public static bool GetPunchDown(bool overridePause=false)
	{
		if(pause && !overridePause)
			return false;
		
		bool input = false;
		for(int i = 0; i < 9; i++)
		{
			input = input || GetPunchDown(i, overridePause);
		}
		return input;
	}
	/// <summary>
	/// True if any slot released punch this frame.
	/// </summary>
	public static bool GetPunchUp(bool overridePause=false)
	{
		if(pause && !overridePause)
			return false;
		
		bool input = false;
		for(int i = 0; i < 9; i++)
		{
			input = input || GetPunchUp(i, overridePause);
		}
		return input;
	}
	
	/// <summary>
	/// True if any slot is holding boost. Nunchuk slots never contribute.
	/// </summary>
	public static bool GetBoost(bool overridePause=false)
	{
		if(pause && !overridePause)
			return false;
		
		bool input = false;
		for(int i = 0; i < 9; i++)
		{
			input = input || GetBoost(i, overridePause);
		}
		return input;
	}
	/// <summary>
	/// True if any slot pressed boost this frame.
	/// </summary>
	public static bool GetBoostDown(bool overridePause=false)
	{
		if(pause && !overridePause)
			return false;
		
		bool input = false;
		for(int i = 0; i < 9; i++)
		{
			input = input || GetBoostDown(i, overridePause);
		}
		return input;
	}
	/// <summary>
	/// True if any slot released boost this frame.
	/// </summary>
	public static bool GetBoostUp(bool overridePause=false)
	{
		if(pause && !overridePause)
			return false;
		
		bool input = false;
		for(int i = 0; i < 9; i++)
		{
			input = input || GetBoostUp(i, overridePause);
		}
		return input;
	}
	
	/// <summary>
	/// True if any slot is taunting. Short-circuiting means nunchuk slots after the first true slot
	/// do not get their shake average updated this call.
	/// </summary>
	public static bool GetTaunt(bool overridePause=false)
	{
		if(pause && !overridePause)
			return false;
		
		bool input = false;
		for(int i = 0; i < 9; i++)
		{
			input = input || GetTaunt(i, overridePause);
		}
		return input;
	}	
	/// <summary>
	/// True if any slot pressed taunt this frame. The same short-circuit effect on shake averages
	/// applies.
	/// </summary>
	public static bool GetTauntDown(bool overridePause=false)
	{
		if(pause && !overridePause)
			return false;
		
		bool input = false;
		for(int i = 0; i < 9; i++)
		{
			input = input || GetTauntDown(i, overridePause);
		}
		return input;
	}	
	/// <summary>
	/// True if any slot released taunt this frame. A nunchuk slot reports its shake level here too.
	/// </summary>
	public static bool GetTauntUp(bool overridePause=false)
	{
		if(pause && !overridePause)
			return false;
		
		bool input = false;
		for(int i = 0; i < 9; i++)
		{
			input = input || GetTauntUp(i, overridePause);
		}
		return input;
	}
	
	/// <summary>
	/// True if any slot is holding plus. GetPause is the variant that also says which slot it was.
	/// </summary>
	public static bool GetStart(bool overridePause=false)
	{
		if(pause && !overridePause)
			return false;
		
		bool input = false;
		for(int i = 0; i < 9; i++)
		{
			input = input || GetStart(i, overridePause);
		}
		return input;
	}
	/// <summary>
	/// True if any slot pressed plus this frame.
	/// </summary>
	public static bool GetStartDown(bool overridePause=false)
	{
		if(pause && !overridePause)
			return false;
		
		bool input = false;
		for(int i = 0; i < 9; i++)
		{
			input = input || GetStartDown(i, overridePause);
		}
		return input;
	}
	/// <summary>
	/// True if any slot released plus this frame.
	/// </summary>
	public static bool GetStartUp(bool overridePause=false)
	{
		if(pause && !overridePause)
			return false;
		
		bool input = false;
		for(int i = 0; i < 9; i++)
		{
			input = input || GetStartUp(i, overridePause);
		}
		return input;
	}
	
	/// <summary>
	/// True if any slot is holding its confirm button.
	/// </summary>
	public static bool GetMenuNext(bool overridePause=false)
	{
		if(pause && !overridePause)
			return false;
		
		bool input = false;
		for(int i = 0; i < 9; i++)
		{
			input = input || GetMenuNext(i, overridePause);
		}
		return input;
	}
	/// <summary>
	/// True if any slot pressed confirm this frame. Each frame's press edge reports once, so a menu
	/// polling this advances one step per press.
	/// </summary>
	public static bool GetMenuNextDown(bool overridePause=false)
	{
		if(pause && !overridePause)
			return false;
		
		bool input = false;
		for(int i = 0; i < 9; i++)
		{
			input = input || GetMenuNextDown(i, overridePause);
		}
		return input;
	}
	/// <summary>
	/// True if any slot released confirm this frame.
	/// </summary>
	public static bool GetMenuNextUp(bool overridePause=false)
	{
		if(pause && !overridePause)
			return false;
		
		bool input = false;
		for(int i = 0; i < 9; i++)
		{
			input = input || GetMenuNextUp(i, overridePause);
		}
		return input;
	}
	
	/// <summary>
	/// True if any slot is holding its back button.
	/// </summary>
	public static bool GetMenuBack(bool overridePause=false)
	{
		if(pause && !overridePause)
			return false;
		
		bool input = false;
		for(int i = 0; i < 9; i++)
		{
			input = input || GetMenuBack(i, overridePause);
		}
		return input;
	}	
	/// <summary>
	/// True if any slot pressed back this frame. GetBack is the variant that also returns the slot.
	/// </summary>
	public static bool GetMenuBackDown(bool overridePause=false)
	{
		if(pause && !overridePause)
			return false;
		
		bool input = false;
		for(int i = 0; i < 9; i++)
		{
			input = input || GetMenuBackDown(i, overridePause);
		}
		return input;
	}	
	/// <summary>
	/// True if any slot released back this frame.
	/// </summary>
	public static bool GetMenuBackUp(bool overridePause=false)
	{
		if(pause && !overridePause)
			return false;
		
		bool input = false;
		for(int i = 0; i < 9; i++)
		{
			input = input || GetMenuBackUp(i, overridePause);
		}
		return input;
	}
	
	/// <summary>
	/// True if any slot pressed one of the buttons GetAnyDown covers this frame.
	/// </summary>
	public static bool GetAnyDown(bool overridePause=false)
	{
		if(pause && !overridePause)
			return false;
		
		bool input = false;
		for(int i = 0; i < 9; i++)
		{
			input = input || GetAnyDown(i, overridePause);
		}
		return input;
	}
	
	/// <summary>
	/// Counts touches only while a gamepad is reachable and a scene object named "_PadCamera"
	/// exists. It does not check whether the gamepad has joined a slot.
	/// </summary>
	public static bool GetTouching(bool overridePause=false)
	{
		if(pause && !overridePause)
			return false;
		
		// GameObject.Find searches the scene on every call, and the object's presence is the only
		// test applied to it.
		if(WiiUInput.GetGamePad() != null && GameObject.Find("_PadCamera"))
		{
			return Input.touchCount > 0;
		}
		return false;
	}
	
	/// <summary>
	/// Returns the first touch as a world position seen through the "_PadCamera" object's camera,
	/// with z forced to -10. The same (0, 0, -10) is returned when paused, when nothing is touched,
	/// or when the gamepad or camera is missing.
	/// </summary>
	public static Vector3 GetTouchPos(bool overridePause=false)
	{
		// A real touch at the world origin also comes back as (0, 0, -10), so callers cannot tell
		// it apart from no touch by position alone. GetTouching can be checked for that.
		if(pause && !overridePause)
			return new Vector3(0, 0, -10);
		
		GameObject padCam = GameObject.Find("_PadCamera");
		WiiUGamePad gamePad = WiiUInput.GetGamePad();
		if(gamePad != null && padCam != null)
		{
			if(Input.touchCount > 0) 
			{
				// The touch y is flipped against WiiUCore.GetScreenHeight(1) before conversion.
				// For example, on a 480-pixel-high screen a touch at y 100 is passed to
				// ScreenToWorldPoint as 380. The z of 0 is the depth given to the conversion, and
				// the returned z is replaced afterwards.
				Vector3 result = padCam.camera.ScreenToWorldPoint(new Vector3(Input.touches[0].position.x, WiiUCore.GetScreenHeight(1) - Input.touches[0].position.y, 0));
				return new Vector3(result.x, result.y, -10);
			}
		}
		return new Vector3(0, 0, -10);
	}
	
	/// <summary>
	/// Returns the lowest slot that pressed plus this frame, or -1. When two players press in the
	/// same frame, the lower slot number wins.
	/// </summary>
	public static int GetPause(bool overridePause=false)
	{
		if(pause && !overridePause)
			return -1;
		
		for(int i = 0; i < 9; i++)
		{
			// Passing overridePause through lets a paused game still detect the press that ends
			// the pause, when the caller asks for it.
			if(GetStartDown(i, overridePause))
				return i;
		}
		return -1;
	}
	
	/// <summary>
	/// Returns the lowest slot that pressed back this frame, or -1, with the same tie rule as
	/// GetPause.
	/// </summary>
	public static int GetBack(bool overridePause=false)
	{
		if(pause && !overridePause)
			return -1;
		
		for(int i = 0; i < 9; i++)
		{
			if(GetMenuBackDown(i, overridePause))
				return i;
		}
		return -1;
	}
	
	/// <summary>
	/// Only nunchuk slots can shake, and every other device type returns false. There is no pause
	/// check here, so the shake test depends only on the callers' gates.
	/// </summary>
	public static bool GetShake(int player)
	{
		if(player >= 0 && player <= 9 && players[player] != null && players[player].Check())
		{
			if(players[player].isGamePad)
				return false;
			else if(players[player].isRemote)
				return false;
			else if(players[player].isClassic)
				return false;
			else if(players[player].isPro)
				return false;
			else if(players[player].isNunchuk)
			{
				WiiUNunchuk nunchuk = WiiUInput.GetNunchuk(players[player].channel);
				
				// An exponential moving average that keeps nine tenths of the old value and adds
				// one tenth of the new reading each call. Starting from 0 with a steady reading of
				// 3, it goes 0.3, then 0.57, then 0.813, and first passes 2.5 on the eighteenth
				// call. A steady reading at or below 2.5 never passes the threshold, however long
				// it lasts.
				nunchukShake[player] = ((nunchukShake[player] * 9) + nunchuk.accelerationValue) / 10;
				
				// Once shaking stops, the average decays by a tenth per call. The result can stay
				// true for several calls after the motion ends.
				return nunchukShake[player] > 2.5f;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Starts the motor for gamepad, remote and pro slots and returns true when a command was sent.
	/// It returns false for classic and nunchuk slots, for empty or unreachable slots, and whenever
	/// WiiUInput.motorEnabled is off. It ignores the pause flag.
	/// </summary>
	public static bool Rumble(int player, int length=2)
	{
		if(WiiUInput.motorEnabled == true && player >= 0 && player <= 9 && players[player] != null && players[player].Check())
		{
			if(players[player].isGamePad)
			{
				// The pattern has 15 bytes. The count sent with it is min(15, length) times 8, so
				// the default length of 2 sends 16, and any length above 15 sends 120.
				byte[] motor = new byte[] {0xFF,0xFF,0xFF,0xFF,0xFF,0xFF,0xFF,0xFF,
					0xFF,0xFF,0xFF,0xFF,0xFF,0xFF,0xFF};
				
				WiiUGamePadState gamePadState = WiiUInput.GamePadState(0);
				// The gamepad is addressed through GamePadState(0), whatever channel the slot
				// holds.
				gamePadState.ControlMotor(motor, Mathf.FloorToInt(Mathf.Min(motor.Length, length)) * 8);
				return true;
			}
			else if(players[player].isRemote)
			{
				byte[] motor = new byte[] {0xFF,0xFF,0xFF,0xFF,0xFF,0xFF,0xFF,0xFF,
					0xFF,0xFF,0xFF,0xFF,0xFF,0xFF,0xFF};
				// Remote and pro slots both go through PlayRumbleMotor on the slot's channel, with
				// the same pattern and count as the gamepad.
				WiiUInput.PlayRumbleMotor(players[player].channel, motor, Mathf.FloorToInt(Mathf.Min(motor.Length, length)) * 8);
				return true;
			}
			else if(players[player].isPro)
			{
				byte[] motor = new byte[] {0xFF,0xFF,0xFF,0xFF,0xFF,0xFF,0xFF,0xFF,
					0xFF,0xFF,0xFF,0xFF,0xFF,0xFF,0xFF};
				WiiUInput.PlayRumbleMotor(players[player].channel, motor, Mathf.FloorToInt(Mathf.Min(motor.Length, length)) * 8);
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Turns a held button into 1 or 0, so the axis methods can subtract opposite directions. Right
	/// held and Left free gives 1 - 0 = 1, and both held gives 0.
	/// </summary>
	static int BoolToInt(bool tempBool)
	{
		return tempBool ? 1 : 0;
	}
}
