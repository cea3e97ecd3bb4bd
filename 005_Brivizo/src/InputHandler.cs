using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Brivizo.Input;
using SDL2;

namespace Brivizo
{
	/// <summary>
	/// Keyboard, mouse and gamepads. Takes the window's SDL events as they come, and once a frame
	/// applies them to the key and button states and calls the handlers bound to them. The host
	/// does that before the game's Update, until the game calls ProcessInput itself: from then on
	/// it happens there.
	/// </summary>
	public class InputHandler
	{
		/// <summary>
		/// An opened game controller and the gamepad that stands for it. A slot keeps its gamepad
		/// while nothing is plugged in, so a game can set it up beforehand.
		/// </summary>
		private class Slot
		{
			public Gamepad Gamepad;
			public IntPtr Controller;
			public int InstanceID = -1;

			/// <summary>
			/// Stick values before the dead zone, in GamepadAxis order.
			/// </summary>
			public readonly double[] Axes = new double[4];
		}

		private readonly List<IInputBind> binds = new List<IInputBind>();
		private readonly Queue<SDL.SDL_Event> events = new Queue<SDL.SDL_Event>();
		private readonly Dictionary<Key, KeyboardButton> keys = new Dictionary<Key, KeyboardButton>();
		private readonly Mouse mouse = new Mouse();
		private readonly List<Slot> slots = new List<Slot>();
		private readonly Stopwatch clock = Stopwatch.StartNew();
		private DeadzoneProcessingStyle deadzoneProcessing;
		private SDL.SDL_Keymod modifiers;
		private bool processedByGame;
		private bool processed;

		public InputHandler()
		{
			if (KeyExtensions.PlatformInputProvider == null)
				KeyExtensions.PlatformInputProvider = new SDLInputProvider();
		}

		/// <summary>
		/// Every bind, in the order made.
		/// </summary>
		public IEnumerable<IInputBind> Binds { get { return binds; } }

		/// <summary>
		/// Calls the handler for the key, or for every key with Key.Any. The info comes back as the
		/// bind's and the event's Info. The index is the gamepad binds' and is not used for the one
		/// keyboard. With repeat the bind fires only on the key-down events the keyboard repeats
		/// while the key is held.
		/// </summary>
		public void Bind(Key key, InputType type, Action<InputEvent> handler, Enum info = null, int index = -1, bool repeat = false)
		{
			binds.Add(new KeyBind(GetKey(key), type, handler, ToInfo(info), repeat));
		}

		/// <summary>
		/// Calls the handler for the button of the gamepad at gamepadIndex, or of every gamepad with
		/// -1; for every button with GamepadButtons.Any.
		/// </summary>
		public void Bind(GamepadButtons button, InputType type, Action<InputEvent> handler, Enum info = null, int gamepadIndex = -1)
		{
			binds.Add(new GamepadBind(button, type, handler, ToInfo(info), gamepadIndex));
		}

		public void Bind(MouseButtons button, InputType type, Action<InputEvent> handler, Enum info = null)
		{
			binds.Add(new MouseBind(button, type, handler, ToInfo(info)));
		}

		private static int ToInfo(Enum info)
		{
			return info == null ? 0 : Convert.ToInt32(info);
		}

		/// <summary>
		/// The key's state; with Key.Any pressed while any key is.
		/// </summary>
		public KeyboardButton GetKey(Key key)
		{
			KeyboardButton button;
			if (!keys.TryGetValue(key, out button))
			{
				button = new KeyboardButton(key);
				keys[key] = button;
				if (key == Key.Any)
					UpdateAnyKey();
			}
			return button;
		}

		/// <summary>
		/// The gamepad of a player; controllers take the lowest free index as they are plugged in.
		/// With none plugged in there, a gamepad that is not Connected.
		/// </summary>
		public Gamepad Gamepad(int index = 0)
		{
			return GetSlot(index).Gamepad;
		}

