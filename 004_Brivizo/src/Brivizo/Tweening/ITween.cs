using System;
using Brivizo.Easing;
namespace Brivizo.Tweening
{
    ///<summary>
    ///Describes the interface for a tween where the tween doesn't provide
    ///the implement on how to apply the lerp itself. Values are returned
    ///based on time progression.
    ///<para />
    ///Member function calls can be chained, for instance the following
    ///example is valid:
    ///<code>
    ///   MyTween
    ///      .Duration(3.0)
    ///      .Finish()
    ///      .OnStart(() =&gt; Console.WriteLine("Starting..."))
    ///      .OnFinish(() =&gt; Console.WriteLine("Finished."))
    ///      .Start();
    ///</code>
    ///<para />
    ///Calling Finish will force the animation to stop at 100% completion.
    ///</summary>
    public interface ITween : IBaseTween
    {
        ///<summary>
        /// Specifies the amount of time for the animation to run in seconds.
        ///</summary>
		ITween Duration(double seconds);

        ///<summary>
        /// Applies a normalized (0-1) interpolation function to progress inputs. This
        /// provides easing and graph functionality.
        ///</summary>
		ITween Ease(IEasing formula);

        ///<summary>
        /// Delays the animation by the specified amount of time.
        ///</summary>
		ITween Delay(double seconds);
    }
}
