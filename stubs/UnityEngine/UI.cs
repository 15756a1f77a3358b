// Stand-in for Unity's UI base types: UIBehaviour (the engine's UI callbacks), CanvasScaler, and
// UnityEvent/UnityAction.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    // The engine sends these by name (see Lifecycle); subclasses override them.
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
        protected virtual void OnRectTransformDimensionsChange() { }
    }
}

namespace UnityEngine.UI
{
    public class CanvasScaler : EventSystems.UIBehaviour { }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> m_Listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => m_Listeners.Add(call);
        public void RemoveListener(UnityAction call) => m_Listeners.Remove(call);

        // Listeners added or removed during the call take effect from the next one.
        public void Invoke()
        {
            foreach (UnityAction call in m_Listeners.ToArray()) call?.Invoke();
        }
    }
}
