/*
 * Fans list operations out to two or three Unity object references that each implement
 * IListController<T>, so one serialized field can drive a list, a controller and, in the second
 * variant, a selector together. SetItems and ClearItems forward to each reference in a fixed order
 * and skip any reference for which Safe() yields null. The private Helper property is the member
 * named by the DrawChildProperty attribute. Assigning a GameObject to Helper fills the component
 * fields from that object's components, while assigning a matching object fills just that one
 * field.
 */
using System.Collections.Generic;
using UnityEngine;
using Rentetor.Attributes.Drawers;

namespace Rentetor.Tools.GUI
{
    [System.Serializable, DrawChildProperty("Helper")]
    public class ListControllerWrapper<T, TList, TController> : IListController<T> where TList : Object, IListController<T> where TController : Object, IListController<T>
    {
        public TList list;
        public TController controller;

        public void SetItems(List<T> items)
        {
            list.Safe()?.SetItems(items);
            controller.Safe()?.SetItems(items);
        }

        public void ClearItems()
        {
            list.Safe()?.ClearItems();
            controller.Safe()?.ClearItems();
        }

        private Object Helper
        {
            // Reading prefers the controller and falls back to the list, so when both are set only
            // the controller is exposed.
            get => controller.IsNotNull() ? controller : list;
            // A GameObject only fills controller, through TryGetComponent, which leaves it null
            // when the component is missing; the list is never taken from a GameObject. The type
            // checks run in order, so an object that is both TList and TController lands in list.
            set { if (value is GameObject go) go.TryGetComponent<TController>(out controller); else if (value is TList l) list = l; else if (value is TController c) controller = c; }
        }
    }

    [System.Serializable, DrawChildProperty("Helper")]
    public class ListControllerWrapper<T, TList, TController, TSelector> : IListController<T> where TList : Object, IListController<T> where TController : Object, IListController<T> where TSelector : Object, IListController<T>
    {
        public TList list;
        public TController controller;
        public TSelector selector;

        public void SetItems(List<T> items)
        {
            list.Safe()?.SetItems(items);
            controller.Safe()?.SetItems(items);
            selector.Safe()?.SetItems(items);
        }

        public void ClearItems()
        {
            list.Safe()?.ClearItems();
            controller.Safe()?.ClearItems();
            selector.Safe()?.ClearItems();
        }

        private Object Helper
        {
            // Reading prefers the selector, then the controller, then the list.
            get => selector.IsNotNull() ? selector : controller.IsNotNull() ? controller : list;
            // With a GameObject, both controller and selector are overwritten, each set to null
            // when that component is absent.
            set { if (value is GameObject go) { go.TryGetComponent<TController>(out controller); go.TryGetComponent<TSelector>(out selector); } else if (value is TList l) list = l; else if (value is TController c) controller = c; else if (value is TSelector s) selector = s; }
        }
    }
}