		/// <summary>
		/// The picture of a gamepad button in a prompt of that category: the content's
		/// Input/Category/Button.png (as Input/XBox360/Y.png), or null when the content has none.
		/// </summary>
		public static Texture GetTexture(ContentManager content, InputCategory category, GamepadButtons button)
		{
			return GetTexture(content, "Input/" + category + "/" + button + ".png");
		}

		/// <summary>
		/// The picture of a key: the content's Input/Keyboard/Key.png (as Input/Keyboard/U.png), or
		/// null when the content has none.
		/// </summary>
		public static Texture GetTexture(ContentManager content, Key key)
		{
			return GetTexture(content, "Input/Keyboard/" + key + ".png");
		}

		static Texture GetTexture(ContentManager content, string name)
		{
			name = Platform.NormalizePath(name);
			var path = File.TransformPath(content.ContentRoot + Platform.PathSeparator + name, FileLocation.AppContent);
			return System.IO.File.Exists(path) ? content.LoadTexture(name) : null;
		}

		public void SetDeadzoneProcessing(DeadzoneProcessingStyle style)
		{
			deadzoneProcessing = style;
		}

		/// <summary>
		/// Applies the events since the last call and calls the bound handlers, with time as the
		/// events' GameTime. Once a game calls this, the host no longer does; a second call in a
		/// frame does nothing.
		/// </summary>
		public void ProcessInput(TimeSpan time)
		{
			processedByGame = true;
			if (!processed)
				Process(time);
		}

		/// <summary>
		/// Called by the host for every SDL event it polls.
		/// </summary>
		internal void HandleEvent(ref SDL.SDL_Event e)
		{
			events.Enqueue(e);
		}

		/// <summary>
		/// Called by the host once a frame before the game's Update.
		/// </summary>
		internal void Update()
		{
			processed = false;
			if (!processedByGame)
				Process(clock.Elapsed);
		}

		private void Process(TimeSpan time)
		{
			processed = true;
			foreach (var key in keys.Values)
				key.LastState = key.State;
			foreach (var button in mouse.Buttons)
				button.LastState = button.State;
			mouse.LastX = mouse.X;
			mouse.LastY = mouse.Y;
			foreach (var slot in slots)
				foreach (var button in slot.Gamepad.Buttons)
					button.LastState = button.State;

			// Handlers may bind more; those fire from the next frame.
			var binds = this.binds.ToArray();
			while (events.Count > 0)
				Apply(events.Dequeue(), binds, time);

			foreach (var slot in slots)
			{
				ApplyDeadzone(slot, GamepadAxis.LeftX, GamepadAxis.LeftY, Brivizo.Gamepad.DefaultLeftDeadZone);
				ApplyDeadzone(slot, GamepadAxis.RightX, GamepadAxis.RightY, Brivizo.Gamepad.DefaultRightDeadZone);
			}

			foreach (var bind in binds)
			{
				if (bind is KeyBind kb && kb.Type == InputType.Down && !kb.Repeat && kb.Key.State == KeyState.Pressed)
					Fire(kb, null, time);
				else if (bind is MouseBind mb && mb.Type == InputType.Down && mouse.ButtonFromIndex((int)mb.Button).State == KeyState.Pressed)
					Fire(mb, time);
				else if (bind is GamepadBind gb && gb.Type == InputType.Down)
				{
					foreach (var slot in slots)
						if (slot.Gamepad.Connected && (gb.GamepadIndex < 0 || gb.GamepadIndex == slot.Gamepad.Index) && slot.Gamepad[gb.Button].IsPressed)
							Fire(gb, slot.Gamepad, null, time);
				}
			}
		}

