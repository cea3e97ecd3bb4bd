/*
 * Holds a grid of chunks and reads tiles from it by world coordinates. BeginGenerate stops any
 * running WorldGen, starts a new one for this World, and returns it as the progress handle.
 * FinishedGenerating copies chunks and water and temperature values from a WorldGen; until it
 * runs, Chunks is null. GenerateChunk and the tile indexer both map out-of-range coordinates back
 * into the grid through Wrap.
 */
using Shards.Environment;
using Brivizo;

namespace Shards.Generator
{
	public class World : IWorldGenerator
	{
		public double ShallowWaterRange { get; protected set; }
		public double WaterHeight { get; protected set; }
		public double LowTemperature { get; protected set; }
		public double HighTemperature { get; protected set; }
		public int ChunkWidth { get; set; }
		public int ChunkHeight { get; set; }
		public int TileWidth { get; set; }
		public int TileHeight { get; set; }

		public Chunk[,] Chunks { get { return chunks; } }
		private Chunk[,] chunks;
		private WorldGen generator;

		public World() {}

		public IGenerationProgress BeginGenerate( int chunkWidth, int chunkHeight )
		{			
			this.ChunkWidth = chunkWidth;
			this.ChunkHeight = chunkHeight;
			// Tile dimensions are the chunk counts times Chunk.Size.
			this.TileWidth = chunkWidth * Chunk.Size;
			this.TileHeight = chunkHeight * Chunk.Size;

			// Stopping the old generator first keeps only one generation running before its field
			// is replaced.
			if ( generator != null )
			{
				generator.Stop();
			}

			generator = new WorldGen( this );
			generator.Begin( chunkWidth, chunkHeight );

			return generator;
		}

		public void FinishedGenerating( WorldGen gen )
		{
			this.chunks = gen.Chunks;
			this.ShallowWaterRange = gen.ShallowWaterRange;
			this.WaterHeight = gen.WaterHeight;
			this.LowTemperature = gen.LowTemperature;
			this.HighTemperature = gen.HighTemperature;
		}

		public Resumable GenerateChunk( int x, int y )
		{
			Chunk chunk = GetChunk( x, y );

			// The generator is created once per chunk and reused on later calls; it is given the
			// right, lower and diagonal neighbours.
			if ( chunk.Generator == null )
			{
				chunk.Generator = new Resumable<ChunkGenerator>( new ChunkGenerator( 
					chunk, GetChunk( x + 1, y ), GetChunk( x, y + 1 ), 
					GetChunk( x + 1, y + 1 ), generator ) );
			}

			return chunk.Generator;
		}

		public Chunk GetChunk( int x, int y )
		{
			if ( x < 0 || x >= ChunkWidth )
			{
				x = x.Wrap( ChunkWidth );
			}
			if ( y < 0 || y >= ChunkHeight )
			{
				y = y.Wrap( ChunkHeight );
			}
			return Chunks[x, y];
		}

		public Tile this[int x, int y]
		{
			get
			{
				// Integer division truncates toward zero, so negative coordinates step down one
				// chunk: x = -1 gives cx = -1 and tx = Size - 1.
				int cx = x / Chunk.Size;
				if ( x < 0 && x % Chunk.Size != 0 )
				{
					cx--;
				}
				int cy = y / Chunk.Size;
				if ( y < 0 && y % Chunk.Size != 0 )
				{
					cy--;
				}
				int tx = x - cx * Chunk.Size;
				int ty = y - cy * Chunk.Size;

				if ( cx < 0 || cx >= ChunkWidth )
				{
					cx = cx.Wrap( ChunkWidth );
				}
				if ( cy < 0 || cy >= ChunkHeight )
				{
					cy = cy.Wrap( ChunkHeight );
				}
				
				Chunk chunk = Chunks[cx, cy];

				// A missing chunk or an unfinished generator yields default(Tile) instead of
				// reading the chunk arrays.
				if ( chunk == null || chunk.Generator == null || !chunk.Generator.Done )
				{
					return default( Tile );
				}
				else
				{
					return new Tile( x, y,
						chunk.BaseTiles[tx,ty], 
						chunk.OverlaidTiles[tx,ty], 
						chunk.Heights[tx,ty] );
				}
			}
		}
	}
}
