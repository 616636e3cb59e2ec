// Stand-in for the engine: input, fed by the host. Edges (Down/Up) last until the end of the frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		/// <summary>Units per second that GetAxis moves toward the held raw value (the Input Manager's
		/// default sensitivity and gravity).</summary>
		const float AxisSpeed = 3f;

		static HashSet<string> buttons = new HashSet<string>();
		static HashSet<string> buttonsDown = new HashSet<string>();
		static HashSet<string> buttonsUp = new HashSet<string>();
		static HashSet<KeyCode> keys = new HashSet<KeyCode>();
		static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
		static Dictionary<string, float> rawAxes = new Dictionary<string, float>();
		static Dictionary<string, float> smoothAxes = new Dictionary<string, float>();
		static bool[] mouse = new bool[3];
		static bool[] mouseDown = new bool[3];
		static bool[] mouseUp = new bool[3];
		static Vector3 _mousePosition;

		/// <summary>The text typed this frame.</summary>
		internal static string inputString = "";

		/// <summary>Mouse position in pixels, origin at the bottom left of the screen.</summary>
		public static Vector3 mousePosition { get { return _mousePosition; } }

		/// <summary>Host: holds or releases an Input Manager button by name.</summary>
		public static void SetButton(string name, bool down)
		{
			if (down && buttons.Add(name))
				buttonsDown.Add(name);
			else if (!down && buttons.Remove(name))
				buttonsUp.Add(name);
		}

		/// <summary>Host: sets an axis' raw value (-1..1); GetAxis eases toward it.</summary>
		public static void SetAxis(string name, float value) { rawAxes[name] = value; }

		/// <summary>Host: holds or releases a key.</summary>
		public static void SetKey(KeyCode key, bool down)
		{
			if (down && keys.Add(key))
				keysDown.Add(key);
			else if (!down && keys.Remove(key))
				keysUp.Add(key);
		}

		/// <summary>Host: moves the mouse (pixels, bottom-left origin).</summary>
		public static void SetMousePosition(float x, float y) { _mousePosition = new Vector3(x, y, 0f); }

		/// <summary>Host: holds or releases a mouse button (0 left, 1 right, 2 middle).</summary>
		public static void SetMouseButton(int button, bool down)
		{
			if (down && !mouse[button])
				mouseDown[button] = true;
			else if (!down && mouse[button])
				mouseUp[button] = true;
			mouse[button] = down;
		}

		/// <summary>Host: types text this frame ('\b' deletes a character); the focused text field takes it.</summary>
		public static void Type(string text) { inputString += text; }

		/// <summary>Called at the end of every frame: clears the edges and eases the smoothed axes.</summary>
		internal static void EndFrame()
		{
			buttonsDown.Clear();
			buttonsUp.Clear();
			keysDown.Clear();
			keysUp.Clear();
			inputString = "";
			for (int i = 0; i < 3; i++)
				mouseDown[i] = mouseUp[i] = false;
			foreach (KeyValuePair<string, float> a in rawAxes)
			{
				float cur;
				smoothAxes.TryGetValue(a.Key, out cur);
				float step = AxisSpeed * Time.deltaTime;
				smoothAxes[a.Key] = Mathf.Abs(a.Value - cur) <= step ? a.Value : cur + Mathf.Sign(a.Value - cur) * step;
			}
		}

		public static float GetAxisRaw(string axisName)
		{
			float v;
			return rawAxes.TryGetValue(axisName, out v) ? v : 0f;
		}

		public static float GetAxis(string axisName)
		{
			float v;
			return smoothAxes.TryGetValue(axisName, out v) ? v : 0f;
		}

		public static bool GetButton(string buttonName) { return buttons.Contains(buttonName); }
		public static bool GetButtonDown(string buttonName) { return buttonsDown.Contains(buttonName); }
		public static bool GetButtonUp(string buttonName) { return buttonsUp.Contains(buttonName); }

		public static bool GetKey(KeyCode key) { return keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

		public static bool GetMouseButton(int button) { return mouse[button]; }
		public static bool GetMouseButtonDown(int button) { return mouseDown[button]; }
		public static bool GetMouseButtonUp(int button) { return mouseUp[button]; }

		/// <summary>True while any key, button or mouse button is held.</summary>
		public static bool anyKey { get { return keys.Count > 0 || buttons.Count > 0 || mouse[0] || mouse[1] || mouse[2]; } }

		/// <summary>True in the frame any key, button or mouse button went down.</summary>
		public static bool anyKeyDown { get { return keysDown.Count > 0 || buttonsDown.Count > 0 || mouseDown[0] || mouseDown[1] || mouseDown[2]; } }
	}

	public enum KeyCode
	{
		Return = 13, Space = 32,
		K = 107, L = 108, O = 111, S = 115, Y = 121, Z = 122,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		LeftShift = 304, LeftControl = 306, LeftCommand = 310,
	}
}
