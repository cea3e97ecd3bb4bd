namespace Brivizo.Tweening
{
    ///<summary>
    ///Declares an object that manages any amount of independent tweens
    ///and updates them each manager tick.
    ///</summary>
    public interface ITweenManager
	{
        ///<summary>
        /// Updates the tweening collection based on the total seconds
        /// time that has elapsed. Calls tick.
        ///</summary>
        /// <param name="time">Time in seconds that has elapsed.</param>
		void Update(double time);
       
        ///<summary>
        /// Adds a tween to this collection of active tweens. Will
        /// put it at the end of the overall queue for update ordering.
        ///</summary>
		void Add(IBaseTween tween);

        ///<summary>
        /// Uses the elapsed time (which may not be current, that is there
        /// may be a period of time skipped, such as when the tween is activated)
        /// to re-activate a tween and add it back to the ticking collection.
        ///</summary>
		void Resume(IBaseTween tween, double elapsed);

        ///<summary>
        /// Removes a tween from this collection of active tweens.
        ///</summary>
		void Remove(IBaseTween tween);
	}
}
