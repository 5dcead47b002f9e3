// Stand-in for UnityEngine.UI.CanvasUpdateRegistry, ICanvasElement and CanvasUpdate (Unity's uGUI
// package): queues of elements to rebuild, run once a frame after LateUpdate (layout, then graphics).
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public enum CanvasUpdate
    {
        Prelayout = 0,
        Layout = 1,
        PostLayout = 2,
        PreRender = 3,
        LatePreRender = 4,
        MaxUpdateValue = 5
    }

    public interface ICanvasElement
    {
        Transform transform { get; }

        void Rebuild(CanvasUpdate executing);

        void LayoutComplete();

        void GraphicUpdateComplete();

        bool IsDestroyed();
    }

    public class CanvasUpdateRegistry
    {
        private static CanvasUpdateRegistry s_instance;

        private readonly List<ICanvasElement> _layoutQueue = new List<ICanvasElement>();
        private readonly List<ICanvasElement> _graphicQueue = new List<ICanvasElement>();
        private bool _performingLayout;
        private bool _performingGraphics;

        protected CanvasUpdateRegistry()
        {
        }

        public static CanvasUpdateRegistry instance => s_instance ??= new CanvasUpdateRegistry();

        public static void RegisterCanvasElementForLayoutRebuild(ICanvasElement element)
        {
            TryRegisterCanvasElementForLayoutRebuild(element);
        }

        // Refused while the layout queue is being rebuilt (the element would be dropped).
        public static bool TryRegisterCanvasElementForLayoutRebuild(ICanvasElement element)
        {
            var registry = instance;
            if (element == null || registry._performingLayout)
            {
                return false;
            }

            // A duplicate is left in place and still returns true here, whereas Unity's registry
            // returns false when the element is already queued.
            if (!registry._layoutQueue.Contains(element))
            {
                registry._layoutQueue.Add(element);
            }

            return true;
        }

        public static void RegisterCanvasElementForGraphicRebuild(ICanvasElement element)
        {
            TryRegisterCanvasElementForGraphicRebuild(element);
        }

        public static bool TryRegisterCanvasElementForGraphicRebuild(ICanvasElement element)
        {
            var registry = instance;
            if (element == null)
            {
                return false;
            }

            if (registry._performingGraphics)
            {
                Debug.LogError("Trying to add " + element + " for graphic rebuild while we are already inside a graphic rebuild loop. This is not supported.");
                return false;
            }

            // As with the layout queue, a duplicate still returns true here, where Unity's
            // registry returns false.
            if (!registry._graphicQueue.Contains(element))
            {
                registry._graphicQueue.Add(element);
            }

            return true;
        }

        public static void UnRegisterCanvasElementForRebuild(ICanvasElement element)
        {
            var registry = instance;
            // Inside a rebuild loop this stub returns silently, whereas Unity's registry logs an
            // error there. Outside a loop, Unity's registry calls the element's LayoutComplete and
            // GraphicUpdateComplete as it removes it, which this stub does not.
            if (registry._performingLayout || registry._performingGraphics)
            {
                return;
            }

            registry._layoutQueue.Remove(element);
            registry._graphicQueue.Remove(element);
        }

        public static void DisableCanvasElementForRebuild(ICanvasElement element)
        {
            UnRegisterCanvasElementForRebuild(element);
        }

        public static bool IsRebuildingLayout()
        {
            return instance._performingLayout;
        }

        public static bool IsRebuildingGraphics()
        {
            return instance._performingGraphics;
        }

        // The layout queue, shallowest transforms first, through Prelayout, Layout and PostLayout;
        // then the graphic queue through PreRender and LatePreRender.
        internal static void PerformUpdate()
        {
            var registry = instance;
            if (registry._performingLayout || registry._performingGraphics)
            {
                return;
            }

            // Gone elements are dropped without any call, whereas Unity's registry calls
            // LayoutComplete on an element that reports IsDestroyed as it drops it (and
            // GraphicUpdateComplete for the graphic queue).
            registry._layoutQueue.RemoveAll(IsGone);
            var layout = new List<ICanvasElement>(registry._layoutQueue);
            layout.Sort((a, b) => Depth(a.transform).CompareTo(Depth(b.transform)));
            registry._performingLayout = true;
            try
            {
                for (var stage = CanvasUpdate.Prelayout; stage <= CanvasUpdate.PostLayout; stage++)
                {
                    foreach (var element in layout)
                    {
                        Rebuild(element, stage);
                    }
                }
            }
            finally
            {
                registry._performingLayout = false;
            }

            foreach (var element in layout)
            {
                if (!IsGone(element))
                {
                    element.LayoutComplete();
                }
            }

            registry._layoutQueue.RemoveAll(layout.Contains);

            // Unity's registry culls its registered clippers here, between the layout and graphic
            // passes; this stub does not.
            registry._graphicQueue.RemoveAll(IsGone);
            var graphics = new List<ICanvasElement>(registry._graphicQueue);
            registry._performingGraphics = true;
            try
            {
                for (var stage = CanvasUpdate.PreRender; stage < CanvasUpdate.MaxUpdateValue; stage++)
                {
                    foreach (var element in graphics)
                    {
                        Rebuild(element, stage);
                    }
                }
            }
            finally
            {
                registry._performingGraphics = false;
            }

            foreach (var element in graphics)
            {
                if (!IsGone(element))
                {
                    element.GraphicUpdateComplete();
                }
            }

            registry._graphicQueue.RemoveAll(graphics.Contains);
        }

        private static void Rebuild(ICanvasElement element, CanvasUpdate stage)
        {
            if (IsGone(element))
            {
                return;
            }

            try
            {
                element.Rebuild(stage);
            }
            catch (Exception e)
            {
                Debug.LogException(e, element as Object);
            }
        }

        private static bool IsGone(ICanvasElement element)
        {
            return element == null || (element is Object o && o == null) || element.IsDestroyed();
        }

        private static int Depth(Transform t)
        {
            int depth = 0;
            for (var p = t; p != null; p = p.parent)
            {
                depth++;
            }

            return depth;
        }

        internal static void ResetAll()
        {
            s_instance = null;
        }
    }
}
