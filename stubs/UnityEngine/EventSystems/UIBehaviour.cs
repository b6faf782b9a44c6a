// Stand-in for Unity's UnityEngine.EventSystems bases: UIBehaviour and BaseRaycaster (no pointer events are raised).
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour { }

    public abstract class BaseRaycaster : UIBehaviour { }
}
