/*
 * Keeps one selector controller under _root that matches the pooler data the sheet carries. When
 * that pooler changes, the old controller is released: it goes back to its pool if it has one and
 * is destroyed otherwise. A new controller is then taken from the new pooler, parented, reset and
 * given the sheet.
 */
using UnityEngine;

namespace Rentetor.Tools.Options
{
    internal class OptionSelectorView : OptionUiElement
    {
        [SerializeField] private Transform _root;
        [SerializeField] private OptionSelectorController _controller;
        [SerializeField] private OptionDataSelectorControllerPoolerData _pooler;
        protected override void SetUp(OptionSheet sheet)
        {
            OptionDataSelectorControllerPoolerData targetPooler = null;

            sheet.Safe()?.TryGetData(out targetPooler);

            // The same pooler, including both null, keeps the current controller, which is not
            // given the new sheet.
            if (targetPooler == _pooler)
            {
                return;
            }

            if (_controller.IsNotNull())
            {
                if (_pooler.IsNotNull())
                {
                    _pooler.Value.Free(_controller);
                    _controller = null;
                    _pooler = null;
                }
                else
                {
                    _controller.SafeDestroyGO();
                    _controller = null;
                }
            }

            _pooler = targetPooler;
            // A sheet without pooler data leaves the view with no controller.
            if (_pooler.IsNull())
            {
                return;
            }

            _controller = _pooler.Value.Get();
            var tr = _controller.transform;
            tr.SafeSetParent(_root);
            tr.ResetLocalRect();

            _controller.SetSheet(sheet);
        }
    }
}
