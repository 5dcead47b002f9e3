/*
 * Static helpers for directional navigation: turning an input vector into a MoveDirection, skewing
 * a vector with ToGrid, and finding the component that lies best in a direction from a source.
 * FindClosest builds one SClosestContext from the source's rect, then hands each candidate to
 * TryPickBest. TryPickBest tries a containment test and then up to three test vectors through
 * TryBestScore and TryGetDotScore, which keep the best pick and its score in the shared context.
 * An infinite score ends the search early.
 */
using System.Collections.Generic;
using Rentetor.Tools.Extensions;
using Rentetor.Tools.GUI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Rentetor.Tools.Navigation
{
    /// <summary>
    /// Holds various static method used for navigation.
    /// </summary>
    public static class NavigationUtility
    {
        public static readonly MoveDirection[] AllDirections = new MoveDirection[]{ MoveDirection.Left, MoveDirection.Up, MoveDirection.Right, MoveDirection.Down};

        /// <summary>
        /// Tries to find the <see cref="EventSystem"/>'s CurrentSelectedGameObject's <see cref="NavigationManagerProxy"/> component, fetching
        /// the INavigationManagerProxy reference,
        /// </summary>
        /// <param name="manager">The manager we're trying to get from the current EventSystem selection.</param>
        /// <returns>True if we could get a manager and it is active. (null and false otherwise)</returns>
        public static bool TryGetCurrentManager(out NavigationManager manager)
        {
            manager = null;
            // Safe() on EventSystem.current means a missing event system leads to returning false
            // instead of dereferencing it.
            GameObject currentSelection = EventSystem.current.Safe()?.currentSelectedGameObject;
            if (currentSelection.IsNull() || !currentSelection.TryGetComponent(out NavigationManagerProxy proxy))
            { return false; }

            manager = proxy.Manager;
            // The manager is assigned before the activity check, so it may be non-null even when
            // the method returns false.
            return manager.IsActive;
        }

        public static Vector3 GetDirection(MoveDirection dir)
        {
            switch (dir)
            {
                case MoveDirection.Left: return Vector3.left;
                case MoveDirection.Up: return Vector3.up;
                case MoveDirection.Right: return Vector3.right;
                case MoveDirection.Down: return Vector3.down;
                // MoveDirection.None, and any value not listed, gives a zero vector.
                default: return Vector3.zero;
            }
        }

        public static MoveDirection DetermineMoveDirection(this Vector2 vector, float deadZone = 0.1f)
        {
            float x = vector.x;
            float y = vector.y;

            // The dead zone is compared as squared length. With the default 0.1, the vector (0.05,
            // 0.05) has sqrMagnitude 0.005, which is below 0.01, so it returns None.
            if (vector.sqrMagnitude < deadZone * deadZone) { return MoveDirection.None; }

            // A strictly larger horizontal part is needed, so ties go vertical: (1, 1) gives Up
            // and (1, -1) gives Down.
            if (Mathf.Abs(x) > Mathf.Abs(y))
            {
                if (x > 0) { return MoveDirection.Right; }
                return MoveDirection.Left;
            }

            if (y > 0) { return MoveDirection.Up; }
            return MoveDirection.Down;
        }

        public static Vector3 ToGrid(Vector3 vector3, float value)
        {
            // A value of zero or less returns the input unchanged. The result otherwise lies in
            // the x/y plane, and z is dropped.
            if (value <= 0) { return vector3; }
            Vector3 right = Vector3.right, up = Vector3.up;
            float rightDot = Vector3.Dot(vector3, right), upDot = Vector3.Dot(vector3, up);

            // Both axes are flipped to face the vector, so both dot products are non-negative and
            // the signs come back through the flipped axes.
            if (rightDot < 0f) { right = -right; rightDot = -rightDot; }
            if (upDot < 0f) { up = -up; upDot = -upDot;}
            bool splitOnRight = rightDot > upDot;

            // Ties make up the dominant axis. A purely axial vector returns its dominant part
            // directly.
            Vector3 dominant = rightDot > upDot ? right : up;
            Vector3 nonDominant = splitOnRight ? up : right;
            float dominantDot = splitOnRight ? rightDot : upDot;
            float nonDominantDot = splitOnRight ? upDot : rightDot;
            if (Mathf.Approximately(nonDominantDot, 0f)) { return dominantDot * dominant; }
            float angle = value * Mathf.PI / 2;

            // For (2, 1, 0) with value 1, the angle is π/2: (1 + 1·1)·2 along right plus 0 along
            // up gives (4, 0, 0). With value 0.5, sin and cos are about 0.707, giving about
            // (3.414, 0.707, 0).
            return (1 + nonDominantDot * Mathf.Sin(angle)) * dominantDot * dominant
                   + Mathf.Cos(angle) * nonDominantDot * nonDominant;
        }

        /// <summary>
        /// dir is normalized, and a NaN minimalDot becomes 0, which turns off the angle filter. The
        /// default 0.7071068 is cos 45°. The result is default(TComponent) if no candidate scores.
        /// </summary>
        public static TComponent FindClosest<TComponent>(TComponent source, List<TComponent> components, Vector3 dir,
            bool loop = false, float minimalDot = 0.7071068f)
        {
            int count = components.Count;
            dir = dir.normalized;

            SClosestContext<TComponent> context = new SClosestContext<TComponent>
            {
                source = source, loop = loop, minimalDot = float.IsNaN(minimalDot) ? 0f : minimalDot,
                dir = dir, oppositeDirection = -dir, maxScore = float.NaN
            };

            // The source rect, its center and its edge point toward dir are computed once. The
            // camera found by GetRect is cached in the context for later calls.
            GetRect(source, dir, out context.rect, out context.pos, out context.dirPos, ref context.camera);
            for (int i = 0; i < count; i++)
            {
                if (TryPickBest(ref context, components[i])) { return context.bestPick; }
            }

            return context.bestPick;
        }

        /// <summary>
        /// Passed by ref so that updates to bestPick, maxScore and camera persist across
        /// candidates. A maxScore of NaN means nothing has been picked yet.
        /// </summary>
        private struct SClosestContext<TComponent>
        {
            public Camera camera;
            public TComponent source;
            public Rect rect;
            public bool loop;
            public float minimalDot;
            public Vector3 dir;
            public Vector3 oppositeDirection;
            public Vector3 pos, dirPos;
            public float maxScore;
            public TComponent bestPick;
        }

        /// <summary>
        /// INavigable is tested first, so a navigable resolves through its checked GameObject even
        /// if it is also a Component. Any other type gives null.
        /// </summary>
        private static Transform GetTransform<T>(this T item)
        {
            return item switch
            {
                INavigable navigable => navigable.SafeGO().Safe()?.transform,
                Transform transform => transform,
                Component component => component.transform,
                GameObject goItem => goItem.transform,
                _ => null
            };
        }

        /// <summary>
        /// A zero-length vector scores +∞ and wins immediately, and a perpendicular one is
        /// rejected. Forward vectors score dot/|v|², which is cosθ/|v|, so closer and
        /// better-aligned targets score higher. For dir right, v = (3, 4) gives 0.12 and cos 0.6,
        /// which is below 0.707 and rejected. v = (4, 3) gives 0.16 and cos 0.8, which is accepted.
        /// </summary>
        private static bool TryGetDotScore<T>(ref SClosestContext<T> context, Vector3 myVector, out float score)
        {
            score = float.NaN;
            Vector3 dir = context.dir;
            float localScore = myVector.sqrMagnitude;
            if (localScore.Approximately(0)) { score = float.PositiveInfinity; return true; }
            float dot = Vector3.Dot(dir, myVector);

            if (dot.Approximately(0)) { return false; }
            float maxScore = context.maxScore;

            if (dot < 0)
            {
                // Behind the source, a vector counts only with loop enabled and while no forward
                // pick exists (NaN or negative maxScore). Its score is negative, so any forward
                // candidate later replaces it, and once maxScore is positive, candidates behind
                // are rejected.
                if (context.loop && (float.IsNaN(maxScore) || maxScore < 0)) // First "Loop" case.
                {
                    Vector3 projectedDir = myVector - dot * dir;
                    float projectionLength = projectedDir.magnitude;
                    score = dot / projectionLength * localScore;
                    return true;
                }

                return false;
            }

            score = dot / localScore;
            if (!float.IsNaN(maxScore) && score <= maxScore) { return false; }
            float dotLocalScore = context.minimalDot;
            if (dotLocalScore <= 0) { return true; }
            return score * Mathf.Sqrt(localScore) >= dotLocalScore;
        }

        /// <summary>
        /// On success, the item and its score are recorded. It returns true only for an infinite
        /// score, which makes FindClosest stop scanning.
        /// </summary>
        private static bool TryBestScore<T>(ref SClosestContext<T> context, T item, Vector3 myVector, out float score)
        {
            if (TryGetDotScore(ref context, myVector, out score))
            {
                context.bestPick = item;
                context.maxScore = score; return float.IsPositiveInfinity(score);
            }

            return false;
        }

        /// <summary>
        /// Skips the source itself and any candidate that Match treats as the same navigable. A
        /// candidate whose rect contains the source's edge point wins outright. Otherwise up to
        /// three test vectors may each update the best pick: from the source edge point to the
        /// item's facing edge point, the same point passed through MoveIn for both rects, and
        /// center to center.
        /// </summary>
        private static bool TryPickBest<T>(ref SClosestContext<T> context, T item)
        {
            // Filter out unwanted Navigable
            if (context.source is INavigable srcNav && item is INavigable itemNav && srcNav.Match(itemNav))
            {
                return false;
            }

            if (context.source.SafeEquals(item)) { return false; }
            // The item's edge point is taken toward oppositeDirection, which is its side facing
            // back toward the source.
            GetRect(item, context.oppositeDirection, out Rect itemRect, out Vector3 pos, out Vector3 otherPos,
                ref context.camera);
            if (itemRect.Contains(context.dirPos))
            {
                context.bestPick = item;
                context.maxScore = float.PositiveInfinity;
                return true;
            }

            // First iteration case
            if (TryBestScore(ref context, item, otherPos - context.dirPos, out _)) { return true; }

            // Second iteration case
            Vector3 otherPosInSourceRect = context.rect.MoveIn(otherPos);
            Vector3 sourcePosInItemRect = itemRect.MoveIn(otherPosInSourceRect);
            if (TryBestScore(ref context, item, sourcePosInItemRect - context.dirPos, out _)) { return true; }

            // Third iteration case
            return TryBestScore(ref context, item, pos - context.pos, out _);
        }

        /// <summary>
        /// The rect source is chosen in this order: the component as an IRectProvider, then an
        /// IRectProvider on its transform, then a RectTransform's world rect. Otherwise it uses the
        /// screen point of the transform's position. The camera is looked up only once per search
        /// and stored through the ref.
        /// </summary>
        private static void GetRect<TComponent>(this TComponent component, Vector3 dir, out Rect rect,
            out Vector3 centerPosition, out Vector3 dirPosition, ref Camera camera)
        {
            if (component is IRectProvider srcProvider && srcProvider.TryGetWorldRect(out rect))
            {
                centerPosition = rect.center;
                dirPosition = rect.GetPointOnRectEdge(dir);
                return;
            }

            Transform goTransform = component.GetTransform();
            if (goTransform.TryGetComponent(out srcProvider) && srcProvider.TryGetWorldRect(out rect))
            {
                centerPosition = rect.center;
                dirPosition = rect.GetPointOnRectEdge(dir);
                return;
            }

            if (goTransform is RectTransform rectTransform)
            {
                rect = rectTransform.GetWorldRect();
                centerPosition = rect.center;
                dirPosition = rect.GetPointOnRectEdge(dir);
                return;
            }

            if (camera == null) { camera = CameraUtility.main; }
            centerPosition = camera.WorldToScreenPoint(goTransform.position);
            // The edge point lies one unit from the center along dir, and the zero-size rect is
            // expanded to cover both points.
            dirPosition = centerPosition + dir;
            rect = new Rect(centerPosition, Vector2.zero);
            rect = rect.ExpandTo(dirPosition);
        }
    }
}
