/*
 * Pairs a selector item with a view component that is given the bound item every time the widget
 * refreshes.
 */
namespace Rentetor.Tools.GUI
{
    public abstract class SelectorItem<T, TUiView> : SelectorItem<T>
        where T : ISelectable
        where TUiView : SelectableUI<T>
    {
        [UnityEngine.SerializeField] private TUiView _view;

        protected override void OnUpdated() {
            base.OnUpdated();

            if (_view)
                _view.SetInstance(_item);
        }
    }
}
