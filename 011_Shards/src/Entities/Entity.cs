/*
 * Entity with an integer type and a tile position, each held in a Saved wrapper whose Save flag
 * starts true. The properties read and write the wrapped values.
 */
using System;
using Brivizo;

namespace Shards.Entities
{
	public class Entity
	{
		protected Saved<int> _entityType = new Saved<int>();
		protected Saved<int> _x = new Saved<int>();
		protected Saved<int> _y = new Saved<int>();

        public Entity(int type, int x, int y)
        {
            Type = type;
            X = x;
            Y = y;
        }

		public int Type
		{
			get { return _entityType.Value; }
			set { _entityType.Value = value; }
		}

		public int X
		{
			get { return _x.Value; }
			set { _x.Value = value; }
		}

		public int Y
		{
			get { return _y.Value; }
			set { _y.Value = value; }
		}
    }
}
