using UnityEngine;
using Rentetor.Tools;
using System.Collections.Generic;
using System.Linq;
using Object = UnityEngine.Object;
#if UNITY_EDITOR
using UnityEditor;
#endif
namespace Rentetor.Tools
{
    [SafeInitializeOnLoad]
    public static class ScriptableObjectExtensions
    {
        #region List
        /// <summary>
        /// Remove every null values from the list.
        /// </summary>
        public static void RemoveNull<T>(this List<T> list) where T : Object
        {
            for (int i = list.Count - 1; i >= 0; i--)
            {
                if (list[i].IsNull())
                {
                    list.RemoveAt(i);
                }
            }
        }
        #endregion

        #region Object Methods
        /// <summary>
        /// DO NOT USE UNLESS REQUIRED TO. Sets the scriptable object dirty on the next Editor Update.
        /// </summary>
        /// <param name="forceSave">If true, the change will be saved instantly to the disk.</param>
        public static void RentetorSetDirty(this Object so, bool forceSave = true)
        {
#if UNITY_EDITOR
            EditorUtility.SetDirty(so);
            if(forceSave)
            {
                AssetDatabase.SaveAssetIfDirty(so);
#if OVERRIDE_UNITY_PREFAB_SYSTEM
                PrefabOverrideHelper.ProcessOverrideAssets();
#endif
                Debug.LogError($"{so.name} saved", so);
            }

#endif
        }
        #endregion

        #region Destroy
        /// <summary>
        /// Depending if the app is playing or not, call DestroyImmediate or Destory. 
        /// </summary>
        public static void SafeDestroy(this Object obj)
        {
            if (obj == null) return;

            if (Application.IsPlaying(obj))
                Object.Destroy(obj);
            else
                Object.DestroyImmediate(obj);
        }

        public static void SafeDestroyGO(this Component obj)
        {
            if (obj == null) return;

            obj.gameObject.SafeDestroy();
        }
        #endregion

        #region SafeGet
        public static bool SafeHasLabel(this Object obj, string label)
        {
#if UNITY_EDITOR
            if (obj == null) return false;
            if (!AssetDatabase.Contains(obj)) return false;

            var labels = AssetDatabase.GetLabels(obj);
            return labels != null && labels.Contains(label);
#else
            return false;
#endif
        }
        #endregion
    }
}
