// Plain stand-in for the console's controller helper (OuyaInput and its enums) and the InputHandlerPattern
// component: no devices are read. The pads' state is set by the start and by the tests through
// OuyaInput.SetButton / SetAxis / SetConnected / ResetPads; the game reads it through the calls it already makes.
// Button edges (GetButtonDown / GetButtonUp) are per frame: the state latched in this frame (UnityEngine.Time.frameCount)
// against the state latched in the last frame that read the pads, as the game reads the pads from several places a frame.
using System.Collections.Generic;
using UnityEngine;

// The menu keeps `none` out of its list of players, and it is the default of an unset player field.
public enum OuyaPlayer
{
	none = 0,
	player1 = 1,
	player2 = 2,
	player3 = 3,
	player4 = 4,
}

// Every spelling the game uses. Spellings of one physical button are separate names (so a switch can list one of
// them) that read the same button: UP = DpadUp = DPadUp, DOWN = DpadDown = DPadDown, DpadLeft = DPAD_LEFT,
// DpadRight = DPAD_RIGHT, O = BUTTON_O, A = BUTTON_A.
public enum OuyaButton
{
	O,
	U,
	Y,
	A,
	L1,
	L3,
	R1,
	R3,
	RT,
	MENU,
	SELECT,
	UP,
	DOWN,
	DpadLeft,
	DpadRight,
	DpadUp,
	DpadDown,
	DPadUp,
	DPadDown,
	DPAD_LEFT,
	DPAD_RIGHT,
	BUTTON_O,
	BUTTON_A,
}

// LS_X = X and LS_Y = Y read the left stick (up and right are positive); Z is a separate axis.
public enum OuyaAxis
{
	LS_X,
	LS_Y,
	X,
	Y,
	Z,
}

public enum DeadzoneType
{
	AXIAL,
	RADIAL,
}

public enum OuyaMapType
{
	UNKNOWN,
	OUYA_CONTROLLER,
	MICROSOFT_XBOX360,
}

public static class OuyaInput
{
	// The name a pad gets when it is connected without one.
	public const string defaultControllerName = "OUYA Game Controller";

	const int PlayerCount = 5;		// none and player1..player4
	const int PhysicalCount = 15;		// O U Y A L1 L3 R1 R3 RT MENU SELECT up down left right
	const int AxisCount = 3;			// left stick x, left stick y, z

	static bool[,] s_Live = new bool[PlayerCount, PhysicalCount];
	static bool[,] s_Now = new bool[PlayerCount, PhysicalCount];
	static bool[,] s_Before = new bool[PlayerCount, PhysicalCount];
	static float[,] s_Axes = new float[PlayerCount, AxisCount];
	static bool[] s_Connected = new bool[PlayerCount];
	static bool[] s_Lost = new bool[PlayerCount];
	static string[] s_Names = new string[PlayerCount];
	static int s_LatchedFrame = int.MinValue;

	static DeadzoneType s_DeadzoneType = DeadzoneType.RADIAL;
	static float s_Deadzone = 0.25f;
	static float s_TriggerThreshold = 0.1f;
	static bool s_ContinuousScanning = true;

	static OuyaInput()
	{
		ResetPads();
	}

	#region Start and test hooks

	// Back to the first state: only player1's pad is connected, nothing held, sticks centred.
	public static void ResetPads()
	{
		System.Array.Clear(s_Live, 0, s_Live.Length);
		System.Array.Clear(s_Now, 0, s_Now.Length);
		System.Array.Clear(s_Before, 0, s_Before.Length);
		System.Array.Clear(s_Axes, 0, s_Axes.Length);
		System.Array.Clear(s_Connected, 0, s_Connected.Length);
		System.Array.Clear(s_Lost, 0, s_Lost.Length);
		System.Array.Clear(s_Names, 0, s_Names.Length);
		s_LatchedFrame = int.MinValue;
		SetConnected(OuyaPlayer.player1, true);
	}

	// Holds (down = true) or releases a button on a player's pad; the game sees it from its next frame. A pad that is
	// not connected gets connected.
	public static void SetButton(OuyaPlayer player, OuyaButton button, bool down)
	{
		if (player == OuyaPlayer.none) return;
		if (!s_Connected[(int)player]) SetConnected(player, true);
		s_Live[(int)player, PhysicalButton(button)] = down;
	}

	// Moves a stick axis of a player's pad, -1..1 (up and right are positive). A pad that is not connected gets
	// connected.
	public static void SetAxis(OuyaPlayer player, OuyaAxis axis, float value)
	{
		if (player == OuyaPlayer.none) return;
		if (!s_Connected[(int)player]) SetConnected(player, true);
		s_Axes[(int)player, AxisIndex(axis)] = Mathf.Clamp(value, -1f, 1f);
	}

	// Plugs in or pulls out a player's pad. A pad pulled out after being connected counts as lost (GetControllerConnection
	// answers false) until it is connected again. name: the controller's name (a name holding "MICROSOFT" is an Xbox
	// pad); null keeps the one it has, or the default.
	public static void SetConnected(OuyaPlayer player, bool connected, string name = null)
	{
		if (player == OuyaPlayer.none) return;
		int p = (int)player;
		if (name != null) s_Names[p] = name;
		else if (s_Names[p] == null) s_Names[p] = defaultControllerName;
		if (!connected && s_Connected[p]) s_Lost[p] = true;
		if (connected) s_Lost[p] = false;
		s_Connected[p] = connected;
		if (!connected)
		{
			for (int b = 0; b < PhysicalCount; b++) s_Live[p, b] = false;
			for (int a = 0; a < AxisCount; a++) s_Axes[p, a] = 0f;
		}
	}

