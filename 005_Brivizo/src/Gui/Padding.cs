namespace Brivizo.Gui
{
	/// <summary>
	/// Space kept free inside a widget's edges.
	/// </summary>
	public struct Padding
	{
		public double Left, Top, Right, Bottom;

		public double Horizontal { get { return Left + Right; } }
		public double Vertical { get { return Top + Bottom; } }
	}

	/// <summary>
	/// Which sides of a widget follow its content.
	/// </summary>
	public enum AutoSizing
	{
		None,
		Both,
		Width,
		Height
	}

	/// <summary>
	/// An enum value that converts implicitly from the enum.
	/// </summary>
	public struct ImplicitEnum<T> where T : struct
	{
		public readonly T Value;

		public ImplicitEnum(T value)
		{
			this.Value = value;
		}

		public static implicit operator ImplicitEnum<T>(T value)
		{
			return new ImplicitEnum<T>(value);
		}
	}
}
