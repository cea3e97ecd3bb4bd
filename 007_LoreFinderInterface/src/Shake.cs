/*
 * Produces a decaying random offset vector for shaking. The constructor picks a first random
 * direction. Each Update advances time and scales amount by a fade that falls from 1 to 0, or
 * rises when Reversed is set, optionally passed through Ease. It also picks a new direction every
 * frequency interval. Once duration is reached, Update returns zero.
 */
using Brivizo;
using Brivizo.Easing;
using System;

namespace LoreFinderInterface
{
	public class Shake
	{
		private double amount;
		private float time;
		private int shake;

		private float duration;
		private float frequency;

		private Random random;

		private Vector2 vector;
		private Vector2 direction;



		public bool Reversed { get; set; }

		public EasingFormula Ease { get; set; }



		public Shake(double amount, TimeSpan frequency, TimeSpan duration, Random random = null)
		{
			this.time = 0;
			this.duration = (float)duration.TotalSeconds;
			this.amount = amount;
			this.frequency = (float)frequency.TotalSeconds;

			if (random == null)
				random = new RNG();
			this.random = random;

			direction = GetDirection();
			vector = direction * amount;
		}



		public Vector2 Update(TimeSpan elapsed)
		{
			var elapsedTime = (float)elapsed.TotalSeconds;

			time += elapsedTime;

			if (time >= duration)
			{
				time = duration;
				vector = Vector2.Zero;

				return vector;
			}

			var fade = Reversed ? time / duration : 1f - (time / duration);
			if (Ease != null)
				fade = Ease.EaseF(fade);

			var power = amount * fade;

			// Example: with a frequency of 0.05 s and a time of 0.12 s, the index is 2, and the
			// direction changes only when this index grows.
			var currentShake = (int)(time / frequency);
			if (currentShake > shake)
			{
				shake = currentShake;
				direction = GetDirection();
			}

			vector = direction * power;

			return vector;
		}

		private Vector2 GetDirection()
		{
			return Vector2.Random(random);
		}



		public Vector2 Vector
		{
			get { return vector; }
		}

		public bool Ended
		{
			get { return time >= duration; }
		}
	}
}
