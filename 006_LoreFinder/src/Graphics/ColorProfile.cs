/*
 * A fixed palette whose colours are parsed from hex strings when a ColorProfile is created and
 * exposed through read-only getters. The cutscene multiplies ScrollPickupPower by its fade alpha
 * for the closing text.
 */
using Brivizo;

namespace LoreFinder.Graphics
{
    public class ColorProfile
    {
        public ColorProfile()
        {
        }

        public Color ScrollPickupBackground { get { return scrollPickupBackground; } }
        public Color ScrollPickupText { get { return scrollPickupText; } }
        public Color ScrollPickupPower { get { return scrollPickupPower; } }
        public Color TutorialText { get { return tutorialText; } }

        Color scrollPickupBackground = Color.FromHex("2d1935", true);
        Color scrollPickupText = Color.FromHex("e5debd", true);
        Color scrollPickupPower = Color.FromHex("dcbdff", true);

        Color tutorialText = Color.FromHex("ffffff", true);
    }
}
