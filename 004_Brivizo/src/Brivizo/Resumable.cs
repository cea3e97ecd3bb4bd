using System;
using System.Collections.Generic;

namespace Brivizo
{
	/// <summary>
	/// Work done a step at a time: each Resume runs it to its next yield, until it is Done.
	/// </summary>
	public abstract class Resumable
	{
		public bool Done { get; protected set; }

		/// <summary>
		/// Runs one step; false once the work is done.
		/// </summary>
		public abstract bool Resume();
	}

	/// <summary>
	/// Steps through the enumerator that an <see cref="IResumable"/>'s Start gives.
	/// </summary>
	public class Resumable<T> : Resumable where T : IResumable
	{
		IEnumerator<int> steps;

		public Resumable(T value)
		{
			Value = value;
		}

		/// <summary>
		/// The work being done.
		/// </summary>
		public T Value { get; private set; }

		/// <summary>
		/// Runs when the last step has been taken.
		/// </summary>
		public event Action<Resumable<T>> OnFinish;

		public override bool Resume()
		{
			if (Done)
				return false;
			if (steps == null)
				steps = Value.Start().GetEnumerator();
			if (steps.MoveNext())
				return true;
			Done = true;
			steps.Dispose();
			if (OnFinish != null)
				OnFinish(this);
			return false;
		}
	}
}
