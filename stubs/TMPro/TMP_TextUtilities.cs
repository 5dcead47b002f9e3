// Stand-in for TMPro.TMP_TextUtilities (TextMeshPro): finding the character or link under a
// screen point, over the character boxes of the text's last generation, and the hash codes that
// styles and links use.
using UnityEngine;

namespace TMPro
{
    public static class TMP_TextUtilities
    {
        /// <summary>
        /// Index of the link whose characters' box (one per line it spans) contains the screen
        /// point, or -1.
        /// </summary>
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            if (!TryGetLocalPoint(text, position, camera, out Vector2 point))
            {
                return -1;
            }
            TMP_TextInfo info = text.textInfo;
            for (int i = 0; i < info.linkCount; i++)
            {
                if (LinkDistance(info, info.linkInfo[i], point) <= 0f)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Index of the link closest to the screen point (distance to its boxes), or -1 when the
        /// text has none.
        /// </summary>
        public static int FindNearestLink(TMP_Text text, Vector3 position, Camera camera)
        {
            if (!TryGetLocalPoint(text, position, camera, out Vector2 point))
            {
                return -1;
            }
            TMP_TextInfo info = text.textInfo;
            int nearest = -1;
            float best = float.PositiveInfinity;
            for (int i = 0; i < info.linkCount; i++)
            {
                float distance = LinkDistance(info, info.linkInfo[i], point);
                if (distance < best)
                {
                    best = distance;
                    nearest = i;
                }
            }
            return nearest;
        }

        /// <summary>
        /// Index of the character whose box contains the screen point, or -1.
        /// </summary>
        public static int FindIntersectingCharacter(TMP_Text text, Vector3 position, Camera camera, bool visibleOnly)
        {
            if (!TryGetLocalPoint(text, position, camera, out Vector2 point))
            {
                return -1;
            }
            TMP_TextInfo info = text.textInfo;
            for (int i = 0; i < info.characterCount; i++)
            {
                TMP_CharacterInfo character = info.characterInfo[i];
                if (visibleOnly && !character.isVisible)
                {
                    continue;
                }
                if (Distance(BoxOf(character), point) <= 0f)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Index of the character whose box is closest to the screen point, or -1.
        /// </summary>
        public static int FindNearestCharacter(TMP_Text text, Vector3 position, Camera camera, bool visibleOnly)
        {
            if (!TryGetLocalPoint(text, position, camera, out Vector2 point))
            {
                return -1;
            }
            TMP_TextInfo info = text.textInfo;
            int nearest = -1;
            float best = float.PositiveInfinity;
            for (int i = 0; i < info.characterCount; i++)
            {
                TMP_CharacterInfo character = info.characterInfo[i];
                if (visibleOnly && !character.isVisible)
                {
                    continue;
                }
                float distance = Distance(BoxOf(character), point);
                if (distance < best)
                {
                    best = distance;
                    nearest = i;
                }
            }
            return nearest;
        }

        /// <summary>
        /// Where the ray through the screen point meets the plane of the transform. Without a
        /// camera the ray runs straight along z from the point (screen space is world space).
        /// </summary>
        public static bool ScreenPointToWorldPointInRectangle(Transform transform, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            Vector3 origin = new Vector3(screenPoint.x, screenPoint.y, 0f);
            Vector3 direction = Vector3.forward;
            if (cam != null)
            {
                Ray ray = cam.ScreenPointToRay(new Vector3(screenPoint.x, screenPoint.y, 0f));
                origin = ray.origin;
                direction = ray.direction;
            }
            Vector3 normal = transform.rotation * Vector3.back;
            float facing = Vector3.Dot(direction, normal);
            if (Mathf.Abs(facing) < 1e-6f)
            {
                worldPoint = Vector3.zero;
                return false;
            }
            float distance = Vector3.Dot(transform.position - origin, normal) / facing;
            worldPoint = origin + direction * distance;
            return true;
        }

        /// <summary>
        /// djb2-style hash (hash * 33 ^ char) of the string as is.
        /// </summary>
        public static int GetSimpleHashCode(string s)
        {
            int hashCode = 0;
            if (s == null)
            {
                return hashCode;
            }
            for (int i = 0; i < s.Length; i++)
            {
                hashCode = ((hashCode << 5) + hashCode) ^ s[i];
            }
            return hashCode;
        }

        /// <summary>
        /// The same hash over the upper-cased string, so names differing only in case match.
        /// </summary>
        public static int GetHashCodeCaseInSensitive(string s)
        {
            int hashCode = 0;
            if (s == null)
            {
                return hashCode;
            }
            for (int i = 0; i < s.Length; i++)
            {
                hashCode = ((hashCode << 5) + hashCode) ^ char.ToUpperInvariant(s[i]);
            }
            return hashCode;
        }

        /// <summary>
        /// The screen point on the text's plane, in the text's local space. Texts under a Screen
        /// Space Overlay canvas ignore the camera.
        /// </summary>
        private static bool TryGetLocalPoint(TMP_Text text, Vector3 position, Camera camera, out Vector2 point)
        {
            point = Vector2.zero;
            if (text == null)
            {
                return false;
            }
            Canvas canvas = text.canvas;
            if (canvas != null && canvas.rootCanvas != null && canvas.rootCanvas.renderMode == RenderMode.ScreenSpaceOverlay)
            {
                camera = null;
            }
            Transform transform = text.transform;
            if (!ScreenPointToWorldPointInRectangle(transform, position, camera, out Vector3 world))
            {
                return false;
            }
            Vector3 local = transform.InverseTransformPoint(world);
            point = new Vector2(local.x, local.y);
            return true;
        }

        /// <summary>
        /// Smallest distance from the point to the link's boxes, one box per line of the link;
        /// zero or less inside. Infinite for an empty link.
        /// </summary>
        private static float LinkDistance(TMP_TextInfo info, TMP_LinkInfo link, Vector2 point)
        {
            float best = float.PositiveInfinity;
            int end = Mathf.Min(link.linkTextfirstCharacterIndex + link.linkTextLength, info.characterCount);
            int i = link.linkTextfirstCharacterIndex;
            while (i < end)
            {
                int line = info.characterInfo[i].lineNumber;
                Rect box = BoxOf(info.characterInfo[i]);
                i++;
                while (i < end && info.characterInfo[i].lineNumber == line)
                {
                    Rect next = BoxOf(info.characterInfo[i]);
                    box = Rect.MinMaxRect(Mathf.Min(box.xMin, next.xMin), Mathf.Min(box.yMin, next.yMin), Mathf.Max(box.xMax, next.xMax), Mathf.Max(box.yMax, next.yMax));
                    i++;
                }
                best = Mathf.Min(best, Distance(box, point));
            }
            return best;
        }

        private static Rect BoxOf(TMP_CharacterInfo character)
        {
            return Rect.MinMaxRect(
                Mathf.Min(character.bottomLeft.x, character.topRight.x),
                Mathf.Min(character.bottomLeft.y, character.topRight.y),
                Mathf.Max(character.bottomLeft.x, character.topRight.x),
                Mathf.Max(character.bottomLeft.y, character.topRight.y));
        }

        private static float Distance(Rect box, Vector2 point)
        {
            float dx = Mathf.Max(Mathf.Max(box.xMin - point.x, 0f), point.x - box.xMax);
            float dy = Mathf.Max(Mathf.Max(box.yMin - point.y, 0f), point.y - box.yMax);
            return Mathf.Sqrt(dx * dx + dy * dy);
        }
    }
}
