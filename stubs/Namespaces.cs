// Stand-ins for the packages that the scripts import and use nothing from, or only a type name:
// empty namespaces, compiled with src/ so that their using lines resolve. Not the real packages.
namespace Cinemachine { }

namespace Gamelogic.Grids { }

namespace MalbersAnimations { }

namespace MalbersAnimations.Conditions { }

namespace MalbersAnimations.Controller.AI
{
    public class MAnimalBrain : UnityEngine.MonoBehaviour { }
}
