/*
 * Input callbacks a scene implements, each given the game time. Cancel returns a bool, and
 * DisableInput can be queried.
 */
using System;

namespace LD32
{
	public interface ISceneInput
	{
		void Move(Direction direction, PressType type, TimeSpan gameTime);

		void MouseDown(TimeSpan gameTime);

		void MouseUp(TimeSpan gameTime);

		void AnyKey(TimeSpan gameTime);

		void Confirm(TimeSpan gameTime);

		bool Cancel(TimeSpan gameTime);

		void Help(TimeSpan gameTime);

		bool DisableInput { get; }
	}
}
