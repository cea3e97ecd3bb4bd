using System;

namespace Brivizo.Tweening
{
	/// <summary>
	/// Tweens a value that the caller reads and writes through delegates, blended by the given
	/// function. Without a getter the value starts at default(T) unless From is given.
	/// </summary>
	public class TweenGeneric<T> : BaseTween<T>
	{
		readonly Func<T> getter;
		readonly Action<T> setter;
		readonly Func<T, T, double, T> lerp;
		T value;

		public TweenGeneric(Func<T> get, Action<T> set, Func<T, T, double, T> lerp, ITweenManager manager = null) : base(manager)
		{
			getter = get;
			setter = set;
			this.lerp = lerp;
		}

		protected override T Lerp(T from, T to, double alpha)
		{
			return lerp(from, to, alpha);
		}

		protected override T Value
		{
			get { return getter != null ? getter() : value; }
			set
			{
				this.value = value;
				setter(value);
			}
		}
	}
}
