using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System;
using Rentetor.Helpers.Coroutines;

#if TOOLS_CIELA_SPIKE
using CielaSpike;
#endif

#if UNITY_EDITOR
using UnityEditor;
#endif

namespace Rentetor.Tools
{
    #region Data
    /// <summary>
    /// Store all transform important data. 
    /// </summary>
    [Serializable]
    public struct TransformData
    {
        public Vector3 LocalPosition;
        public Quaternion LocalRotation;
        public Vector3 LocalScale;

        public override bool Equals(object obj)
        {
            TransformData other = (TransformData)obj;
            bool isPosEqual = Vector3.Distance(LocalPosition, other.LocalPosition) < 0.001f;
            bool isRotEqual = Vector3.Distance(LocalRotation.eulerAngles, other.LocalRotation.eulerAngles) < 0.001f;
            bool isScaleEqual = Vector3.Distance(LocalScale, other.LocalScale) < 0.001f;
            return isPosEqual && isRotEqual && isScaleEqual;
        }

        public override int GetHashCode() => base.GetHashCode();

        public static TransformData Default = new ()
        {
            LocalPosition = Vector3.zero,
            LocalRotation = Quaternion.identity,
            LocalScale = Vector3.one,
        };
    }
    #endregion

    #region Enumerator
    /// <summary>
    /// Enumerate the child in a for each loop.
    /// </summary>
    /// <remarks>
    /// Important, do not use the name IEnumerator, it is used
    /// with the attribute System.Runtime.CompilerServices.IteratorStateMachine
    /// to detect it and give optimization.
    /// </remarks>
    public struct EnumeratorTransformChild : IEnumerator<Transform>, IEnumerator
    {
        #region Variables
        private readonly Transform _parent;
        private int _currentIndex;
        #endregion

        #region Property
        public Transform Current
        {
            get { return _parent.GetChild(_currentIndex); }
        }

        object IEnumerator.Current { get { return Current; } }
        #endregion

        #region Constructor
        internal EnumeratorTransformChild(Transform parent)
        {
            _currentIndex = -1;
            _parent = parent;
        }
        #endregion

        #region Methods
        public bool MoveNext()
        {
            if(_parent.IsNull()) return false;
            return ++_currentIndex < _parent.childCount;
        }

        public void Reset()
        {
            _currentIndex = -1;
        }

        public void Dispose(){}
        #endregion
    }

    public readonly struct EnumerableTransform<T> : IEnumerable<Transform>, IEnumerable where T : Transform
    {
        #region Variable
        public T Value { get; }
        #endregion

        #region Constructor
        internal EnumerableTransform(T value)
        {
            Value = value;
        }
        #endregion

        #region Method
        public EnumeratorTransformChild GetEnumerator() => new(Value);

        IEnumerator<Transform> IEnumerable<Transform>.GetEnumerator() => GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
        #endregion

        #region Casting
        public static implicit operator T(EnumerableTransform<T> enumerable) => enumerable.Value;
        public static implicit operator EnumerableTransform<T>(T transform) => new(transform);
        #endregion
    }
    #endregion

    /// <summary>
    /// This TransformExtensions offer multiple other extension methods around Transform components, including extensions for basic transform operations (moving, rotating, reseting, scaling, etc.),
    /// for getting, checking and modifying transforms' children, for changing a RectTransform's anchors, for saving and loading a Transform's data,
    /// for local to world space calculations and coroutines for changing a Transforms position and height. 
    /// </summary>
    public static class TransformExtensions
    {
        #region Variables
        private static Dictionary<Transform, Vector3> _positions;
        private static Action _onDelayedCallback;
        #endregion

        #region Properties
        private static Dictionary<Transform, Vector3> Positions => _positions ?? (_positions = new Dictionary<Transform, Vector3>());
        private static Action OnDelayedCallback => _onDelayedCallback ?? (_onDelayedCallback = OnDelayedPosition);
        #endregion

        #region Methods
        private static void OnDelayedPosition()
        {
            if(_positions.IsNullOrEmpty()) return;
            using(PoolableExtensions.Pool(_positions, out var list))
            {
                _positions.Clear();
                foreach(var value in list)
                {
                    var transform = value.Key;
                    if(transform.IsNull()) continue;

                    SetPosition(transform, value.Value);
                }
            }
        }

        /// <summary>
        /// Moves the transform by the delta.
        /// </summary>
        /// <param name="transform">Current transform</param>
        /// <param name="delta">Difference vector between previous and new position of transform.</param>
        public static void Move(this Transform transform, Vector3 delta)
        {
            SetPosition(transform, transform.position + delta);
        }

