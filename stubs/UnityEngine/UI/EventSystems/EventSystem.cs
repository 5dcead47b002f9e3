// Stand-in for UnityEngine.EventSystems.EventSystem (Unity's uGUI package): the current selection, the
// raycasters and the input module that turns input into events each Update.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    [DisallowMultipleComponent]
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> s_systems = new List<EventSystem>();

        [SerializeField] private GameObject m_FirstSelected;
        [SerializeField] private bool m_sendNavigationEvents = true;
        [SerializeField] private int m_DragThreshold = 10;

        private readonly List<BaseInputModule> _modules = new List<BaseInputModule>();
        private BaseInputModule _currentInputModule;
        private GameObject _currentSelected;
        private bool _selecting;
        private BaseEventData _dummyData;

        protected EventSystem()
        {
        }

        // The first enabled EventSystem; setting one moves it to the front.
        public static EventSystem current
        {
            get => s_systems.Count > 0 ? s_systems[0] : null;
            // This stub moves any non-null system to the front, even one that was never enabled,
            // and ignores null without a message. Unity logs an error for a system it doesn't
            // know, null included, and leaves the list as it is.
            set
            {
                if (value == null)
                {
                    return;
                }

                s_systems.Remove(value);
                s_systems.Insert(0, value);
            }
        }

        public bool sendNavigationEvents
        {
            get => m_sendNavigationEvents;
            set => m_sendNavigationEvents = value;
        }

        public int pixelDragThreshold
        {
            get => m_DragThreshold;
            set => m_DragThreshold = value;
        }

        public GameObject firstSelectedGameObject
        {
            get => m_FirstSelected;
            set => m_FirstSelected = value;
        }

        public GameObject currentSelectedGameObject => _currentSelected;

        public BaseInputModule currentInputModule => _currentInputModule;

        public bool alreadySelecting => _selecting;

        public bool isFocused => Application.isFocused;

        private BaseEventData DummyData => _dummyData ??= new BaseEventData(this);

        public void SetSelectedGameObject(GameObject selected)
        {
            DummyData.Reset();
            SetSelectedGameObject(selected, DummyData);
        }

        // Sends OnDeselect to the old selection and OnSelect to the new one.
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (_selecting)
            {
                Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
                return;
            }

            _selecting = true;
            try
            {
                if (selected == _currentSelected)
                {
                    return;
                }

                ExecuteEvents.Execute(_currentSelected, pointer, ExecuteEvents.deselectHandler);
                _currentSelected = selected;
                ExecuteEvents.Execute(selected, pointer, ExecuteEvents.selectHandler);
            }
            finally
            {
                _selecting = false;
            }
        }

        // Every active raycaster's hits, nearest first.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (var raycaster in BaseRaycaster.Active.ToArray())
            {
                if (raycaster != null && raycaster.IsActive())
                {
                    raycaster.Raycast(eventData, raycastResults);
                }
            }

            raycastResults.Sort(CompareHits);
        }

        public bool IsPointerOverGameObject()
        {
            return IsPointerOverGameObject(PointerInputModule.kMouseLeftId);
        }

        public bool IsPointerOverGameObject(int pointerId)
        {
            return _currentInputModule != null && _currentInputModule.IsPointerOverGameObject(pointerId);
        }

        public void UpdateModules()
        {
            GetComponents(_modules);
            _modules.RemoveAll(m => m == null || !m.IsActive());
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!s_systems.Contains(this))
            {
                s_systems.Add(this);
            }
        }

        protected override void OnDisable()
        {
            if (_currentInputModule != null)
            {
                _currentInputModule.DeactivateModule();
                _currentInputModule = null;
            }

            s_systems.Remove(this);
            base.OnDisable();
        }

        // The current system ticks its modules, switches to the first that wants to run, and lets
        // the running module process input.
        protected virtual void Update()
        {
            if (current != this)
            {
                return;
            }

            UpdateModules();
            foreach (var module in _modules.ToArray())
            {
                if (module != null && module.IsActive())
                {
                    module.UpdateModule();
                }
            }

            bool changed = false;
            foreach (var module in _modules)
            {
                if (module != null && module.IsModuleSupported() && module.ShouldActivateModule())
                {
                    if (_currentInputModule != module)
                    {
                        ChangeModule(module);
                        changed = true;
                    }

                    break;
                }
            }

            if (_currentInputModule == null)
            {
                foreach (var module in _modules)
                {
                    if (module != null && module.IsModuleSupported())
                    {
                        ChangeModule(module);
                        changed = true;
                        break;
                    }
                }
            }

            if (!changed && _currentInputModule != null)
            {
                _currentInputModule.Process();
            }
        }

        private void ChangeModule(BaseInputModule module)
        {
            if (_currentInputModule == module)
            {
                return;
            }

            if (_currentInputModule != null)
            {
                _currentInputModule.DeactivateModule();
            }

            if (module != null)
            {
                module.ActivateModule();
            }

            _currentInputModule = module;
        }

        // Higher sort and render priorities, sorting layers, orders and depths first; then nearer.
        private static int CompareHits(RaycastResult lhs, RaycastResult rhs)
        {
            // Unlike Unity's comparer, this one doesn't first order hits from different raycasters
            // by their event cameras' depth (higher first), so camera depth has no effect on the
            // order here.
            if (lhs.module != rhs.module)
            {
                if (lhs.module.sortOrderPriority != rhs.module.sortOrderPriority)
                {
                    return rhs.module.sortOrderPriority.CompareTo(lhs.module.sortOrderPriority);
                }

                if (lhs.module.renderOrderPriority != rhs.module.renderOrderPriority)
                {
                    return rhs.module.renderOrderPriority.CompareTo(lhs.module.renderOrderPriority);
                }
            }

            if (lhs.sortingLayer != rhs.sortingLayer)
            {
                return SortingLayer.GetLayerValueFromID(rhs.sortingLayer).CompareTo(SortingLayer.GetLayerValueFromID(lhs.sortingLayer));
            }

            if (lhs.sortingOrder != rhs.sortingOrder)
            {
                return rhs.sortingOrder.CompareTo(lhs.sortingOrder);
            }

            // Depth decides only between hits of the same raycaster here; Unity compares depth
            // whenever both raycasters share the same rootRaycaster.
            if (lhs.depth != rhs.depth && lhs.module != null && lhs.module == rhs.module)
            {
                return rhs.depth.CompareTo(lhs.depth);
            }

            if (lhs.distance != rhs.distance)
            {
                return lhs.distance.CompareTo(rhs.distance);
            }

            return lhs.index.CompareTo(rhs.index);
        }

        internal static void ResetAll()
        {
            s_systems.Clear();
        }

        public override string ToString()
        {
            return "EventSystem: selected " + (_currentSelected != null ? _currentSelected.name : "none")
                + ", module " + (_currentInputModule != null ? _currentInputModule.GetType().Name : "none");
        }
    }
}