		private void Apply(SDL.SDL_Event e, IInputBind[] binds, TimeSpan time)
		{
			switch (e.type)
			{
				case SDL.SDL_EventType.SDL_KEYDOWN:
				case SDL.SDL_EventType.SDL_KEYUP:
				{
					modifiers = e.key.keysym.mod;
					var key = GetKey(SDLInputProvider.ToKey(e.key.keysym.sym, e.key.keysym.scancode));
					var type = e.type == SDL.SDL_EventType.SDL_KEYDOWN ? InputType.Press : InputType.Release;
					bool repeat = e.key.repeat != 0;
					if (!repeat)
					{
						key.State = type == InputType.Press ? KeyState.Pressed : KeyState.Released;
						UpdateAnyKey();
					}
					foreach (var bind in binds)
						if (bind is KeyBind kb && (kb.VirtualKey == key.Key || kb.VirtualKey == Key.Any) && kb.Repeat == repeat)
							Fire(kb, type, time);
					break;
				}
				case SDL.SDL_EventType.SDL_MOUSEMOTION:
					mouse.X = e.motion.x;
					mouse.Y = e.motion.y;
					mouse.RealTimeX = mouse.X;
					mouse.RealTimeY = mouse.Y;
					break;
				case SDL.SDL_EventType.SDL_MOUSEBUTTONDOWN:
				case SDL.SDL_EventType.SDL_MOUSEBUTTONUP:
				{
					var button = mouse.ButtonFromIndex(e.button.button);
					if (button == null)
						break;
					var type = e.type == SDL.SDL_EventType.SDL_MOUSEBUTTONDOWN ? InputType.Press : InputType.Release;
					button.State = type == InputType.Press ? KeyState.Pressed : KeyState.Released;
					mouse.X = e.button.x;
					mouse.Y = e.button.y;
					foreach (var bind in binds)
						if (bind is MouseBind mb && mb.Button == button.Type && mb.Type == type)
							Fire(mb, time);
					break;
				}
				case SDL.SDL_EventType.SDL_WINDOWEVENT:
					if (e.window.@event == SDL.SDL_WindowEventID.SDL_WINDOWEVENT_ENTER)
						mouse.InFrame = true;
					else if (e.window.@event == SDL.SDL_WindowEventID.SDL_WINDOWEVENT_LEAVE)
						mouse.InFrame = false;
					break;
				case SDL.SDL_EventType.SDL_CONTROLLERDEVICEADDED:
					Open(e.cdevice.which);
					break;
				case SDL.SDL_EventType.SDL_CONTROLLERDEVICEREMOVED:
					Close(e.cdevice.which);
					break;
				case SDL.SDL_EventType.SDL_CONTROLLERBUTTONDOWN:
				case SDL.SDL_EventType.SDL_CONTROLLERBUTTONUP:
				{
					var slot = slots.FirstOrDefault(s => s.InstanceID == e.cbutton.which);
					if (slot != null)
						SetButton(slot.Gamepad, ToButton((SDL.SDL_GameControllerButton)e.cbutton.button), e.cbutton.state, binds, time);
					break;
				}
				case SDL.SDL_EventType.SDL_CONTROLLERAXISMOTION:
				{
					var slot = slots.FirstOrDefault(s => s.InstanceID == e.caxis.which);
					if (slot == null)
						break;
					double value = Math.Max(-1.0, e.caxis.value / 32767.0);
					var axis = (SDL.SDL_GameControllerAxis)e.caxis.axis;
					// The triggers are buttons of the gamepad, pressed as far as they are pulled.
					if (axis == SDL.SDL_GameControllerAxis.SDL_CONTROLLER_AXIS_TRIGGERLEFT)
						SetButton(slot.Gamepad, GamepadButtons.LTrigger, value, binds, time);
					else if (axis == SDL.SDL_GameControllerAxis.SDL_CONTROLLER_AXIS_TRIGGERRIGHT)
						SetButton(slot.Gamepad, GamepadButtons.RTrigger, value, binds, time);
					else if (e.caxis.axis < slot.Axes.Length)
						slot.Axes[e.caxis.axis] = value;
					break;
				}
			}
		}

		private void UpdateAnyKey()
		{
			KeyboardButton any;
			if (keys.TryGetValue(Key.Any, out any))
				any.State = keys.Values.Any(k => k != any && k.State == KeyState.Pressed) ? KeyState.Pressed : KeyState.Released;
		}

