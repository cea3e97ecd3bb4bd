/*
 * Finds the icon texture for the first bind that matches a bind type. Outside the PC input
 * category the Gamepad flag is added to the type. The handler's binds are then scanned in order,
 * and the first matching gamepad or keyboard bind yields a texture; null means nothing matched.
 */
using Brivizo;

namespace LD32
{
    public static class InputHandlerExtensions
    {
        public static Texture GetTextureForBind(this InputHandler handler, ContentManager content, BindType type)
        {
            if (Engine.InputCategory != InputCategory.PC)
                type |= BindType.Gamepad;
            foreach (var bind in handler.Binds)
            {
                // Info must equal the whole flag value, so once the Gamepad flag is added, only
                // binds stored with that flag match.
                if (bind.Info != (int)type)
                    continue;
                if (bind.Device == InputDevice.Gamepad)
                {
                    // If the bind is not a GamepadBind, the nullable stays empty and the loop
                    // moves on to the next bind.
                    var gp = bind as GamepadBind?;
                    if (gp.HasValue)
                        return InputHandler.GetTexture(content, Engine.InputCategory, gp.Value.Button);
                }
                else if (bind.Device == InputDevice.Keyboard)
                {
                    var key = bind as KeyBind?;
                    if (key.HasValue)
                        return InputHandler.GetTexture(content, key.Value.VirtualKey);
                }
            }
            return null;
        }
    }
}