        /// <summary>
        /// Sets the position of the transform.
        /// </summary>
        /// <param name="transform">Transform to set the position.</param> 
        public static void SetPosition(this Transform transform, Vector3 position)
        {
            transform.position = position;
            if(transform.position == position) return;

            bool doDebug = transform.lossyScale == Vector3.zero;
            if(doDebug)
                Debug.LogWarning($"You change the {transform.GetName()}.SetPosition({position}) but the lossyScale (0,0,0) so we cant move the position\\n" +
                    "We try to delay the SetPosition later", transform);
            else
                Debug.LogWarning($"You change the {transform.GetName()}.SetPosition({position}) but the position is different {transform.position}\\n" +
                    "We try to delay the SetPosition the next frame", transform);

            bool canDelay = !_positions.IsNullOrEmpty();
            Positions[transform] = position;
            if(canDelay) return;
            SafeEditorUtility.DelayUpdateCall += OnDelayedCallback;
        }

        public static void SetPosition(this Component component, Vector3 position) => SetPosition(component.transform, position);

        public static void SetPosition(this GameObject gameobject, Vector3 position) => SetPosition(gameobject.transform, position);

        /// <summary>
        /// Sets the x value of the position.
        /// </summary>
        public static void SetPosX(this Transform transform, float x) => SetPosition(transform, new Vector3(x, transform.position.y, transform.position.z));
        
        /// <summary>
        /// Sets the y value of the position.
        /// </summary>
        public static void SetPosY(this Transform transform, float y) => SetPosition(transform, new Vector3(transform.position.x, y, transform.position.z));
         
        /// <summary>
        /// Sets the z value of the position.
        /// </summary>
        public static void SetPosZ(this Transform transform, float z) => SetPosition(transform, new Vector3(transform.position.x, transform.position.y, z));

        /// <summary>
        /// Sets the x value of the local position.
        /// </summary>
        public static void SetPosXLocal(this Transform transform, float x) => transform.localPosition = new Vector3(x, transform.localPosition.y, transform.localPosition.z);
            
        /// <summary>
        /// Sets the y value of the local position.
        /// </summary>
        public static void SetPosYLocal(this Transform transform, float y) => transform.localPosition = new Vector3(transform.localPosition.x, y, transform.localPosition.z);
              
        /// <summary>
        /// Sets the z value of the local position.
        /// </summary>
        public static void SetPosZLocal(this Transform transform, float z) => transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, z);

