using System;
using System.Collections.Generic;
using Rentetor.Tools.Values;
using UnityEngine;

namespace Rentetor.Tools.GUI
{
    /// <summary>
    /// Shows a list of items under its transform: the items of <see cref="DataSource"/>, followed
    /// while enabled, or those given to <see cref="OverrideItems"/>.
    /// </summary>
    public abstract class DataSourceView<TItem> : MonoBehaviour
    {
        private Action _onDataSourceChangeCallback;

        protected abstract ListValue<TItem> DataSource { get; }

        private Action OnDataSourceChangeCallback => _onDataSourceChangeCallback ??= OnDataSourceChange;

        public abstract void OverrideItems(IEnumerable<TItem> items);

        protected virtual void OnEnable()
        {
            if (DataSource.IsNull())
                return;

            DataSource.Listen(this, OnDataSourceChangeCallback, true);
            OnDataSourceChange();
        }

        protected virtual void OnDisable() => DataSource.Safe()?.Listen(this, OnDataSourceChangeCallback, false);

        /// <summary>
        /// Puts a pooled child last under this view.
        /// </summary>
        protected void Place(Transform child)
        {
            child.SafeSetParent(transform);
            child.SetAsLastSibling();
        }

        private void OnDataSourceChange() => OverrideItems(DataSource.GetValue);
    }
}
