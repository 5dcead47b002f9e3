/*
 * Null-guarded helpers for Unity materials: toggling or setting shader keywords, animating a float
 * property from a coroutine, making a separate copy of a shared material, and setting vector and
 * color properties. Most helpers do nothing when the material fails its null check.
 */
using System;
using System.Collections;
using UnityEngine;

public static class MaterialExtensions
{
    public static void ToggleKeyword(this Material material, string keyword)
    {
        if (material.IsNull())
        {
            return;
        }

        if (material.IsKeywordEnabled(keyword))
        {
            material.DisableKeyword(keyword);
        }
        else
        {
            material.EnableKeyword(keyword);
        }
    }

    public static void SetKeyword(this Material material, string keyword, bool enable)
    {
        if (material.IsNull())
        {
            return;
        }

        if (enable)
        {
            material.EnableKeyword(keyword);
        }
        else
        {
            material.DisableKeyword(keyword);
        }
    }

    #region CoRoutines
    /// <summary>
    /// Runs as a coroutine that yields one frame before each step, so the first write lands a frame
    /// after start; the origin is read once, and progress is clamped to 0..1 and passed through
    /// curve.SafeEvaluate before lerping. With duration 1, 0.25 s frames and a linear mapping, the
    /// value moves 25%, 50%, 75% and 100% of the way. A duration of zero or less skips the loop and
    /// leaves the value unchanged.
    /// </summary>
    public static IEnumerator LerpFloat(this Material material, int id, float target, float duration, AnimationCurve curve = null)
    {
        if (material.IsNull())
        {
            yield break;
        }
        float timer = 0.0f;
        float origin = material.GetFloat(id);
        while (timer < duration)
        {
            yield return null;
            timer += Time.deltaTime;
            float lerp = curve.SafeEvaluate(Mathf.Clamp(timer / duration, 0, 1));
            float value = Mathf.Lerp(origin, target, lerp);
            material.SetFloat(id, value);
        }
    }
    #endregion

    /// <summary>
    /// Makes a new copy of source only when instance is null or uses a different shader, names it
    /// with an " (Instance)" suffix and returns true only then; an existing instance with the same
    /// shader is kept even if other properties differ. A null source clears instance and returns
    /// false.
    /// </summary>
    public static bool TryGetNewMaterialInstance(this Material source, ref Material instance)
    {
        if (source.IsNull())
        {
            instance = null;
            return false;
        }
        if (instance.IsNull() || source.shader != instance.shader)
        {
            instance = new Material(source)
            {
                name = $"{source.name} (Instance)",
            };

            return true;
        }

        return false;
    }

    /// <summary>
    /// Same as the ref overload but hands back the result, which is the passed-in material when no
    /// copy was made.
    /// </summary>
    public static Material TryGetNewMaterialInstance(this Material source, Material instance)
    {
        TryGetNewMaterialInstance(source, ref instance);
        return instance;
    }


    #region Safe
    public static void SafeSetVector(this Material material, int nameId, Vector4 value)
    {
        if (material.IsNotNull())
        {
            material.SetVector(nameId, value);
        }
    }

    public static void SafeSetVector(this Material material, string name, Vector4 value)
    {
        if (material.IsNotNull())
        {
            material.SetVector(name, value);
        }
    }

    public static void SafeSetColor(this Material material, int nameId, Color value)
    {
        if (material.IsNotNull())
        {
            material.SetColor(nameId, value);
        }
    }

    public static void SafeSetColor(this Material material, string name, Color value)
    {
        if (material.IsNotNull())
        {
            material.SetColor(name, value);
        }
    }
    #endregion
}
