using System.Collections.Generic;
using Rentetor.Tools.References;
using UnityEngine;

namespace Rentetor.Tools.GUI
{
    /// <summary>
    /// Shows a list through one pooled controller item a list entry, with separators between them
    /// when <see cref="UseSeparator"/>; rebuilt when <see cref="DataSource"/> changes or on <see cref="OverrideItems"/>.
    /// </summary>
    public abstract class ListUIController<TItem, TControllerItem> : DataSourceView<TItem>
        where TControllerItem : UIControllerItem<TItem>
    {
        private readonly List<TControllerItem> _items = new List<TControllerItem>();
        private readonly List<PoolableTransform> _separators = new List<PoolableTransform>();

        protected abstract Pooler<TControllerItem> Pooler { get; }
        protected abstract Pooler<PoolableTransform> PoolerSeparator { get; }
        protected abstract bool UseSeparator { get; }

        /// <summary>
        /// Rows already shown are set up again in place; rows left over go back to the pool.
        /// </summary>
        public override void OverrideItems(IEnumerable<TItem> items)
        {
            foreach (PoolableTransform separator in _separators)
                PoolerSeparator.Free(separator);
            _separators.Clear();

            int count = 0;
            foreach (TItem item in items)
            {
                if (count > 0 && UseSeparator)
                {
                    PoolableTransform separator = PoolerSeparator.Get();
                    Place(separator.transform);
                    _separators.Add(separator);
                }

                if (count == _items.Count)
                    _items.Add(Pooler.Get());

                TControllerItem row = _items[count++];
                Place(row.transform);
                row.SetInstance(item);
            }

            for (int i = _items.Count - 1; i >= count; i--)
            {
                Pooler.Free(_items[i]);
                _items.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// One row of a <see cref="ListUIController{TItem, TControllerItem}"/>.
    /// </summary>
    public abstract class UIControllerItem<TItem> : MonoBehaviour, IPoolable
    {
        public abstract void SetInstance(TItem item);

        public virtual void Prepare() { }

        public virtual void ResetElement() => SetInstance(default);
    }

    /// <summary>
    /// A row shown through its <typeparamref name="TUI"/>.
    /// </summary>
    public class UIControllerItem<TItem, TReference, TElement, TUI> : UIControllerItem<TItem>
        where TItem : class
        where TReference : Reference<TItem>
        where TElement : SelectableUiElement<TItem>
        where TUI : SelectableUI<TItem, TReference, TElement>
    {
        [SerializeField] private TUI _ui;

        public override void SetInstance(TItem item) => _ui.Safe()?.SetInstance(item);
    }
}
