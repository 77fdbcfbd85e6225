// Stand-ins for three outside assets the game imports but never calls: empty namespaces, so the usings resolve.
namespace DG.Tweening { internal static class Unused { } }      // DOTween
namespace DialogueEditor { internal static class Unused { } }   // Dialogue Editor
namespace SpriteMan3D.Core { internal static class Unused { } } // SpriteMan3D