        public static void SetRotX(this Transform transform, float x) => transform.eulerAngles = new Vector3(x, transform.eulerAngles.y, transform.eulerAngles.z);
        public static void SetRotY(this Transform transform, float y) => transform.eulerAngles = new Vector3(transform.eulerAngles.x, y, transform.eulerAngles.z);
        public static void SetRotZ(this Transform transform, float z) => transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, z);

        public static void SetScaleX(this Transform transform, float x) => transform.localScale = new Vector3(x, transform.localScale.y, transform.localScale.z);
        public static void SetScaleY(this Transform transform, float y) => transform.localScale = new Vector3(transform.localScale.x, y, transform.localScale.z);
        public static void SetScaleZ(this Transform transform, float z) => transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y, z);

        /// <summary>
        /// Sets the local scaled based on the lossScale of the Transform.
        /// </summary>
        public static void SetLossyScale(this Transform transform, Vector3 lossyScale)
        {
            if(transform.IsNull()) return;
            
            Vector3 currentLocalScale = transform.localScale;
            Vector3 currentLossyScale = transform.lossyScale;
            transform.localScale = new Vector3(
                CalculScaleOn1Dimension(currentLocalScale.x, currentLossyScale.x, lossyScale.x),
                CalculScaleOn1Dimension(currentLocalScale.y, currentLossyScale.y, lossyScale.y),
                CalculScaleOn1Dimension(currentLocalScale.z, currentLossyScale.z, lossyScale.z));
        }
        
        /// <summary>
        /// Takes position, rotation and scale from another transform.
        /// </summary>
        public static void SynchronizeTransformWith(this Transform slave, Transform target)
        {
            if(slave.IsNull() || target.IsNull()) return;

            slave.SetPositionAndRotation(target.position, target.rotation);
            slave.SetLossyScale(target.lossyScale);
        }

        private static float CalculScaleOn1Dimension(float localA, float lossyA, float lossyB)
        {
            float value = lossyA != 0 ? localA / lossyA : 1f;
            return value * lossyB;
        }

        /// <summary>
        /// Will destroy all children if any.
        /// </summary>
        public static void ClearChildren(this Transform transform)
        {
            if(transform == null) return;

            for(int i = transform.childCount - 1; i >= 0; i--)
            {
                UnityEngine.Object.Destroy(transform.GetChild(i).gameObject);
            }
        }

        /// <summary>
        /// Returns all children of a transform.
        /// </summary>
        public static List<T> GetChildren<T>(this Transform transform) where T : Component
        { 
            if(transform == null || transform.childCount == 0) return null;

            var list = new List<T>(transform.childCount);
            var childCount = transform.childCount;
            for(int i = 0; i < childCount; i++)
            {
                if(transform.GetChild(i).TryGetComponent(out T component))
                {
                    list.Add(component);
                }
            }

            return list;
        }

        /// <summary>
        /// Returns all children of a transform.
        /// </summary>
        public static EnumerableTransform<T> Children<T>(this T transform) where T : Transform
        {
            return transform;
        }

        public static void ResetLocal(this Transform transform)
        {
            if(transform == null) return;
            
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;
        }

        /// <summary>
        /// Sets the RectTransform values to be like the local values
        /// </summary>
        public static void ResetLocalRect(this RectTransform transform)
        {
            ResetLocal(transform);
            transform.offsetMin = Vector2.zero;
            transform.offsetMax = Vector2.zero;
            transform.sizeDelta = Vector2.zero;
        }

        /// <summary>
        /// Sets the RectTransform values to be like the local values
        /// </summary>
        public static void ResetLocalRectWithParent(this RectTransform transform)
        {
            ResetLocalRect(transform);
            transform.offsetMax = Vector2.one;
        }
        
        /// <summary>
        /// Sets the Transform values to be like the local values (if its a RectTransform it will reset also the anchored values)
        /// </summary>
        public static void ResetLocalRect(this Transform transform)
        {
            if(transform is RectTransform rect)
            {
                ResetLocalRect(rect);
                return;
            }

            ResetLocal(transform);
        }
        
        /// <summary>
        /// Sets the Transform values to be like the local values (if its a RectTransform it will reset also the anchored values) also offsetMax to 1, 1
        /// </summary>
        public static void ResetLocalRectWithParent(this Transform transform)
        {
            if(transform is RectTransform rect)
            {
                ResetLocalRectWithParent(rect);
                return;
            }

            ResetLocal(transform);
        }

        public static void Set(this RectTransform rectTransform, RectAnchors anchors)
        {
            ResetLocalRect(rectTransform);
            rectTransform.anchorMin = new Vector2(anchors.XMin, anchors.YMin);
            rectTransform.anchorMax = new Vector2(anchors.XMax, anchors.YMax);
        }

        /// <summary>
        /// Saves the transfrom data easily. 
        /// </summary>
        public static TransformData Serialize(this Transform transform)
        {
            if (transform == null)
                return default;

            return new TransformData() 
            {
                LocalPosition = transform.localPosition,
                LocalRotation = transform.localRotation,
                LocalScale = transform.localScale,
            };
        }
        
        /// <summary>
        /// Load the transfrom data easily. 
        /// </summary>
        public static void Load(this Transform transform, TransformData data)
        {
            if (transform == null)
                return;

            transform.localPosition = data.LocalPosition;
            transform.localRotation = data.LocalRotation;
            transform.localScale = data.LocalScale;
        }

        /// <summary>
        /// Gets the relative path for a child of a unity transform.
        /// </summary>
        public static string GetFullPath(this Transform deepChild)
        {
            return GetRelativePath(deepChild, deepChild.Safe()?.root);
        }

        /// <summary>
        /// Gets the relative path for a child of a unity transform.
        /// </summary>
        public static string GetRelativePath(this Transform deepChild, Transform parent)
        {
            if(deepChild.IsNull()) return string.Empty;

            var currentParent = deepChild.parent;
            if(currentParent.IsNull())
                return null;
            if(currentParent == parent)
                return deepChild.name;

            string path = GetRelativePath(currentParent, parent);
            if(path == null)
                return null;

            return path + "/" + deepChild.name;
        }

        public static bool HasChangedInHierarchy(this Transform transform)
        {
            return transform && (transform.hasChanged || transform.parent.HasChangedInHierarchy());
        }

        /// <summary>
        /// Provide screen corners for the provided rect transform, using the provided camera.
        /// If no RectTransform is provided, 4 vector3 zero are returned.
        /// </summary>
        public static void GetScreenCorners(this RectTransform rectTransform, Vector3[] corners, Camera camera = null)
        {
            if (rectTransform == null)
            {
                for (int i = 0; i < 4; i++)
                {
                    corners[i] = new Vector3();
                }
                return;
            }

            rectTransform.GetWorldCorners(corners);
            for (int i = 0; i < 4; i++)
            {
                corners[i] =  RectTransformUtility.WorldToScreenPoint(camera, corners[i]);
            }
        }

        /// <summary>
        /// Linearly interpolates between the start and end with the lerp value.
        /// </summary>
        public static void Lerp(this Transform transform, Transform start, Transform end, float lerp)
        {
            if(transform.IsNull()) return;
            if(start.IsNull()) return;
            if(end.IsNull()) return;

            Vector3 newPos = Vector3.Lerp(start.position, end.position, lerp);
            Quaternion newRot = Quaternion.Lerp(start.rotation, end.rotation, lerp);
            transform.SetPositionAndRotation(newPos, newRot);

            Vector3 newScale = Vector3.Lerp(start.lossyScale, end.lossyScale, lerp);
            transform.SetLossyScale(newScale);
        }

        /// <summary>
        /// Linearly interpolates between the start and end with the lerp value, without clamping the lerp between 0 and 1.
        /// </summary>
        public static void LerpUnclamped(this Transform transform, Transform start, Transform end, float lerp)
        {
            if(transform.IsNull()) return;
            if(start.IsNull()) return;
            if(end.IsNull()) return;

            Vector3 newPos = Vector3.LerpUnclamped(start.position, end.position, lerp);
            Quaternion newRot = Quaternion.LerpUnclamped(start.rotation, end.rotation, lerp);
            transform.SetPositionAndRotation(newPos, newRot);

            Vector3 newScale = Vector3.LerpUnclamped(start.lossyScale, end.lossyScale, lerp);
            transform.SetLossyScale(newScale);
        }

        /// <summary>
        /// Lerp a transform to a position.
        /// </summary>
        public static IEnumerator LerpPosition(this Transform transform, float duration, Vector3 position, AnimationCurve curve = null, bool useTick = false, bool clamp = true)
        {
            if(transform.IsNull()) yield break;

            float timer = 0f;
            var origin = transform.position;
            while(timer < duration)
            {
                if(useTick)
                {
                    float stepStart = Time.time;
                    yield return Tick.WaitForFrames(1);
                    timer += Time.time - stepStart;
                }
                else
                {
                    yield return null;
                    timer += Time.deltaTime;
                }

                float lerp = curve.SafeEvaluate(Mathf.Clamp01(timer / duration));
                if(clamp)
                    transform.position = Vector3.Lerp(origin, position, lerp);
                else
                    transform.position = Vector3.LerpUnclamped(origin, position, lerp);
            }

            transform.position = position;
        }
        
        /// <summary>
        /// Lerp every transform by the offset.
        /// </summary>
        public static IEnumerator LerpPositions(this List<Transform> transforms, float duration, Vector3 offset, AnimationCurve curve = null, bool useTick = false, bool clamp = true)
        {
            using(PoolableList<WaitForRentetorCoroutine>.Pool(out var coroutines))
            {
                foreach(var transform in transforms)
                {
                    var position = transform.position + offset;
                    CoroutineHelper.StartAndAddRoutine(LerpPosition(transform, duration, position, curve, useTick, clamp), coroutines);
                }

                yield return CoroutineHelper.WaitForRoutines(coroutines);
            }
        }
        
        /// <summary>
        /// Lerp the local position.
        /// </summary>
        public static IEnumerator LerpLocalPosition(this Transform transform, float duration, Vector3 position, AnimationCurve curve = null, bool useTick = false, bool clamp = true)
        {
            if(transform.IsNull()) yield break;

            float timer = 0f;
            var origin = transform.localPosition;
            while(timer < duration)
            {
                if(useTick)
                {
                    float stepStart = Time.time;
                    yield return Tick.WaitForFrames(1);
                    timer += Time.time - stepStart;
                }
                else
                {
                    yield return null;
                    timer += Time.deltaTime;
                }

                float lerp = curve.SafeEvaluate(Mathf.Clamp01(timer / duration));
                if(clamp)
                    transform.localPosition = Vector3.Lerp(origin, position, lerp);
                else
                    transform.localPosition = Vector3.LerpUnclamped(origin, position, lerp);
            }

            transform.localPosition = position;
        }

        /// <summary>
        /// Lerp a transform to a position with a vertical offset.
        /// </summary>
        public static IEnumerator LerpPositionVerticalOffset(this Transform transform, float duration, Vector3 position, AnimationCurve verticalOffsetCurve = null, AnimationCurve curve = null)
        {
            if(transform.IsNull()) yield break;

            float timer = 0f;
            var origin = transform.position;
            while(timer < duration)
            {
                yield return null;
                timer += Time.deltaTime;
                float lerp = Mathf.Clamp01(timer / duration);
                float speed = curve.SafeEvaluate(lerp);
                var heightOffset = verticalOffsetCurve.SafeEvaluate(lerp) * Vector3.up;
                transform.position = Vector3.Lerp(origin, position, speed) + heightOffset;
            }
            var lastHeightOffset = verticalOffsetCurve.SafeEvaluate(1) * Vector3.up;
            transform.position = position + lastHeightOffset;
        }
        
        /// <summary>
        /// Lerp to a position with a vertical offset.
        /// </summary>
        public static IEnumerator LerpLocalPositionVerticalOffset(this Transform transform, float duration, Vector3 position, AnimationCurve verticalOffsetCurve = null, AnimationCurve curve = null)
        {
            if(transform.IsNull()) yield break;
            
            float timer = 0f;
            var origin = transform.localPosition;
            while(timer < duration)
            {
                yield return null;
                timer += Time.deltaTime;
                float lerp = Mathf.Clamp01(timer / duration);
                float speed = curve.SafeEvaluate(lerp);
                var heightOffset = verticalOffsetCurve.SafeEvaluate(lerp) * Vector3.up;
                transform.localPosition = Vector3.Lerp(origin, position, speed) + heightOffset;
            }
            var lastHeightOffset = verticalOffsetCurve.SafeEvaluate(1) * Vector3.up;
            transform.localPosition = position + lastHeightOffset;
        }

        public static IEnumerator Lerp(this RectTransform rectTransform, float duration, Vector2 anchorMin, Vector2 anchorMax, Vector2 anchoredPosition, Vector2 offsetMin, Vector2 offsetMax, AnimationCurve curve = null)
        {
            if(rectTransform == null) yield break;

            float timer = 0f;
            var min = rectTransform.anchorMin;
            var max = rectTransform.anchorMax;
            var pos = rectTransform.anchoredPosition;
            var oMin = rectTransform.offsetMin;
            var oMax = rectTransform.offsetMax;
            while(timer < duration)
            {
                yield return null;
                timer += Time.deltaTime;
                float lerp = curve.SafeEvaluate(Mathf.Clamp01(timer / duration));
                rectTransform.anchorMin = Vector2.Lerp(min, anchorMin, lerp);
                rectTransform.anchorMax = Vector2.Lerp(max, anchorMax, lerp);
                rectTransform.anchoredPosition = Vector2.Lerp(pos, anchoredPosition, lerp);
                rectTransform.offsetMin = Vector2.Lerp(oMin, offsetMin, lerp);
                rectTransform.offsetMax = Vector2.Lerp(oMax, offsetMax, lerp);
            }

            rectTransform.anchorMin = anchorMin;
            rectTransform.anchorMax = anchorMax;
            rectTransform.anchoredPosition = anchoredPosition;
            rectTransform.offsetMin = offsetMin;
            rectTransform.offsetMax = offsetMax;
        }
       
        /// <summary>
        /// Lerp to anchored position.
        /// </summary>
        public static IEnumerator LerpAnchoredPosition(this RectTransform rectTransform, float duration, Vector2 anchoredPosition, AnimationCurve curve = null)
        {
            if(rectTransform == null) yield break;

            float timer = 0f;
            var origin = rectTransform.anchoredPosition;
            while(timer < duration)
            {
                yield return null;
                timer += Time.deltaTime;
                float lerp = curve.SafeEvaluate(Mathf.Clamp01(timer / duration));
                rectTransform.anchoredPosition = Vector2.Lerp(origin, anchoredPosition, lerp);
            }

            rectTransform.anchoredPosition = anchoredPosition;
        }
        
        /// <summary>
        /// Lerp to sizeDelta.
        /// </summary>
        public static IEnumerator LerpSizeDelta(this RectTransform rectTransform, float duration, Vector2 sizeDelta, AnimationCurve curve = null)
        {
            if(rectTransform == null) yield break;

            float timer = 0f;
            var origin = rectTransform.sizeDelta;
            while(timer < duration)
            {
                yield return null;
                timer += Time.deltaTime;
                float lerp = curve.SafeEvaluate(Mathf.Clamp01(timer / duration));
                rectTransform.sizeDelta = Vector2.Lerp(origin, sizeDelta, lerp);
            }

            rectTransform.sizeDelta = sizeDelta;
        }

        /// <summary>
        /// Lerp the local scale.
        /// </summary>
        public static IEnumerator LerpScale(this Transform rectTransform, float duration, Vector3 localScale, AnimationCurve curve = null)
        {
            if(rectTransform == null) yield break;

            float timer = 0f;
            Vector3 origin = rectTransform.localScale;
            while(timer < duration)
            {
                yield return null;
                timer += Time.deltaTime;
                float lerp = curve.SafeEvaluate(Mathf.Clamp01(timer / duration));
                rectTransform.localScale = Vector3.Lerp(origin, localScale, lerp);
            }

            rectTransform.localScale = localScale;
        }

        /// <summary>
        /// Sets the pivot.
        /// </summary>
        public static IEnumerator LerpPivot(this RectTransform rectTransform, float duration, Vector2 pivot, AnimationCurve curve = null)
        {
            if(rectTransform == null) yield break;

            float timer = 0f;
            var origin = rectTransform.pivot;
            while(timer < duration)
            {
                yield return null;
                timer += Time.deltaTime;
                float lerp = curve.SafeEvaluate(Mathf.Clamp01(timer / duration));
                rectTransform.pivot = Vector2.Lerp(origin, pivot, lerp);
            }

            rectTransform.pivot = pivot;
        }
        
        /// <summary>
        /// Sets the pivot with anchorMin and anchorMax.
        /// </summary>
        public static IEnumerator LerpPivot(this RectTransform rectTransform, float duration, Vector2 pivot, Vector2 anchorMin, Vector2 anchorMax, AnimationCurve curve = null)
        {
            if(rectTransform == null) yield break;

            float timer = 0f;
            var origin = rectTransform.pivot;
            var min = rectTransform.anchorMin;
            var max = rectTransform.anchorMax;
            while(timer < duration)
            {
                yield return null;
                timer += Time.deltaTime;
                float lerp = curve.SafeEvaluate(Mathf.Clamp01(timer / duration));
                rectTransform.anchorMin = Vector2.Lerp(min, anchorMin, lerp);
                rectTransform.anchorMax = Vector2.Lerp(max, anchorMax, lerp);
                rectTransform.pivot = Vector2.Lerp(origin, pivot, lerp);
            }

            rectTransform.anchorMin = anchorMin;
            rectTransform.anchorMax = anchorMax;
            rectTransform.pivot = pivot;
        }

        /// <summary>
        /// Determines whether its position is snapped to the given PPU.
        /// </summary>
        public static bool IsSnapped2D(this Component component, int ppu)
        {
            if(component.SafeIsUnityNull()) return false;
            return component.transform.IsSnapped2D(ppu);
        }

        /// <summary>
        /// Determines whether its position is snapped to the given PPU.
        /// </summary>
        public static bool IsSnapped2D(this Transform transform, int ppu)
        {
            if(transform.SafeIsUnityNull()) return false;
            var origin = transform.position;
            var snappedPosition = transform.GetSnappedPosition2D(ppu);
            return Mathf.Approximately(snappedPosition.x, origin.x) && Mathf.Approximately(snappedPosition.y, origin.y);
        }

        /// <summary>
        /// Gets the snapped position.
        /// </summary>
        public static Vector2 GetSnappedPosition2D(this Transform transform, int ppu)
        {
            if(transform.SafeIsUnityNull()) return default;
            var position = transform.position;
            var snappedX = (float)Mathf.RoundToInt(position.x * ppu) / ppu;
            var snappedY = (float)Mathf.RoundToInt(position.y * ppu) / ppu;
            return new Vector2(snappedX, snappedY);
        }

        /// <summary>
        /// Snaps position to pixel positions. 
        /// </summary>
        public static void Snap2D(this Component component, int ppu)
        {
            component?.transform.Snap2D(ppu);
        }

        /// <summary>
        /// Snaps position to pixel positions. 
        /// </summary>
        public static void Snap2D(this Transform transform, int ppu)
        {
            if(transform.SafeIsUnityNull()) return;

            var snappedPosition = transform.GetSnappedPosition2D(ppu);
            transform.position = new Vector3(snappedPosition.x, snappedPosition.y, transform.position.z);
        }
        #endregion
    }
}
