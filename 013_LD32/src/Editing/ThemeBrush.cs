/*
 * A brush that changes nothing: it returns no data layer, its Draw and SwitchTheme overrides are
 * empty, and it reports layer 6.
 */
using System;

namespace LD32.Editing
{
	public class ThemeBrush : Brush
	{
		public override EditLayer GetDataLayer(LayerData data)
		{
			return null;
		}

		public override void Draw(LayerData data, int theme, Level level, LevelScene scene, int x, int y)
		{
		}

		public override void SwitchTheme(LayerData data, Level level, int x, int y, int theme)
		{
		}

		public override int Layer
		{
			get
			{
				return 6;
			}
		}
		public override bool VerticallyArranged
		{
			get
			{
				return false;
			}
		}
	}
}
