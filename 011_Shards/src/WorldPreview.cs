/*
 * Starts a world generation run on a 256 by 256 chunk grid and, once it is done, draws the result
 * into a texture with one pixel per chunk. Update is polled each frame: it advances the run,
 * prints the message when it changes and builds the texture once. Each pixel's colour comes from
 * the biome, or from the base terrain for other biomes, and is then shaded by height against the
 * water level.
 */
using System;
using Brivizo;
using Shards.Environment;

namespace Shards
{
    public class WorldPreview : IDisposable, IGameComponent
    {
        public Texture Texture { get; protected set; }
        public IGenerationProgress Progress { get; protected set; }
        public IWorldGenerator World { get; protected set; }

        public WorldPreview(IWorldGenerator world)
        {
            World = world;
            // One constant sizes both the chunk grid and the canvas, so chunk (x, y) maps to pixel
            // (x, y).
            Progress = World.BeginGenerate(size, size);
        }

        public void Render(TimeSpan gameTime, TimeSpan elapsed)
        {

        }

        public void Update(TimeSpan gameTime, TimeSpan elapsed)
        {
            Progress.Update();

            if (Progress != null)
            {
                Progress.Update();

                // A line is printed only when the message changes; a Progress of 0.456 prints as
                // 45%.
                if (Progress.Message != null && Progress.Message != lastMessage)
                {
                    lastMessage = Progress.Message;

                    Console.WriteLine((Calc.Floor(Progress.Progress * 100)) + "%: " + lastMessage);
                }

                // The Texture null check makes this run once, although Done stays true on later
                // frames.
                if (Progress.Done && Texture == null)
                {
                    CreateTexture();
                }
            }
        }

        private void CreateTexture()
        {
            Canvas canvas = new Canvas(size, size);
            CanvasPixelData data = new CanvasPixelData(size, size);

            for (int y = 0; y < World.ChunkHeight; y++)
            {
                for (int x = 0; x < World.ChunkWidth; x++)
                {
                    var chunk = World.Chunks[x, y];
                    Color color;

                    // Mountains, lakes, rivers, ocean and forest get fixed colours; any other
                    // biome uses the base terrain colours, as Chunk.ColorFromTerrain does.
                    switch (chunk.Biome)
                    {
                        case Biome.Mountains:
                            color = Color.Gray.Mix(Color.Black, 0.66);
                            break;
						case Biome.Lake:
						case Biome.River:
							color = Color.Blue.Mix(Color.Cyan, 0.2);
							break;
                        case Biome.Ocean:
                            color = Color.Blue.Mix(Color.Black, 0.2);
                            break;
                        case Biome.Forest:
                            color = Color.OfficeGreen.Mix(Color.Black, 0.35);
                            break;
                        default:
                            switch (chunk.Terrain)
                            {
                                default:
                                    color = Color.Transparent;
                                    break;
                                case BaseTerrain.Grass:
                                    color = Color.OfficeGreen;
                                    break;
                                case BaseTerrain.Sand:
                                    color = Color.SandyBrown;
                                    break;
                                case BaseTerrain.Dirt:
                                    color = Color.Brown;
                                    break;
                                case BaseTerrain.Stone:
                                    color = Color.Gray;
                                    break;
                                case BaseTerrain.Snow:
                                    color = Color.White;
                                    break;
                            }
                            break;
                    }

                    // Below the shallow range the colour is darkened, within it it shades from
                    // black to gray toward the surface, and above water it shades from gray to
                    // white toward height 1.
                    if (chunk.Height < World.WaterHeight - World.ShallowWaterRange)
                    {
                        color = color.Mix(Color.Black, 0.33);
                    }
                    else if (chunk.Height <= World.WaterHeight)
                    {
                        // With WaterHeight 0.5 and ShallowWaterRange 0.1, height 0.45 gives 1 -
                        // 0.05 / 0.1 = 0.5, halfway from black to gray.
                        Color waterColor = Color.Lerp(Color.Black, Color.Gray, 1 - (World.WaterHeight - chunk.Height) / World.ShallowWaterRange);
                        color = waterColor.Mix(color, 0.67);
                    }
					else if (!chunk.FreshWater)
                    {
						// With WaterHeight 0.5, height 0.75 gives 0.25 / 0.5 = 0.5, halfway from
						// gray to white.
						var waterColor = Color.Lerp(Color.Gray, Color.White, (chunk.Height - World.WaterHeight) / (1 - World.WaterHeight));
						color = color.Mix(waterColor, 0.5);
                    }
					else
                    {
						// Lakes and rivers above water blend in the opposite order, with the 0.67
						// weight of the shallow band.
						var waterColor = Color.Lerp(Color.Gray, Color.White, (chunk.Height - World.WaterHeight) / (1 - World.WaterHeight));
						color = waterColor.Mix(color, 0.67);
                    }

                    data[x, y, 0] = color.R;
                    data[x, y, 1] = color.G;
                    data[x, y, 2] = color.B;
                    data[x, y, 3] = 255;
                }
            }

            canvas.SetPixelData(data);

            Texture = new Texture(canvas);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Later calls return early, and the texture is released only through Dispose(), not
            // from the finalizer.
            if (disposed)
            {
                return;
            }
            if (disposing)
            {
                if (Texture != null)
                {
                    Texture.Dispose();
                }
            }

            disposed = true;
        }

        ~WorldPreview()
        {
            Dispose(false);
        }

        private const int size = 256;

        private string lastMessage;
        private bool disposed;
    }
}
