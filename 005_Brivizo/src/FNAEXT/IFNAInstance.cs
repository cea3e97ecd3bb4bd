namespace Brivizo.FNAEXT
{
	/// <summary>
	/// An instance of the FNA back end that FNAAudio.CheckEnded polls once a frame.
	/// </summary>
	internal interface IFNAInstance
	{
		/// <summary>
		/// Stops the instance, and so removes it from its manager, once it has played to its end.
		/// </summary>
		void CheckEnded();
	}
}

// BufferedSoundInstance.cs and FNAExtensions.cs import this namespace; nothing of it is called.
namespace Brivizo.Util { }
