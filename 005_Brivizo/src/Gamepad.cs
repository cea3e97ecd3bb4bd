/*
 * Holds one gamepad's identity, its button objects and its axis values. The constructor settles a
 * display name and vendor from GamepadTypes, then creates every named button and the four stick
 * axes at zero, so the named properties can read the dictionaries directly. The two indexers add
 * any missing button or axis on first read, so later enumerations of Buttons and Axes include it.
 * Button state lives in the shared GamepadButton objects, while axis values are written through
 * the indexer or the stick properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brivizo
{
	/// <summary>
	/// Represents a real gamepad, with any number of buttons and axes.
	/// </summary>
	public class Gamepad
	{
		public const double DefaultLeftDeadZone = 0.239532470703125;
		public const double DefaultRightDeadZone = 0.265167236328125;
		public readonly int Index;
		public readonly string Guid;
		public readonly string Name;
		public readonly string Vendor;
		public readonly string RawID;

		/// <summary>
		/// Only the internal Connected setter changes this; a new gamepad starts disconnected.
		/// </summary>
		private bool connected = false;

		/// <summary>
		/// Keyed by button type; entries are added by the constructor and by the button indexer,
		/// never removed.
		/// </summary>
		private Dictionary<GamepadButtons, GamepadButton> buttons;
		private Dictionary<GamepadAxis, double> axes;

		public Gamepad(int index, string guid, string bestGuessName = null, string rawID = null)
		{
			this.Index = index;
			this.Guid = guid;
			// RawID falls back to Guid, and is set before the lookups below, which receive this
			// instance with Index, Guid and RawID already assigned.
			this.RawID = rawID ?? this.Guid;
			this.Name = GamepadTypes.GetType(this);
			this.Vendor = GamepadTypes.GetVendor(this);
			// A vendor-derived guess is made only when no name was passed and the vendor is
			// specific. For example, vendor "Foo" with a null name gives the guess "Foo Gamepad".
			if ((bestGuessName.IsNullOrEmpty()) && (!Vendor.IsNullOrEmpty()) && (Vendor != "Standard") && (Vendor != "XInput"))
			{
				bestGuessName = Vendor + " Gamepad";
			}
			// A specific type name is kept as is; a missing or generic one is combined with the
			// guess. With guess "Pad", an empty Name becomes "Pad (Standard Gamepad)" and "XInput
			// Gamepad" becomes "Pad (XInput Gamepad)".
			if ((Name.IsNullOrEmpty()) || (Name == "Standard Gamepad") || (Name == "XInput Gamepad"))
			{
				if (!bestGuessName.IsNullOrEmpty())
				{
					if (Name.IsNullOrEmpty())
					{
						Name = string.Format("{0} (Standard Gamepad)", bestGuessName);
					}
					else
					{
						Name = string.Format("{0} ({1})", bestGuessName, Name);
					}
				}
			}
			// After these steps Name and Vendor are never empty.
			if (Name.IsNullOrEmpty())
			{
				Name = "Standard Gamepad";
			}
			if (Vendor.IsNullOrEmpty())
			{
				Vendor = "Standard";
			}

			this.buttons = new Dictionary<GamepadButtons, GamepadButton>();
			this.buttons[GamepadButtons.A] = new GamepadButton(GamepadButtons.A, "A");
			this.buttons[GamepadButtons.B] = new GamepadButton(GamepadButtons.B, "B");
			this.buttons[GamepadButtons.X] = new GamepadButton(GamepadButtons.X, "X");
			this.buttons[GamepadButtons.Y] = new GamepadButton(GamepadButtons.Y, "Y");
			this.buttons[GamepadButtons.L] = new GamepadButton(GamepadButtons.L, "L");
			this.buttons[GamepadButtons.R] = new GamepadButton(GamepadButtons.R, "R");
			this.buttons[GamepadButtons.LTrigger] = new GamepadButton(GamepadButtons.LTrigger, "LTrigger");
			this.buttons[GamepadButtons.RTrigger] = new GamepadButton(GamepadButtons.RTrigger, "RTrigger");
			this.buttons[GamepadButtons.Select] = new GamepadButton(GamepadButtons.Select, "Select");
			this.buttons[GamepadButtons.Start] = new GamepadButton(GamepadButtons.Start, "Start");
			this.buttons[GamepadButtons.LStick] = new GamepadButton(GamepadButtons.LStick, "LStick");
			this.buttons[GamepadButtons.RStick] = new GamepadButton(GamepadButtons.RStick, "RStick");
			this.buttons[GamepadButtons.Up] = new GamepadButton(GamepadButtons.Up, "Up");
			this.buttons[GamepadButtons.Down] = new GamepadButton(GamepadButtons.Down, "Down");
			this.buttons[GamepadButtons.Left] = new GamepadButton(GamepadButtons.Left, "Left");
			this.buttons[GamepadButtons.Right] = new GamepadButton(GamepadButtons.Right, "Right");
			this.buttons[GamepadButtons.Home] = new GamepadButton(GamepadButtons.Home, "Home");
			// Any sits in the dictionary like a real button, so Buttons also yields it.
			this.buttons[GamepadButtons.Any] = new GamepadButton(GamepadButtons.Any, "Any");
			this.axes = new Dictionary<GamepadAxis, double>();
			this.axes[GamepadAxis.LeftX] = 0;
			this.axes[GamepadAxis.LeftY] = 0;
			this.axes[GamepadAxis.RightX] = 0;
			this.axes[GamepadAxis.RightY] = 0;
		}

		public override string ToString()
		{
			// Produces text such as "Gamepad 0 'Pad (Standard Gamepad)'".
			return string.Format("Gamepad {0} '{1}'", this.Index.ToStringInvariant(), Name ?? Guid ?? RawID ?? (Vendor + " Gamepad"));
		}

		/// <summary>
		/// Iterates the live dictionary lazily; adding a new button through the indexer while this
		/// is being enumerated makes the enumerator throw InvalidOperationException.
		/// </summary>
		public IEnumerable<GamepadButton> Buttons
		{
			get
			{
				foreach (GamepadButton b in buttons.Values)
				{
					yield return b;
				}
			}
		}
		/// <summary>
		/// Each yielded Axis holds the value read at the moment it is yielded, so later axis writes
		/// do not change it.
		/// </summary>
		public IEnumerable<Axis> Axes
		{
			get
			{
				foreach (KeyValuePair<GamepadAxis, double> b in axes)
				{
					yield return new Axis(b.Key, b.Value);
				}
			}
		}

		public readonly struct Axis
		{
			public readonly GamepadAxis Type;
			public readonly double Value;

			public Axis(GamepadAxis axis, double value)
			{
				Type = axis;
				Value = value;
			}

			public override string ToString()
			{
				return string.Format("{0}:{1}", EnumExtensions.GetName<GamepadAxis>(Type), Value.ToStringInvariant());
			}
		}

		/// <summary>
		/// These getters index the dictionary directly and depend on the constructor having created
		/// the entry.
		/// </summary>
		public GamepadButton A
		{
			get
			{
				return this.buttons[GamepadButtons.A];
			}
		}
		public GamepadButton B
		{
			get
			{
				return this.buttons[GamepadButtons.B];
			}
		}
		public GamepadButton X
		{
			get
			{
				return this.buttons[GamepadButtons.X];
			}
		}
		public GamepadButton Y
		{
			get
			{
				return this.buttons[GamepadButtons.Y];
			}
		}
		public GamepadButton L
		{
			get
			{
				return this.buttons[GamepadButtons.L];
			}
		}
		public GamepadButton R
		{
			get
			{
				return this.buttons[GamepadButtons.R];
			}
		}
		public GamepadButton LTrigger
		{
			get
			{
				return this.buttons[GamepadButtons.LTrigger];
			}
		}
		public GamepadButton RTrigger
		{
			get
			{
				return this.buttons[GamepadButtons.RTrigger];
			}
		}
		public GamepadButton Select
		{
			get
			{
				return this.buttons[GamepadButtons.Select];
			}
		}
		public GamepadButton Start
		{
			get
			{
				return this.buttons[GamepadButtons.Start];
			}
		}
		public GamepadButton LStick
		{
			get
			{
				return this.buttons[GamepadButtons.LStick];
			}
		}
		public GamepadButton RStick
		{
			get
			{
				return this.buttons[GamepadButtons.RStick];
			}
		}
		public GamepadButton Up
		{
			get
			{
				return this.buttons[GamepadButtons.Up];
			}
		}
		public GamepadButton Down
		{
			get
			{
				return this.buttons[GamepadButtons.Down];
			}
		}
		public GamepadButton Left
		{
			get
			{
				return this.buttons[GamepadButtons.Left];
			}
		}
		public GamepadButton Right
		{
			get
			{
				return this.buttons[GamepadButtons.Right];
			}
		}
		public GamepadButton Home
		{
			get
			{
				return this.buttons[GamepadButtons.Home];
			}
		}
		/// <summary>
		/// Unknown button types are created on first access and stored, so the same object is
		/// returned afterwards.
		/// </summary>
		public GamepadButton this[GamepadButtons b]
		{
			get
			{
				GamepadButton o;
				if (this.buttons.TryGetValue(b, out o))
				{
					return o;
				}
				else
				{
					// The name comes only from a defined enum member equal to b; an undefined
					// value such as (GamepadButtons)40 finds none and gets "Button40".
					string name = EnumHelper.GetValues<GamepadButtons>().Where((e) => (e == b)).Select((e) => (e.GetName())).FirstOrDefault();
					o = new GamepadButton(b, name ?? string.Format("Button{0}", (int)(b)));
					this.buttons[b] = o;
					return o;
				}
			}
		}
		/// <summary>
		/// Reading an unknown axis stores 0 for it, so a read alone adds the axis to Axes; the
		/// setter adds or overwrites.
		/// </summary>
		public double this[GamepadAxis a]
		{
			get
			{
				double o;
				if (this.axes.TryGetValue(a, out o))
				{
					return o;
				}
				else
				{
					this.axes[a] = 0;
					return 0;
				}
			}
			set
			{
				this.axes[a] = value;
			}
		}
		/// <summary>
		/// The four stick properties rely on the constructor's zero entries, so they never miss.
		/// </summary>
		public double LeftX
		{
			get
			{
				return this.axes[GamepadAxis.LeftX];
			}
			set
			{
				this.axes[GamepadAxis.LeftX] = value;
			}
		}
		public double LeftY
		{
			get
			{
				return this.axes[GamepadAxis.LeftY];
			}
			set
			{
				this.axes[GamepadAxis.LeftY] = value;
			}
		}
		public double RightX
		{
			get
			{
				return this.axes[GamepadAxis.RightX];
			}
			set
			{
				this.axes[GamepadAxis.RightX] = value;
			}
		}
		public double RightY
		{
			get
			{
				return this.axes[GamepadAxis.RightY];
			}
			set
			{
				this.axes[GamepadAxis.RightY] = value;
			}
		}
		public bool Connected
		{
			get
			{
				return connected;
			}
			// Only code in this assembly can change the connection flag.
			internal set
			{
				connected = value;
			}
		}

		public bool DisplayMappingWarning { get; set; } = false;
	}
}
