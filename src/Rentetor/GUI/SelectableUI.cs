using System.Collections.Generic;
using Rentetor.Tools.References;
using UnityEngine;

namespace Rentetor.Tools.GUI
{
    /// <summary>
    /// One view of an item.
    /// </summary>
    public abstract class SelectableUiElement<T> : MonoBehaviour
    {
        protected abstract void SetUp(T instance);

        public void SetInstance(T instance) => SetUp(instance);
    }

    /// <summary>
    /// Shows one item.
    /// </summary>
    public abstract class SelectableUI<TItem> : MonoBehaviour
    {
        public TItem Instance { get; private set; }

        public virtual void SetInstance(TItem item) => Instance = item;
    }

    /// <summary>
    /// Shows one item through each of its elements; another item resets them first (an element
    /// set to null lets go of what it showed), the same item is only shown again.
    /// </summary>
    public class SelectableUI<TItem, TReference, TElement> : SelectableUI<TItem>
        where TItem : class
        where TReference : Reference<TItem>
        where TElement : SelectableUiElement<TItem>
    {
        [SerializeField] private List<TElement> _elements = new List<TElement>();

        public override void SetInstance(TItem item)
        {
            if (Instance != item)
                SetElements(null);

            base.SetInstance(item);
            SetElements(item);
        }

        private void SetElements(TItem item)
        {
            foreach (TElement element in _elements)
                element.Safe()?.SetInstance(item);
        }
    }

    /// <summary>
    /// Shows in its UI whatever its reference holds, and follows its changes while enabled.
    /// </summary>
    public class SelectableUIBridge<TItem, TReference, TElement, TUI> : MonoBehaviour
        where TItem : class
        where TReference : Reference<TItem>
        where TElement : SelectableUiElement<TItem>
        where TUI : SelectableUI<TItem, TReference, TElement>
    {
        [SerializeField] private TReference _reference;
        [SerializeField] private TUI _ui;

        private System.Action _onReferenceChangeCallback;
        private System.Action OnReferenceChangeCallback => _onReferenceChangeCallback ??= OnReferenceChange;

        protected virtual void OnEnable()
        {
            _reference.Safe()?.Listen(this, OnReferenceChangeCallback, true);
            OnReferenceChange();
        }

        protected virtual void OnDisable() => _reference.Safe()?.Listen(this, OnReferenceChangeCallback, false);

        private void OnReferenceChange() => _ui.Safe()?.SetInstance(_reference.Safe()?.GetObject());
    }
}
