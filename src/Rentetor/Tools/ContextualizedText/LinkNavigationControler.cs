/*
 * Finds a text link whose popup description should be shown, either under the pointer or by
 * walking the navigation state. TryGetByPointer reads the UI point input and asks a popup trigger
 * on the given rect for the link at that position. TryGetNavLink searches navigation contexts,
 * their selected item, their stacks and trigger components for the first link that resolves to a
 * description. Every path ends in TryGetDescription, which asks the LinkResolver for the link's
 * text. The _getLinkInChildren flag chooses whether triggers are searched among children or on the
 * object itself.
 */
using Rentetor.Attributes.Drawers;
using Rentetor.Tools.GUI.Popups;
using Rentetor.Tools.Inputs;
using Rentetor.Tools.Navigation;
using UnityEngine;
using Values;

namespace Rentetor.Tools.ContextualizedText
{
    public class LinkNavigationControler : MonoBehaviour
    {
        [SerializeField] NavigationManager _navigationManager;
        [SerializeField] InputActionValueRef _uiPoint;
        [SerializeField] BoolValueRef _getLinkInChildren;
        [SerializeField] BoolValueRef _showNoDescriptionLink;
        [SerializeField] Camera _camera;
        [SerializeField] LinkResolver _resolver;
        Description _noDescription;

        /// <summary>
        /// Created on first use and shared by every link that has no resolved text.
        /// </summary>
        Description NoDescription => _noDescription ??= new Description("No description");

        /// <summary>
        /// Returns false for a null rect, when no trigger is found, when the pointer position
        /// cannot be read, or when no link intersects that position.
        /// </summary>
        public bool TryGetByPointer(RectTransform rect, out SNavigationLink result)
        {
            if (rect.SafeIsUnityNull())
            {
                result = default;
                return false;
            }

            result.trigger = rect.GetComponent<IPopupTrigger>();

            // The conditions run in order, so the input is read only once a trigger exists, and
            // the final answer comes from TryGetDescription.
            if (((bool)_getLinkInChildren ? rect.TryGetComponentInChildren(false, out result.trigger) : rect.TryGetComponent(out result.trigger))
                && _uiPoint.SafeTryReadValue(out Vector2 position) && result.trigger.TryGetIntersectingLink(position, _camera, out result.linkInfo))
                return TryGetDescription(result.linkInfo, out result.description);

            result = default;
            return false;
        }

        /// <summary>
        /// First it looks for the first INavigable in the rect's children that has a context, then
        /// the first in its parents. Failing both, it walks every context from last to first.
        /// Within a found context it tries the selected item, then triggers on the rect, then the
        /// context stack. rect is ref so that, on the fallback path, a null rect receives a
        /// context's selected RectTransform.
        /// </summary>
        public bool TryGetNavLink(ref RectTransform rect, out SNavigationLink link)
        {
            if (rect.IsNotNull())
            {
                if (rect.TryGetComponentInChildren(false, out INavigable toGet) && _navigationManager.TryGetContext(toGet, out var context))
                    return TryGetNavLink(context, context.Selected, out link)
                            || TryGetNavLinkComponent(rect, out link)
                            || TryGetNavLink(context, out link);
                
                // The using declaration disposes the pooled list handle when the method returns.
                using var _ = rect.PoolComponentsInParent<INavigable>(false, out var navs);
                foreach (var navigable in navs)
                    if (_navigationManager.TryGetContext(navigable, out context))
                        return TryGetNavLink(context, context.Selected, out link)
                            || TryGetNavLinkComponent(rect, out link)
                            || TryGetNavLink(context, out link);
            }

            using var contexts = _navigationManager.PoolContexts(out var list);
            // Iterating backwards gives contexts later in the list priority.
            for (int i = list.Count - 1; i >= 0; i--)
            {
                var context = list[i];

                // Fills rect only while it is still null, from the first context visited that has
                // a selected object with a RectTransform.
                rect ??= context.Selected.SafeGO()?.transform as RectTransform;

                if (TryGetNavLink(context, out link))
                    return true;
            }

            link = default;
            return false;
        }

        /// <summary>
        /// With no resolved text, result becomes NoDescription and the return value is
        /// _showNoDescriptionLink, so the placeholder counts as a hit only when that flag is set.
        /// </summary>
        public bool TryGetDescription(LinkInfo link, out Description result)
        {
            if (!_resolver.TryGetLinkedText(link.link, out result))
            {
                result = NoDescription;
                return (bool)_showNoDescriptionLink;
            }
            return true;
        }

        /// <summary>
        /// Tries each navigable on the context's stack in order and stops at the first one that
        /// yields a link.
        /// </summary>
        bool TryGetNavLink(NavigationContext context, out SNavigationLink link)
        {
            using var _ = context.PoolStack<INavigable>(out var list);
            foreach (var nav in list)
                if (TryGetNavLink(context, nav, out link))
                    return true;
            link = default;
            return false;
        }
        /// <summary>
        /// Tries the popup triggers the context head gives for this navigable first, then the
        /// triggers on the navigable's own transform.
        /// </summary>
        bool TryGetNavLink(NavigationContext context, INavigable navigable, out SNavigationLink link)
        {
            using var _ = context.PoolHead<IPopupTrigger>(out var list, navigable);
            return TryGetNavLink(list, out link)
                || TryGetNavLinkComponent(navigable.SafeGO()?.transform, out link);
        }

        /// <summary>
        /// A null component gives false. Otherwise triggers are collected from its children when
        /// _getLinkInChildren is set, or from the component itself when it is not.
        /// </summary>
        bool TryGetNavLinkComponent(Component component, out SNavigationLink link)
        {
            if (component.IsNull())
            {
                link = default;
                return false;
            }

            using var _ = PoolableList<IPopupTrigger>.Pool(out var list);

            if ((bool)_getLinkInChildren)
                component.FillComponentsInChildren(false, list);
            else
                component.FillComponents(true, list);

            return TryGetNavLink(list, out link);
        }

        /// <summary>
        /// A null or empty sequence gives false; otherwise the first trigger that yields a link
        /// wins.
        /// </summary>
        bool TryGetNavLink(System.Collections.Generic.IEnumerable<IPopupTrigger> triggers, out SNavigationLink link)
        {
            if (triggers.IsNullOrEmpty())
            {
                link = default;
                return false;
            }

            foreach (var trigger in triggers)
                if (TryGetNavLink(trigger, out link))
                    return true;

            link = default;
            return false;
        }
        /// <summary>
        /// Scans indexes from 0 to count minus 1 and returns the first link that both exists and
        /// resolves a description. For example, with 3 links where link 0 has no text and
        /// _showNoDescriptionLink is false, link 1 is tried next.
        /// </summary>
        bool TryGetNavLink(IPopupTrigger trigger, out SNavigationLink link)
        {
            int count = trigger.LinkCount();

            for (var i = 0; i < count; i++)
                if (trigger.TryGetLink(i, out var info) && TryGetDescription(info, out var description))
                {
                    link = new()
                    {
                        trigger = trigger,
                        linkInfo = info,
                        description = description
                    };
                    return true;
                }

            link = default;
            return false;
        }
    }
}
