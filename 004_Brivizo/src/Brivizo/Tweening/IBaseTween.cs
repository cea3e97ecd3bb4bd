using Brivizo.Easing;
using System;
namespace Brivizo.Tweening
{
    ///<summary>
    ///Describes the interface for the base type used by all tweens
    ///in the system.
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
    public interface IBaseTween
    {
        ///<summary>
        /// Updates this object including any independently controlled properties
        /// such as local TimeSeconds.
        ///</summary>
        /// <returns>Returns a value indicating whether to remove the tween from its queue</returns>
		bool Tick(double elapsedSeconds);

        ///<summary>
        /// Gets or sets the currect time seconds. This is the time
        /// in seconds since the object was started. Use for value override,
        /// that is for calculating a different value this tween has
        /// independently.
        /// Internally represents the time the tween always started. This is
        /// set once per Start call just before the OnStart callback.
        ///</summary>
		double StartTime { get; set; }

        ///<summary>
        /// Sets a callback representing the function to call when the animation
        /// completes.
        ///</summary>
		IBaseTween OnFinish(Action callback);

        ///<summary>
        /// Sets a callback representing the function to call when the animation
        /// begins.
        ///</summary>
		IBaseTween OnStart(Action callback);

        ///<summary>
        /// Explictly associates the ITween with the ITweenManager which will
        /// call its Tick functionality.
        ///</summary>
		IBaseTween ManagedBy(ITweenManager manager);

        ///<summary>
        /// Begins the animation for the object. For
        /// animations that are cancelled, paused or resumed
        /// this will restart the animation.
        /// The animation is normalized to the current time
        /// of progress, meaning if paused the animation
        /// resumes from the paused position.
        ///</summary>
		IBaseTween Start();

        /// <summary>
        /// Stops the animation if playing. IsPlaying will return
        /// false once this has been called.
        /// </summary>
		void Cancel();

        /// <summary>
        /// Pauses the animation, keeping the state at the
        /// most recent animation step. Must be started (see Begin) to have an
        /// effect.
        /// </summary>
		void Pause();

        /// <summary>
        /// Resumes the animation from its current position, does
        /// not finish the animation and continues. Used after the pause 
        /// method has been called OR the animation in incomplete.
        /// </summary>
		void Resume();

        /// <summary>
        /// Manually snaps the tween to a completed state,
        /// forcing the ending (100%) value to be applied.
        /// </summary>
		void Finish();

        ///<summary>
        /// Gets the reference to the manager associated with this tween.
        ///</summary>
		ITweenManager Manager { get; }

        /// <summary>
        /// Gets the state of the tween, either Stopped, Playing or Paused.
        /// </summary>
        TweenState State { get; }

        /// <summary>
        /// Gets the progress of the tween normalized between 0-1.
        /// </summary>
        double Progress { get; }
    }
}
