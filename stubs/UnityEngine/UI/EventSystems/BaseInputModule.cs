// Stand-in for UnityEngine.EventSystems.BaseInputModule and PointerInputModule (Unity's uGUI package):
// the base of the modules that turn input into UI events, with pointer data per pointer id and the
// enter/exit bookkeeping.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    [RequireComponent(typeof(EventSystem))]
    public abstract class BaseInputModule : UIBehaviour
    {
        [System.NonSerialized]
        protected List<RaycastResult> m_RaycastResultCache = new List<RaycastResult>();

        protected BaseInput m_InputOverride;

        private AxisEventData _axisEventData;
        private BaseEventData _baseEventData;
        private BaseInput _defaultInput;

        public BaseInput input
        {
            get
            {
                if (m_InputOverride != null)
                {
                    return m_InputOverride;
                }

                if (_defaultInput == null)
                {
                    // Takes any BaseInput on the object, a derived one included; Unity's default
                    // input uses only a component whose type is exactly BaseInput, and adds one
                    // otherwise.
                    _defaultInput = GetComponent<BaseInput>();
                    if (_defaultInput == null)
                    {
                        _defaultInput = gameObject.AddComponent<BaseInput>();
                    }
                }

                return _defaultInput;
            }
        }

        public BaseInput inputOverride
        {
            get => m_InputOverride;
            set => m_InputOverride = value;
        }

        /// <summary>
        /// Looked up on each access here; Unity caches the EventSystem in OnEnable.
        /// </summary>
        protected EventSystem eventSystem => GetComponent<EventSystem>();

        protected override void OnEnable()
        {
            base.OnEnable();
            var system = eventSystem;
            if (system != null)
            {
                system.UpdateModules();
            }
        }

        protected override void OnDisable()
        {
            var system = eventSystem;
            if (system != null)
            {
                system.UpdateModules();
            }

            base.OnDisable();
        }

        public abstract void Process();

        protected static RaycastResult FindFirstRaycast(List<RaycastResult> candidates)
        {
            foreach (var candidate in candidates)
            {
                if (candidate.gameObject != null)
                {
                    return candidate;
                }
            }

            return new RaycastResult();
        }

        protected static MoveDirection DetermineMoveDirection(float x, float y)
        {
            return DetermineMoveDirection(x, y, 0.6f);
        }

        // The dominant axis of (x, y), or None inside the dead zone.
        protected static MoveDirection DetermineMoveDirection(float x, float y, float deadZone)
        {
            if (new Vector2(x, y).sqrMagnitude < deadZone * deadZone)
            {
                return MoveDirection.None;
            }

            if (Mathf.Abs(x) > Mathf.Abs(y))
            {
                return x > 0f ? MoveDirection.Right : MoveDirection.Left;
            }

            return y > 0f ? MoveDirection.Up : MoveDirection.Down;
        }

        protected static GameObject FindCommonRoot(GameObject g1, GameObject g2)
        {
            if (g1 == null || g2 == null)
            {
                return null;
            }

            for (var t1 = g1.transform; t1 != null; t1 = t1.parent)
            {
                for (var t2 = g2.transform; t2 != null; t2 = t2.parent)
                {
                    if (t1 == t2)
                    {
                        return t1.gameObject;
                    }
                }
            }

            return null;
        }

        // Sends exit to the objects the pointer left and enter to those it entered, up to the
        // nearest object both share.
        protected void HandlePointerExitAndEnter(PointerEventData currentPointerData, GameObject newEnterTarget)
        {
            if (newEnterTarget == null || currentPointerData.pointerEnter == null)
            {
                foreach (var hovered in currentPointerData.hovered.ToArray())
                {
                    ExecuteEvents.Execute(hovered, currentPointerData, ExecuteEvents.pointerExitHandler);
                }

                currentPointerData.hovered.Clear();
                if (newEnterTarget == null)
                {
                    currentPointerData.pointerEnter = null;
                    return;
                }
            }

            if (currentPointerData.pointerEnter == newEnterTarget && newEnterTarget != null)
            {
                return;
            }

            GameObject commonRoot = FindCommonRoot(currentPointerData.pointerEnter, newEnterTarget);
            if (currentPointerData.pointerEnter != null)
            {
                for (var t = currentPointerData.pointerEnter.transform; t != null; t = t.parent)
                {
                    if (commonRoot != null && commonRoot.transform == t)
                    {
                        break;
                    }

                    ExecuteEvents.Execute(t.gameObject, currentPointerData, ExecuteEvents.pointerExitHandler);
                    currentPointerData.hovered.Remove(t.gameObject);
                }
            }

            currentPointerData.pointerEnter = newEnterTarget;
            if (newEnterTarget != null)
            {
                for (var t = newEnterTarget.transform; t != null; t = t.parent)
                {
                    if (commonRoot != null && commonRoot.transform == t)
                    {
                        break;
                    }

                    ExecuteEvents.Execute(t.gameObject, currentPointerData, ExecuteEvents.pointerEnterHandler);
                    currentPointerData.hovered.Add(t.gameObject);
                }
            }
        }

        protected virtual AxisEventData GetAxisEventData(float x, float y, float moveDeadZone)
        {
            _axisEventData ??= new AxisEventData(eventSystem);
            _axisEventData.Reset();
            _axisEventData.moveVector = new Vector2(x, y);
            _axisEventData.moveDir = DetermineMoveDirection(x, y, moveDeadZone);
            return _axisEventData;
        }

        protected virtual BaseEventData GetBaseEventData()
        {
            _baseEventData ??= new BaseEventData(eventSystem);
            _baseEventData.Reset();
            return _baseEventData;
        }

        public virtual bool IsPointerOverGameObject(int pointerId)
        {
            return false;
        }

        public virtual bool ShouldActivateModule()
        {
            return enabled && gameObject.activeInHierarchy;
        }

        public virtual void DeactivateModule()
        {
        }

        public virtual void ActivateModule()
        {
        }

        public virtual void UpdateModule()
        {
        }

        public virtual bool IsModuleSupported()
        {
            return true;
        }
    }

    /// <summary>
    /// Unlike Unity's PointerInputModule, this one has no mouse or touch helpers such as
    /// GetMousePointerEventData, ProcessMove or ProcessDrag; derived modules get only the
    /// pointer-data dictionary and the selection helpers.
    /// </summary>
    public abstract class PointerInputModule : BaseInputModule
    {
        public const int kMouseLeftId = -1;
        public const int kMouseRightId = -2;
        public const int kMouseMiddleId = -3;
        public const int kFakeTouchesId = -4;

        protected Dictionary<int, PointerEventData> m_PointerData = new Dictionary<int, PointerEventData>();

        // The pointer data for id, made (and true returned) when create is set and there is none.
        protected bool GetPointerData(int id, out PointerEventData data, bool create)
        {
            if (!m_PointerData.TryGetValue(id, out data) && create)
            {
                data = new PointerEventData(eventSystem) { pointerId = id };
                m_PointerData.Add(id, data);
                return true;
            }

            return false;
        }

        protected void RemovePointerData(PointerEventData data)
        {
            m_PointerData.Remove(data.pointerId);
        }

        protected PointerEventData GetLastPointerEventData(int id)
        {
            GetPointerData(id, out PointerEventData data, false);
            return data;
        }

        public override bool IsPointerOverGameObject(int pointerId)
        {
            var last = GetLastPointerEventData(pointerId);
            return last != null && last.pointerEnter != null;
        }

        protected static bool ShouldStartDrag(Vector2 pressPos, Vector2 currentPos, float threshold, bool useDragThreshold)
        {
            return !useDragThreshold || (pressPos - currentPos).sqrMagnitude >= threshold * threshold;
        }

        protected void ClearSelection()
        {
            var baseEventData = GetBaseEventData();
            foreach (var pointer in m_PointerData.Values)
            {
                HandlePointerExitAndEnter(pointer, null);
            }

            m_PointerData.Clear();
            eventSystem.SetSelectedGameObject(null, baseEventData);
        }

        // Pressing elsewhere than on the selection (or its select handler) clears the selection.
        protected void DeselectIfSelectionChanged(GameObject currentOverGo, BaseEventData pointerEvent)
        {
            var selectHandler = ExecuteEvents.GetEventHandler<ISelectHandler>(currentOverGo);
            if (selectHandler != eventSystem.currentSelectedGameObject)
            {
                eventSystem.SetSelectedGameObject(null, pointerEvent);
            }
        }

        /// <summary>
        /// A short summary here; Unity's PointerInputModule.ToString lists the event data of every
        /// tracked pointer.
        /// </summary>
        public override string ToString()
        {
            return GetType().Name + " (" + m_PointerData.Count + " pointers)";
        }
    }
}