		/// <summary>
		/// Binds fire as the button crosses its press threshold.
		/// </summary>
		private void SetButton(Gamepad gamepad, GamepadButtons type, double value, IInputBind[] binds, TimeSpan time)
		{
			var button = gamepad[type];
			bool wasPressed = button.IsPressed;
			button.State = button.RealTimeState = value;
			var any = gamepad[GamepadButtons.Any];
			any.State = any.RealTimeState = gamepad.Buttons.Where(b => b != any).Max(b => b.State);
			if (button.IsPressed == wasPressed)
				return;
			var pressType = button.IsPressed ? InputType.Press : InputType.Release;
			foreach (var bind in binds)
				if (bind is GamepadBind gb && (gb.Button == type || gb.Button == GamepadButtons.Any) && (gb.GamepadIndex < 0 || gb.GamepadIndex == gamepad.Index))
					Fire(gb, gamepad, pressType, time);
		}

		private static GamepadButtons ToButton(SDL.SDL_GameControllerButton button)
		{
			switch (button)
			{
				case SDL.SDL_GameControllerButton.SDL_CONTROLLER_BUTTON_A: return GamepadButtons.A;
				case SDL.SDL_GameControllerButton.SDL_CONTROLLER_BUTTON_B: return GamepadButtons.B;
				case SDL.SDL_GameControllerButton.SDL_CONTROLLER_BUTTON_X: return GamepadButtons.X;
				case SDL.SDL_GameControllerButton.SDL_CONTROLLER_BUTTON_Y: return GamepadButtons.Y;
				case SDL.SDL_GameControllerButton.SDL_CONTROLLER_BUTTON_BACK: return GamepadButtons.Select;
				case SDL.SDL_GameControllerButton.SDL_CONTROLLER_BUTTON_GUIDE: return GamepadButtons.Home;
				case SDL.SDL_GameControllerButton.SDL_CONTROLLER_BUTTON_START: return GamepadButtons.Start;
				case SDL.SDL_GameControllerButton.SDL_CONTROLLER_BUTTON_LEFTSTICK: return GamepadButtons.LStick;
				case SDL.SDL_GameControllerButton.SDL_CONTROLLER_BUTTON_RIGHTSTICK: return GamepadButtons.RStick;
				case SDL.SDL_GameControllerButton.SDL_CONTROLLER_BUTTON_LEFTSHOULDER: return GamepadButtons.L;
				case SDL.SDL_GameControllerButton.SDL_CONTROLLER_BUTTON_RIGHTSHOULDER: return GamepadButtons.R;
				case SDL.SDL_GameControllerButton.SDL_CONTROLLER_BUTTON_DPAD_UP: return GamepadButtons.Up;
				case SDL.SDL_GameControllerButton.SDL_CONTROLLER_BUTTON_DPAD_DOWN: return GamepadButtons.Down;
				case SDL.SDL_GameControllerButton.SDL_CONTROLLER_BUTTON_DPAD_LEFT: return GamepadButtons.Left;
				case SDL.SDL_GameControllerButton.SDL_CONTROLLER_BUTTON_DPAD_RIGHT: return GamepadButtons.Right;
				// The extra buttons follow Home.
				default: return GamepadButtons.Home + 1 + (button - SDL.SDL_GameControllerButton.SDL_CONTROLLER_BUTTON_MISC1);
			}
		}

		private void ApplyDeadzone(Slot slot, GamepadAxis xAxis, GamepadAxis yAxis, double zone)
		{
			double x = slot.Axes[(int)xAxis], y = slot.Axes[(int)yAxis];
			if (deadzoneProcessing == DeadzoneProcessingStyle.Radial)
			{
				double length = Math.Sqrt(x * x + y * y);
				double scale = length <= zone ? 0 : (Math.Min(length, 1) - zone) / (1 - zone) / length;
				slot.Gamepad[xAxis] = x * scale;
				slot.Gamepad[yAxis] = y * scale;
			}
			else
			{
				slot.Gamepad[xAxis] = Math.Abs(x) <= zone ? 0 : Math.Sign(x) * (Math.Abs(x) - zone) / (1 - zone);
				slot.Gamepad[yAxis] = Math.Abs(y) <= zone ? 0 : Math.Sign(y) * (Math.Abs(y) - zone) / (1 - zone);
			}
		}

