// Namespaces that files of the game import but that hold nothing.
namespace LoreFinder.Tiles { }
namespace LoreFinder.Liquids { }
namespace LoreFinder.Drops { }
namespace LoreFinder.Entities.NPCs { }
namespace LoreFinder.Control { }
namespace LoreFinder.Tweening { }
namespace LoreFinder.Physics { }
namespace LoreFinder.Lights { }
namespace LoreFinder.Graphics.Enums { }
namespace LoreFinder.Graphics.Pixel { }
namespace LoreFinder.GameImplementation.Entities.Characters { }
