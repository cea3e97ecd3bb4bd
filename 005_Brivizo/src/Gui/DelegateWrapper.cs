namespace Brivizo.Gui
{
	/// <summary>
	/// A delegate with the object that registered it.
	/// </summary>
	public class DelegateWrapper<T>
	{
		public readonly T Delegate;
		public readonly object Owner;

		public DelegateWrapper(T del, object owner)
		{
			this.Delegate = del;
			this.Owner = owner;
		}
	}
}
