/*
 * Hands an InputHandler hand-built SDL events one frame at a time and checks which binds fire, on
 * which frame and with what event data. Frame passes each event to HandleEvent and then calls
 * Update once, so one call to Frame is one frame. Binds fire from the host's Update until the game
 * calls ProcessInput; after that, events wait for that call. The gamepad tests attach an SDL
 * virtual joystick through direct SDL calls and must run alone, because they start and stop the
 * process-wide game controller subsystem.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using SDL2;
using Xunit;

namespace Brivizo.Tests.Engine
{
	/// <summary>
	/// SDL events as the host hands them over, one frame per Update.
	/// </summary>
	public class InputTests
	{
		/// <summary>
		/// Only the key fields are set; a nonzero repeat marks the event as a key repeat.
		/// </summary>
		internal static SDL.SDL_Event KeyEvent(bool down, SDL.SDL_Keycode sym, SDL.SDL_Scancode scancode, byte repeat = 0, SDL.SDL_Keymod mod = 0)
		{
			var e = new SDL.SDL_Event();
			e.key.type = down ? SDL.SDL_EventType.SDL_KEYDOWN : SDL.SDL_EventType.SDL_KEYUP;
			e.key.repeat = repeat;
			e.key.keysym.sym = sym;
			e.key.keysym.scancode = scancode;
			e.key.keysym.mod = mod;
			return e;
		}

		internal static void Frame(InputHandler input, params SDL.SDL_Event[] events)
		{
			// HandleEvent takes the event by ref, so the loop indexes into the array; a foreach
			// variable could not be passed by ref.
			for (int i = 0; i < events.Length; i++)
				input.HandleEvent(ref events[i]);
			input.Update();
		}

		static SDL.SDL_Event A(bool down, byte repeat = 0)
		{
			return KeyEvent(down, SDL.SDL_Keycode.SDLK_a, SDL.SDL_Scancode.SDL_SCANCODE_A, repeat);
		}

		[Fact]
		public void BoundKeyHandlerFiresOnItsSdlKeyEvent()
		{
			var input = new InputHandler();
			var fired = new List<InputEvent>();
			input.Bind(Key.Enter, InputType.Press, fired.Add, PlayerIndex.Three);

			// The left-shift modifier is what makes Shift true below.
			Frame(input, KeyEvent(true, SDL.SDL_Keycode.SDLK_RETURN, SDL.SDL_Scancode.SDL_SCANCODE_RETURN, 0, SDL.SDL_Keymod.KMOD_LSHIFT));

			var e = fired.Single();
			Assert.Equal(InputDevice.Keyboard, e.Device);
			// Info is 2 for the bind made with PlayerIndex.Three, both on the event and on the
			// stored bind.
			Assert.Equal(2, e.Info);
			Assert.True(e.Shift);
			Assert.False(e.Control);
			Assert.Equal(Key.Enter, e.KeyBind.Value.PhysicalKey);
			Assert.Equal(KeyState.Pressed, input.GetKey(Key.Enter).State);
			Assert.Equal(2, input.Binds.Single().Info);
		}

		[Fact]
		public void PressReleaseDownAndRepeatFireOnTheirFrames()
		{
			var input = new InputHandler();
			var log = new List<string>();
			input.Bind(Key.A, InputType.Pressed, e => log.Add("press"));
			input.Bind(Key.A, InputType.Released, e => log.Add("release"));
			input.Bind(Key.A, InputType.Down, e => log.Add("down"));
			// Only this Pressed bind has the final true argument, and only it fires on a repeat
			// event.
			input.Bind(Key.A, InputType.Pressed, e => log.Add("repeat"), null, -1, true);
			input.Bind(Key.Any, InputType.Press, e => log.Add("any"));
			// Returns the binds fired since the last call, in order, and clears the log.
			Func<string> frame = () => { var s = string.Join(" ", log); log.Clear(); return s; };
			var a = input.GetKey(Key.A);

			Frame(input, A(true));
			// The press frame fires Down as well; LastState still shows the state from before this
			// frame.
			Assert.Equal("press any down", frame());
			Assert.Equal(KeyState.Released, a.LastState);
			Frame(input);
			Assert.Equal("down", frame());
			Assert.Equal(KeyState.Pressed, a.LastState);
			Assert.Equal(KeyState.Pressed, input.GetKey(Key.Any).State);
			Frame(input, A(true, 1));
			// A repeat event fires the repeat bind but neither the plain press nor Any.
			Assert.Equal("repeat down", frame());
			Frame(input, A(false));
			// The release frame fires no Down, and Any goes back to Released.
			Assert.Equal("release", frame());
			Assert.Equal(KeyState.Released, input.GetKey(Key.Any).State);

			// Down and up within one frame: both edges, no held frame.
			Frame(input, A(true), A(false));
			Assert.Equal("press any release", frame());
			Frame(input);
			// With no event and no key held, nothing fires.
			Assert.Equal("", frame());
		}

		[Fact]
		public void GameCallingProcessInputTakesOverFromTheHost()
		{
			var input = new InputHandler();
			var times = new List<TimeSpan>();
			input.Bind(Key.Space, InputType.Press, e => times.Add(e.GameTime));
			var down = KeyEvent(true, SDL.SDL_Keycode.SDLK_SPACE, SDL.SDL_Scancode.SDL_SCANCODE_SPACE);
			var up = KeyEvent(false, SDL.SDL_Keycode.SDLK_SPACE, SDL.SDL_Scancode.SDL_SCANCODE_SPACE);

			// Before the game calls ProcessInput, the host's Update fires the press at once.
			Frame(input, down);
			Assert.Single(times);
			// This first call finds nothing queued, so nothing fires, but it hands the events over
			// to the game.
			input.ProcessInput(TimeSpan.FromSeconds(5));
			Assert.Single(times);

			// From now on the events wait for the game.
			Frame(input, up, down);
			Assert.Single(times);
			// At 7 s the queued release and press are handled and the press fires with that game
			// time; at 8 s the queue is empty.
			input.ProcessInput(TimeSpan.FromSeconds(7));
			input.ProcessInput(TimeSpan.FromSeconds(8));
			Assert.Equal(new[] { times[0], TimeSpan.FromSeconds(7) }, times);
		}

		[Fact]
		public void MouseButtonBindsFireWithTheMouseOfTheEvent()
		{
			var input = new InputHandler();
			var log = new List<InputEvent>();
			input.Bind(MouseButtons.Left, InputType.Pressed, log.Add);
			input.Bind(MouseButtons.Right, InputType.Released, log.Add);
			input.Bind(MouseButtons.Left, InputType.Down, log.Add);
			var click = new SDL.SDL_Event();
			click.button.type = SDL.SDL_EventType.SDL_MOUSEBUTTONDOWN;
			click.button.button = (byte)SDL.SDL_BUTTON_LEFT;
			click.button.x = 10;
			click.button.y = 20;
			var move = new SDL.SDL_Event();
			move.motion.type = SDL.SDL_EventType.SDL_MOUSEMOTION;
			move.motion.x = 30;
			move.motion.y = 40;

			// A left click fires both the Left Pressed and the Left Down binds, and the event
			// carries the mouse at the click position.
			Frame(input, click);
			Assert.Equal(2, log.Count);
			Assert.Equal(InputDevice.Mouse, log[0].Device);
			Assert.Equal(MouseButtons.Left, log[0].MouseBind.Value.Button);
			Assert.Equal(10, log[0].Mouse.X);
			Assert.Equal(KeyState.Pressed, log[0].Mouse.LeftButton.State);

			// The button is still held, so Down fires again with the moved mouse while LastX keeps
			// the previous 10; the Right release bind never fires.
			Frame(input, move);
			Assert.Equal(3, log.Count);
			Assert.Equal(30, log[2].Mouse.X);
			Assert.Equal(10, log[2].Mouse.LastX);
		}

		[Fact]
		public void AliasesAreOneValueAndSdlKeysMapToKeys()
		{
			Assert.Equal(Key.Escape, Key.Esc);
			Assert.Equal(Key.Backspace, Key.BackSpace);
			Assert.Equal(Key.Numpad2, Key.Keypad2);
			Assert.Equal(InputType.Press, InputType.Pressed);
			Assert.Equal(InputType.Release, InputType.Released);
			Assert.NotEqual(InputType.Press, InputType.Down);
			Assert.Equal(GamepadButtons.Up, GamepadButtons.DpadUp);
			Assert.Equal(GamepadButtons.Up, GamepadButtons.DPadUp);
			Assert.Equal(GamepadButtons.Select, GamepadButtons.Back);
			Assert.Equal(GamepadButtons.L, GamepadButtons.LeftShoulder);
			Assert.Equal(GamepadButtons.Any, GamepadButtons.All);
			Assert.Equal(InputCategory.PC, InputCategory.Typing);

			var input = new InputHandler();
			// Keypad Enter counts as Key.Enter.
			Frame(input, KeyEvent(true, SDL.SDL_Keycode.SDLK_KP_ENTER, SDL.SDL_Scancode.SDL_SCANCODE_KP_ENTER),
				KeyEvent(true, SDL.SDL_Keycode.SDLK_LESS, SDL.SDL_Scancode.SDL_SCANCODE_NONUSBACKSLASH));
			Assert.Equal(KeyState.Pressed, input.GetKey(Key.Enter).State);
			// A key without a member is its scancode with the 0x400000 flag.
			var other = (Key)(0x400000 | (int)SDL.SDL_Scancode.SDL_SCANCODE_NONUSBACKSLASH);
			Assert.Equal(KeyState.Pressed, input.GetKey(other).State);
			// A key without a member is named from its number.
			Assert.Equal("Key 100", other.GetName(false, false));
			Assert.Equal("Esc", Key.Esc.GetName(true, false));
		}
	}

	/// <summary>
	/// DisableParallelization keeps these tests from running alongside any other collection,
	/// because they start and stop SDL's game controller subsystem for the whole process.
	/// </summary>
	[CollectionDefinition("SDL game controllers", DisableParallelization = true)]
	public class GameControllerCollection
	{
	}

	/// <summary>
	/// Through an SDL virtual controller: SDL opens it as the handler asks.
	/// </summary>
	[Collection("SDL game controllers")]
	public class GamepadInputTests
	{
		const string sdl = "libSDL2-2.0.so.0";
		[DllImport(sdl)] static extern int SDL_InitSubSystem(uint flags);
		[DllImport(sdl)] static extern void SDL_QuitSubSystem(uint flags);
		[DllImport(sdl)] static extern void SDL_FlushEvents(SDL.SDL_EventType min, SDL.SDL_EventType max);
		[DllImport(sdl)] static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
		[DllImport(sdl)] static extern int SDL_JoystickDetachVirtual(int deviceIndex);
		[DllImport(sdl)] static extern int SDL_JoystickGetDeviceInstanceID(int deviceIndex);

		/// <summary>
		/// SDL_Event is a union in which the device, axis and button events share type and which,
		/// so setting them through cdevice serves all three.
		/// </summary>
		static SDL.SDL_Event Controller(SDL.SDL_EventType type, int which, int buttonOrAxis = 0, short value = 0)
		{
			var e = new SDL.SDL_Event();
			e.cdevice.type = type;
			e.cdevice.which = which;
			if (type == SDL.SDL_EventType.SDL_CONTROLLERAXISMOTION)
			{
				e.caxis.axis = (byte)buttonOrAxis;
				e.caxis.value = value;
			}
			else
			{
				e.cbutton.button = (byte)buttonOrAxis;
				e.cbutton.state = type == SDL.SDL_EventType.SDL_CONTROLLERBUTTONDOWN ? SDL.SDL_PRESSED : SDL.SDL_RELEASED;
			}
			return e;
		}

		[Fact]
		public void PluggedControllerTakesASlotAndItsButtonsFireBinds()
		{
			// SDL_InitSubSystem returns 0 on success.
			Assert.Equal(0, SDL_InitSubSystem(SDL.SDL_INIT_GAMECONTROLLER));
			// Returns the device index of the new virtual joystick, which the device-added event
			// uses; later events carry its instance ID instead.
			int index = SDL_JoystickAttachVirtual(1, 6, 15, 0);
			try
			{
				int id = SDL_JoystickGetDeviceInstanceID(index);
				var input = new InputHandler();
				var log = new List<InputEvent>();
				// Set before the pad connects; the check after connecting shows that the slot
				// keeps it.
				input.Gamepad(0).DisplayMappingWarning = true;
				input.SetDeadzoneProcessing(DeadzoneProcessingStyle.Radial);
				input.Bind(GamepadButtons.A, InputType.Pressed, log.Add, PlayerIndex.Two, -1);
				input.Bind(GamepadButtons.Any, InputType.Released, log.Add);
				input.Bind(GamepadButtons.LTrigger, InputType.Down, log.Add);
				// A bind for slot 1 must never fire, because the only pad takes slot 0; the bind
				// given -1 does fire for that pad.
				input.Bind(GamepadButtons.A, InputType.Pressed, e => Assert.Fail("bound to the second gamepad"), null, 1);

				InputTests.Frame(input, Controller(SDL.SDL_EventType.SDL_CONTROLLERDEVICEADDED, index));
				var pad = input.Gamepad(0);
				Assert.True(pad.Connected);
				Assert.True(pad.DisplayMappingWarning);
				Assert.Equal("Virtual Controller (Standard Gamepad)", pad.Name);
				Assert.False(input.Gamepad(1).Connected);

				InputTests.Frame(input, Controller(SDL.SDL_EventType.SDL_CONTROLLERBUTTONDOWN, id, (int)SDL.SDL_GameControllerButton.SDL_CONTROLLER_BUTTON_A),
					Controller(SDL.SDL_EventType.SDL_CONTROLLERAXISMOTION, id, (int)SDL.SDL_GameControllerAxis.SDL_CONTROLLER_AXIS_LEFTX, 16384),
					Controller(SDL.SDL_EventType.SDL_CONTROLLERAXISMOTION, id, (int)SDL.SDL_GameControllerAxis.SDL_CONTROLLER_AXIS_LEFTY, 3000));
				// Of the four binds, only A Pressed fires on this frame, and Info is 1 for
				// PlayerIndex.Two.
				var e = log.Single();
				Assert.Same(pad, e.Gamepad);
				Assert.Equal(1, e.Info);
				Assert.Equal(GamepadButtons.A, e.GamepadBind.Value.Button);
				Assert.True(pad[GamepadButtons.All].IsPressed);
				// Radial: the stick's distance past the dead zone, stretched to the full range.
				Assert.InRange(pad.LeftX, 0.33, 0.35);
				Assert.True(pad.LeftY > 0);

				// A trigger pulled past the threshold is a held button; a button let go fires Any.
				InputTests.Frame(input, Controller(SDL.SDL_EventType.SDL_CONTROLLERAXISMOTION, id, (int)SDL.SDL_GameControllerAxis.SDL_CONTROLLER_AXIS_TRIGGERLEFT, 16384),
					Controller(SDL.SDL_EventType.SDL_CONTROLLERBUTTONUP, id, (int)SDL.SDL_GameControllerButton.SDL_CONTROLLER_BUTTON_A));
				Assert.Equal(new[] { GamepadButtons.Any, GamepadButtons.LTrigger }, log.Skip(1).Select(x => x.GamepadBind.Value.Button).ToArray());

				// Removal disconnects the pad, resets its trigger and fires no bind.
				InputTests.Frame(input, Controller(SDL.SDL_EventType.SDL_CONTROLLERDEVICEREMOVED, id));
				Assert.False(pad.Connected);
				Assert.Equal(0, pad.LTrigger.State);
				Assert.Equal(3, log.Count);
			}
			finally
			{
				SDL_JoystickDetachVirtual(index);
				// Pending joystick and controller events are flushed so that none of them reach a
				// later test through the queue.
				SDL_FlushEvents(SDL.SDL_EventType.SDL_JOYAXISMOTION, SDL.SDL_EventType.SDL_CONTROLLERDEVICEREMAPPED);
				SDL_QuitSubSystem(SDL.SDL_INIT_GAMECONTROLLER);
			}
		}
	}
}