	#endregion

	#region Called by the game

	public static void SetContinuousScanning(bool continuousScanning)
	{
		s_ContinuousScanning = continuousScanning;
	}

	public static void SetDeadzone(DeadzoneType deadzoneType, float deadzone)
	{
		s_DeadzoneType = deadzoneType;
		s_Deadzone = deadzone;
	}

	public static void SetTriggerThreshold(float threshold)
	{
		s_TriggerThreshold = threshold;
	}

	// Nothing to reset: the pads' state belongs to the start and the tests.
	public static void ResetInput()
	{
	}

	public static void UpdateControllers()
	{
		Latch();
	}

	// Reads the pads for this frame and answers how many are connected.
	public static int UpdateControllersNew()
	{
		Latch();
		return playerControllersActive;
	}

	public static int playerControllersActive
	{
		get
		{
			int count = 0;
			for (int p = 1; p < PlayerCount; p++) if (s_Connected[p]) count++;
			return count;
		}
	}

	// False while a pad that was connected has been pulled out.
	public static bool GetControllerConnection()
	{
		for (int p = 1; p < PlayerCount; p++) if (s_Lost[p]) return false;
		return true;
	}

	// The pad's name; empty when no pad is connected for the player.
	public static string GetControllerName(OuyaPlayer player)
	{
		int p = (int)player;
		return p > 0 && p < PlayerCount && s_Connected[p] ? s_Names[p] : string.Empty;
	}

	public static OuyaMapType GetControllerType(OuyaPlayer player)
	{
		string name = GetControllerName(player);
		if (name.Length == 0) return OuyaMapType.UNKNOWN;
		return name.ToUpperInvariant().Contains("MICROSOFT") ? OuyaMapType.MICROSOFT_XBOX360 : OuyaMapType.OUYA_CONTROLLER;
	}

	public static bool GetButton(OuyaButton button, OuyaPlayer player)
	{
		if (!IsPlayer(player)) return false;
		Latch();
		return s_Now[(int)player, PhysicalButton(button)];
	}

	public static bool GetButtonDown(OuyaButton button, OuyaPlayer player)
	{
		if (!IsPlayer(player)) return false;
		Latch();
		int b = PhysicalButton(button);
		return s_Now[(int)player, b] && !s_Before[(int)player, b];
	}

	public static bool GetButtonUp(OuyaButton button, OuyaPlayer player)
	{
		if (!IsPlayer(player)) return false;
		Latch();
		int b = PhysicalButton(button);
		return !s_Now[(int)player, b] && s_Before[(int)player, b];
	}

	// -1..1 after the dead zone (set by SetDeadzone): inside it the axis reads exactly 0, outside it the value is as set.
	public static float GetAxis(OuyaAxis axis, OuyaPlayer player)
	{
		if (!IsPlayer(player) || !s_Connected[(int)player]) return 0f;
		int p = (int)player;
		int a = AxisIndex(axis);
		float value = s_Axes[p, a];
		if (a < 2 && s_DeadzoneType == DeadzoneType.RADIAL)
		{
			float x = s_Axes[p, 0];
			float y = s_Axes[p, 1];
			return x * x + y * y < s_Deadzone * s_Deadzone ? 0f : value;
		}
		return Mathf.Abs(value) < s_Deadzone ? 0f : value;
	}

	#endregion

	// The first read of a frame takes the pads' state for the whole frame; the state taken before becomes the one
	// edges compare with.
	static void Latch()
	{
		int frame = Time.frameCount;
		if (frame == s_LatchedFrame) return;
		s_LatchedFrame = frame;
		bool[,] swap = s_Before;
		s_Before = s_Now;
		s_Now = swap;
		for (int p = 0; p < PlayerCount; p++)
			for (int b = 0; b < PhysicalCount; b++)
				s_Now[p, b] = s_Connected[p] && s_Live[p, b];
	}

	static bool IsPlayer(OuyaPlayer player)
	{
		return player > OuyaPlayer.none && (int)player < PlayerCount;
	}

	static int PhysicalButton(OuyaButton button)
	{
		switch (button)
		{
			case OuyaButton.O: case OuyaButton.BUTTON_O: return 0;
			case OuyaButton.U: return 1;
			case OuyaButton.Y: return 2;
			case OuyaButton.A: case OuyaButton.BUTTON_A: return 3;
			case OuyaButton.L1: return 4;
			case OuyaButton.L3: return 5;
			case OuyaButton.R1: return 6;
			case OuyaButton.R3: return 7;
			case OuyaButton.RT: return 8;
			case OuyaButton.MENU: return 9;
			case OuyaButton.SELECT: return 10;
			case OuyaButton.UP: case OuyaButton.DpadUp: case OuyaButton.DPadUp: return 11;
			case OuyaButton.DOWN: case OuyaButton.DpadDown: case OuyaButton.DPadDown: return 12;
			case OuyaButton.DpadLeft: case OuyaButton.DPAD_LEFT: return 13;
			default: return 14;	// DpadRight, DPAD_RIGHT
		}
	}

	static int AxisIndex(OuyaAxis axis)
	{
		switch (axis)
		{
			case OuyaAxis.LS_X: case OuyaAxis.X: return 0;
			case OuyaAxis.LS_Y: case OuyaAxis.Y: return 1;
			default: return 2;
		}
	}
}

// Tells the ship's pad helper which player it reads.
public class InputHandlerPattern : MonoBehaviour
{
	public OuyaPlayer player;
}
