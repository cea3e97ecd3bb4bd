using System;

namespace Brivizo.Gui
{
	/// <summary>
	/// A range of the text of a ScreenString, from where it was started (InitialIndex) to where it
	/// was taken (FinalIndex), in either order. OnChange is raised when either end moves.
	/// </summary>
	public class TextSelection
	{
		readonly ScreenString screenString;
		int initialIndex, finalIndex;

		public TextSelection(ScreenString screenString)
		{
			this.screenString = screenString;
		}

		public event Action<TextSelection> OnChange;

		public int InitialIndex
		{
			get { return initialIndex; }
			set { Set(value, finalIndex); }
		}

		public int FinalIndex
		{
			get { return finalIndex; }
			set { Set(initialIndex, value); }
		}

		public int Start
		{
			get { return Math.Min(initialIndex, finalIndex); }
		}

		public int End
		{
			get { return Math.Max(initialIndex, finalIndex); }
		}

		public int Length
		{
			get { return End - Start; }
		}

		/// <summary>
		/// The chars selected, markup included.
		/// </summary>
		public string Text
		{
			get
			{
				var value = screenString.Value ?? string.Empty;
				var start = Math.Min(Start, value.Length);
				return value.Substring(start, Math.Min(End, value.Length) - start);
			}
		}

		public void Clear()
		{
			Set(0, 0);
		}

		void Set(int initial, int final)
		{
			if (initial == initialIndex && final == finalIndex)
				return;
			initialIndex = initial;
			finalIndex = final;
			if (OnChange != null)
				OnChange(this);
		}
	}
}