		private Slot GetSlot(int index)
		{
			while (slots.Count <= index)
				slots.Add(new Slot() { Gamepad = new Gamepad(slots.Count, null) });
			return slots[index];
		}

		/// <summary>
		/// The gamepad's GUID is the controller's USB vendor and product ids (see GamepadTypes),
		/// its name SDL's. Settings of the slot's earlier gamepad carry over.
		/// </summary>
		private void Open(int joystickIndex)
		{
			if (SDL.SDL_IsGameController(joystickIndex) != SDL.SDL_bool.SDL_TRUE)
				return;
			IntPtr controller = SDL.SDL_GameControllerOpen(joystickIndex);
			if (controller == IntPtr.Zero)
				return;
			int id = SDL.SDL_JoystickInstanceID(SDL.SDL_GameControllerGetJoystick(controller));
			// SDL may report a controller twice; each open needs its close.
			if (slots.Any(s => s.InstanceID == id))
			{
				SDL.SDL_GameControllerClose(controller);
				return;
			}
			var slot = slots.FirstOrDefault(s => s.Controller == IntPtr.Zero) ?? GetSlot(slots.Count);
			ushort vendor = SDL.SDL_GameControllerGetVendor(controller);
			ushort product = SDL.SDL_GameControllerGetProduct(controller);
			string guid = string.Format("{0:x2}{1:x2}{2:x2}{3:x2}", vendor & 0xff, vendor >> 8, product & 0xff, product >> 8);
			var gamepad = new Gamepad(slot.Gamepad.Index, guid, SDL.SDL_GameControllerName(controller));
			gamepad.DisplayMappingWarning = slot.Gamepad.DisplayMappingWarning;
			gamepad.Connected = true;
			slot.Gamepad = gamepad;
			slot.Controller = controller;
			slot.InstanceID = id;
			Array.Clear(slot.Axes, 0, slot.Axes.Length);
		}

		/// <summary>
		/// The gamepad stays in its slot, not Connected and with nothing pressed.
		/// </summary>
		private void Close(int instanceID)
		{
			var slot = slots.FirstOrDefault(s => s.InstanceID == instanceID);
			if (slot == null)
				return;
			SDL.SDL_GameControllerClose(slot.Controller);
			slot.Controller = IntPtr.Zero;
			slot.InstanceID = -1;
			slot.Gamepad.Connected = false;
			foreach (var button in slot.Gamepad.Buttons)
				button.State = button.RealTimeState = 0;
			Array.Clear(slot.Axes, 0, slot.Axes.Length);
		}

		private InputEvent NewEvent(TimeSpan time, InputDevice device, int info, InputType type, Gamepad gamepad)
		{
			// Mode: -1 down, 1 up.
			return new InputEvent(time, device, info, type == InputType.Release ? 1 : -1, mouse, gamepad,
				(modifiers & SDL.SDL_Keymod.KMOD_SHIFT) != 0, (modifiers & SDL.SDL_Keymod.KMOD_CTRL) != 0, (modifiers & SDL.SDL_Keymod.KMOD_ALT) != 0);
		}

		/// <summary>
		/// A null type fires a Down bind; otherwise the bind fires if it is of that type.
		/// </summary>
		private void Fire(KeyBind bind, InputType? type, TimeSpan time)
		{
			if (type != null && bind.Type != type)
				return;
			var e = NewEvent(time, InputDevice.Keyboard, bind.Info, bind.Type, null);
			e.KeyBind = bind;
			bind.Handler(e);
		}

		private void Fire(MouseBind bind, TimeSpan time)
		{
			var e = NewEvent(time, InputDevice.Mouse, bind.Info, bind.Type, null);
			e.MouseBind = bind;
			bind.Handler(e);
		}

		private void Fire(GamepadBind bind, Gamepad gamepad, InputType? type, TimeSpan time)
		{
			if (type != null && bind.Type != type)
				return;
			var e = NewEvent(time, InputDevice.Gamepad, bind.Info, bind.Type, gamepad);
			e.GamepadBind = bind;
			bind.Handler(e);
		}
	}
}
