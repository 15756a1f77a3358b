using System;
using System.Collections.Generic;
using Rentetor.Tools.References;
using UnityEngine;

namespace Rentetor.Tools.GUI
{
    /// <summary>
    /// Shows each item through a pooled <typeparamref name="TSelectorItem"/>; a click on one selects its item.
    /// The items come from <see cref="DataSource"/>, followed while enabled, or from <see cref="OverrideItems"/>.
    /// </summary>
    public abstract class Selector<TItem, TSelectorItem> : DataSourceView<TItem>
        where TItem : class
        where TSelectorItem : SelectorItem<TItem>
    {
        private readonly List<TSelectorItem> _items = new List<TSelectorItem>();
        private Action<TItem> _selectCallback;

        protected abstract Pooler<TSelectorItem> Pooler { get; }
        protected abstract Reference<TItem> SelectedItem { get; }

        private Action<TItem> SelectCallback => _selectCallback ??= Select;

        public override void OverrideItems(IEnumerable<TItem> items)
        {
            foreach (TSelectorItem item in _items)
                Pooler.Free(item);
            _items.Clear();

            foreach (TItem item in items)
            {
                TSelectorItem selectorItem = Pooler.Get();
                Place(selectorItem.transform);
                selectorItem.SetUp(item, SelectCallback);
                _items.Add(selectorItem);
            }
        }

        public void Select(TItem item)
        {
            SelectedItem.SafeSetObject(item);
            OnSelected(item);
        }

        protected virtual void OnSelected(TItem item) { }
    }

    /// <summary>
    /// One entry of a <see cref="Selector{TItem, TSelectorItem}"/>: its button selects its item.
    /// </summary>
    public abstract class SelectorItem<TItem> : MonoBehaviour
    {
        [SerializeField] private LButton _button;

        private TItem _item;
        private Action<TItem> _select;
        private Action _onClickCallback;
        private Action OnClickCallback => _onClickCallback ??= OnClick;

        public virtual void SetUp(TItem item, Action<TItem> select)
        {
            _item = item;
            _select = select;
        }

        protected virtual void OnEnable() => _button.Safe()?.Listen(OnClickCallback, true);

        protected virtual void OnDisable() => _button.Safe()?.Listen(OnClickCallback, false);

        private void OnClick() => _select?.Invoke(_item);
    }

    /// <summary>
    /// A selector entry shown through its <typeparamref name="TUI"/>.
    /// </summary>
    public class SelectorItem<TItem, TUI> : SelectorItem<TItem> where TUI : SelectableUI<TItem>
    {
        [SerializeField] private TUI _ui;

        public override void SetUp(TItem item, Action<TItem> select)
        {
            base.SetUp(item, select);
            _ui.Safe()?.SetInstance(item);
        }
    }
}
