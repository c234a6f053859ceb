// Stand-in for Managed DirectX 9 DirectInput (Microsoft.DirectX.DirectInput), not the real library:
// the keyboard reports the keys held down in its window, the mouse how far the pointer stands from
// the window's centre.
namespace Microsoft.DirectX.DirectInput
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Windows.Forms;

	public static class SystemGuid
	{
		public static readonly Guid Keyboard = new Guid("6f1d2b61-d5a0-11cf-bfc7-444553540000");
		public static readonly Guid Mouse = new Guid("6f1d2b60-d5a0-11cf-bfc7-444553540000");
	}

	[Flags] public enum CooperativeLevelFlags { NonExclusive = 2, Background = 8 }
	public enum DeviceDataFormat { Mouse = 1 }
	public enum Key { W = 17, A = 30, S = 31, D = 32, UpArrow = 200, LeftArrow = 203, RightArrow = 205, DownArrow = 208 }

	public struct MouseState
	{
		public int X { get; }
		public int Y { get; }

		internal MouseState(int x, int y)
		{
			X = x;
			Y = y;
		}
	}

	public class DeviceProperties
	{
		public bool AxisModeAbsolute { get; set; }
	}

	public class Device
	{
		static readonly Dictionary<Keys, Key> keyOf = new Dictionary<Keys, Key>
		{
			{ Keys.W, Key.W }, { Keys.A, Key.A }, { Keys.S, Key.S }, { Keys.D, Key.D },
			{ Keys.Up, Key.UpArrow }, { Keys.Left, Key.LeftArrow }, { Keys.Right, Key.RightArrow }, { Keys.Down, Key.DownArrow }
		};

		readonly Guid deviceGuid;
		readonly List<Key> pressed = new List<Key>();
		Control window;

		public DeviceProperties Properties { get; } = new DeviceProperties();

		public Device(Guid deviceGuid)
		{
			this.deviceGuid = deviceGuid;
		}

		public void SetCooperativeLevel(Control control, CooperativeLevelFlags flags)
		{
			window = control;
			if (deviceGuid != SystemGuid.Keyboard)
				return;
			control.PreviewKeyDown += delegate (object sender, PreviewKeyDownEventArgs e)
			{
				if (keyOf.ContainsKey(e.KeyCode))
					e.IsInputKey = true; // arrows reach KeyDown too
			};
			control.KeyDown += delegate (object sender, KeyEventArgs e)
			{
				if (keyOf.ContainsKey(e.KeyCode) && !pressed.Contains(keyOf[e.KeyCode]))
					pressed.Add(keyOf[e.KeyCode]);
			};
			control.KeyUp += delegate (object sender, KeyEventArgs e)
			{
				if (keyOf.ContainsKey(e.KeyCode))
					pressed.Remove(keyOf[e.KeyCode]);
			};
		}

		public void SetDataFormat(DeviceDataFormat df)
		{
		}

		public void Acquire()
		{
		}

		public Key[] GetPressedKeys()
		{
			return pressed.ToArray();
		}

		/// <summary>
		/// How far the pointer stands from the window's centre, where the game puts it back after each read.
		/// </summary>
		public MouseState CurrentMouseState
		{
			get
			{
				Point p = Cursor.Position;
				return new MouseState(p.X - (window.Left + window.Width / 2), p.Y - (window.Top + window.Height / 2));
			}
		}
	}
}
