// Replacement for outside libraries that src only names in a using line and never calls: each namespace, with nothing of the library in it.
// A namespace with no type in it is not seen from another assembly (src compiles apart from stubs),
// so each holds one empty internal marker, which src cannot see or use.
namespace DG.Tweening { internal static class NamespaceMarker { } }
namespace HutongGames.PlayMaker { internal static class NamespaceMarker { } }
namespace HutongGames.PlayMaker.Actions { internal static class NamespaceMarker { } }
namespace Pathfinding { internal static class NamespaceMarker { } }
namespace Prime31 { internal static class NamespaceMarker { } }
namespace SimpleJSON { internal static class NamespaceMarker { } }
namespace HeathenEngineering.Tools { internal static class NamespaceMarker { } }
namespace CocosMarket { internal static class NamespaceMarker { } }
namespace LA_CanvasManager { internal static class NamespaceMarker { } }
