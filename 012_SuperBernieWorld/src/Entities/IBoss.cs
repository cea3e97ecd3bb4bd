/*
 * Boss contract; Physics exempts any IBoss from rose projectile kills.
 */
using System;
using Brivizo;

namespace SuperBernieWorld.Entities
{
	public interface IBoss
	{
		// Replaces the normal texture
		Func<SubTexture> TextureOverride { get; set; }
		bool IsFlamingHotCheeto { get; }
		void SetDifficulty(int n);
	}
}
