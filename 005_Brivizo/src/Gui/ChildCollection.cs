using System.Collections;
using System.Collections.Generic;

namespace Brivizo.Gui
{
	/// <summary>
	/// The children of a widget in the order they were added; a child added with a name can be
	/// looked up by it.
	/// </summary>
	public class ChildCollection : IEnumerable<IWidget>
	{
		private readonly List<IWidget> widgets = new List<IWidget>();
		private readonly Dictionary<string, IWidget> named = new Dictionary<string, IWidget>();

		/// <summary>
		/// Throws ArgumentException when a child of that name is there already.
		/// </summary>
		public void Add(string name, IWidget widget)
		{
			named.Add(name, widget);
			widgets.Add(widget);
		}

		public void Add(IWidget widget)
		{
			widgets.Add(widget);
		}

		public void Remove(IWidget widget)
		{
			widgets.Remove(widget);
			foreach (var pair in named)
			{
				if (pair.Value == widget)
				{
					named.Remove(pair.Key);
					break;
				}
			}
		}

		public IWidget this[string name]
		{
			get { return named[name]; }
		}

		public IEnumerator<IWidget> GetEnumerator()
		{
			return widgets.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return widgets.GetEnumerator();
		}
	}
}
