/*
 * Contract of the plugin world generator: BeginGenerate starts a run over a chunk grid, whose
 * chunks, size, water and temperature settings are then read back.
 */
using System;
using Brivizo;
using Shards.Entities;

namespace Shards.Environment
{
	public interface IWorldGenerator
	{
		IGenerationProgress BeginGenerate(int chunkWidth, int chunkHeight);

		Chunk[,] Chunks { get; }
        int ChunkWidth { get; }
        int ChunkHeight { get; }
		double WaterHeight { get; }
		double LowTemperature { get; }
		double HighTemperature { get; }
        double ShallowWaterRange { get; }

        Resumable GenerateChunk(int x, int y);
		Chunk GetChunk(int x, int y);
		Tile this[int x, int y] { get; }
	}
}
