// Namespaces the scripts import that hold no type of their own.
namespace Belmera.Common.Achievements { }
namespace Belmera.Core { }
namespace Belmera.UI { }
namespace Belmera.Game.Arrow { }
namespace Belmera.Game.Job { }
namespace Belmera.Game.Conditions { }
namespace Belmera.Game.Extensions { }
namespace Belmera.Game.LevelObject.Components.Builder { }
namespace Belmera.Game.LevelObject.Components.Animation { }
namespace Playground.UI.LocalizationWindow { }
