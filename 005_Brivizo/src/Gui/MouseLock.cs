/*
 * Wraps one InputZone, given at construction, in a public field.
 */
using Brivizo;
using Brivizo.Gui;

namespace Brivizo.Gui
{
    public class MouseLock
    {
        public InputZone Zone;

        public MouseLock(InputZone zone)
        {
            this.Zone = zone;
        }
    }
}
