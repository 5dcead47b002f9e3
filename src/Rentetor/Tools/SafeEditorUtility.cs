using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;

using UnityEngine;
using UnityEngine.Profiling;

using Object = UnityEngine.Object;

using Rentetor.Helpers.Coroutines;

#if UNITY_EDITOR
using UnityEditor;
#endif

namespace Rentetor.Tools
{
    public static class SafeEditorUtility
    {
        public static int SafeGetFrameCount()
        {
            return Time.frameCount;
        }

        public static bool? IsPlayingOverride { get; set; }
        public static bool IsPlayingOrWillChangePlaymode => IsPlayingOverride != null ? IsPlayingOverride.Value : IsPlaying;
        public static bool IsPlaying => IsPlayingOverride != null ? IsPlayingOverride.Value : Application.isPlaying;

        public static bool IsBuilding
        {
            get
            {
#if UNITY_EDITOR
                return BuildPipeline.isBuildingPlayer;
#else
                return false;
#endif
            }
        }

        [Conditional("UNITY_EDITOR")]
        public static void RequestCanvasUpdate()
        {
#if UNITY_EDITOR
            EditorApplication.RepaintProjectWindow();
#endif
        }

        [Conditional("UNITY_EDITOR")]
        public static void RefreshObject(Object target)
        {
#if UNITY_EDITOR
            EditorUtility.SetDirty(target);
            EditorApplication.delayCall += () => AssetDatabase.SaveAssets();
#endif
        }
        [Conditional("UNITY_EDITOR")]
        public static void RequestSaveAssets(bool delayed = false)
        {
#if UNITY_EDITOR
            if (delayed)
                EditorApplication.delayCall += () => AssetDatabase.SaveAssets();
            else
                AssetDatabase.SaveAssets();
#endif
        }
        [Conditional("UNITY_EDITOR")]
        public static void RequestEditingAsset(bool saveAsset = false)
        {
#if UNITY_EDITOR
            RequestCanvasUpdate();
            if (saveAsset)
                EditorApplication.delayCall += () => AssetDatabase.SaveAssets();
#endif
        }

        public static IEnumerable<T> LoadAllAssetsOfType<T>(string rootPath = null) where T : Object
        {
#if UNITY_EDITOR
            string[] guids;
            if (rootPath == null)
                guids = AssetDatabase.FindAssets($"t:{typeof(T).Name}");
            else
                guids = AssetDatabase.FindAssets($"t:{typeof(T).Name}", new string[] { rootPath });

            for (int i = 0; i < guids.Length; i++)
                yield return AssetDatabase.LoadAssetAtPath<T>(AssetDatabase.GUIDToAssetPath(guids[i]));
#else
            return null;
#endif
        }

        public static T CreateObjectInstance<T>() where T : ScriptableObject
        {
            return ScriptableObject.CreateInstance<T>();
        }
        public static T CreateObjectInstance<T>(Type type) where T : ScriptableObject
        {
            return ScriptableObject.CreateInstance(type) as T;
        }

        public static bool TryCreateAssetInProject<T>(string assetName, out T asset, string path = null) where T : ScriptableObject
        {
#if UNITY_EDITOR
            if (path == null)
                path = StringComparer.OrdinalIgnoreCase.Equals(Application.dataPath, "data") ? "./" : "Assets/";

            asset = ScriptableObject.CreateInstance<T>();
            if (AssetDatabase.Contains(asset))
            {
                asset = default(T);
                return false;
            }

            string assetPath = path.EndsWith("/") ? path + assetName + ".asset" : path + "/" + assetName + ".asset";
            AssetDatabase.CreateAsset(asset, assetPath);

            EditorUtility.FocusProjectWindow();
            ProjectWindowUtil.ShowCreatedAsset(asset);

            return true;
#else
            asset = default(T);
            return false;
#endif
        }
        public static bool TryCreateAssetInProject<T>(string assetName, Type type, out T asset, string path = null) where T : ScriptableObject
        {
#if UNITY_EDITOR
            if (path == null)
                path = StringComparer.OrdinalIgnoreCase.Equals(Application.dataPath, "data") ? "./" : "Assets/";

            asset = ScriptableObject.CreateInstance(type) as T;
            if (AssetDatabase.Contains(asset))
            {
                asset = default(T);
                return false;
            }

            string assetPath = path.EndsWith("/") ? path + assetName + ".asset" : path + "/" + assetName + ".asset";
            AssetDatabase.CreateAsset(asset, assetPath);

            EditorUtility.FocusProjectWindow();
            ProjectWindowUtil.ShowCreatedAsset(asset);

            return true;
#else
            asset = default(T);
            return false;
#endif
        }

        public static List<T> SafeGetAssets<T>() where T : UnityEngine.Object
        {
#if UNITY_EDITOR
            return new List<T>(AssetDatabase.FindAssets($"t:{typeof(T).Name}").Select(
                (str) => AssetDatabase.LoadAssetAtPath<T>(AssetDatabase.GUIDToAssetPath(str))));
#else
            return null;
#endif
        }
        public static string[] SafeGetAssetNames<T>() where T : UnityEngine.Object
        {
#if UNITY_EDITOR
            return AssetDatabase.FindAssets($"t:{typeof(T).Name}").Select(
                (str) => AssetDatabase.LoadMainAssetAtPath(AssetDatabase.GUIDToAssetPath(str)).name).ToArray();
#else
            return null;
#endif
        }
        public static List<string> GetNames<T>()
        {
#if UNITY_EDITOR
            return new List<string>(AssetDatabase.FindAssets($"t:{typeof(T).Name}").Select(
                (str) => AssetDatabase.LoadMainAssetAtPath(AssetDatabase.GUIDToAssetPath(str)).name));
#else
            return null;
#endif
        }

        public static IEnumerable<T> GetSubAssets<T>(ScriptableObject scriptableObject) where T : UnityEngine.Object
        {
#if UNITY_EDITOR
            string path = AssetDatabase.GetAssetPath(scriptableObject);
            return AssetDatabase.LoadAllAssetRepresentationsAtPath(path).OfType<T>();
#else
            return null;
#endif
        }

        static void DelayedCallback()
        {
            Action updateCalls = _delayUpdateCall;
            _delayUpdateCall = null;

            if (updateCalls == null)
                return;

            updateCalls();
        }
        static IEnumerator DelayedCallbackRoutine(Action callback)
        {
            yield return CoroutineHelper.EndOfRoutine;
            callback?.Invoke();
        }

        [NonSerialized]
        static Action _delayUpdateCall;
        public static event Action DelayUpdateCall
        {
            add
            {
                if (_delayUpdateCall == null)
                {
                    CoroutineHelper.StartCoroutine(DelayedCallbackRoutine(DelayedCallback));
                }

                _delayUpdateCall += value;
            }
            remove
            {
                _delayUpdateCall -= value;
            }
        }

        public static T GetEditorSingleton<T>() where T : ScriptableObject
        {
#if !UNITY_EDITOR
            return default;
#else
            IEnumerator<T> instances = AssetDatabase.FindAssets($"t:" + typeof(T).Name, new string[] { "Assets/Resources" }).Select((str) =>
            AssetDatabase.LoadAssetAtPath<T>(AssetDatabase.GUIDToAssetPath(str))).GetEnumerator();

            int count = 0;
            T result = null;

            while (instances.MoveNext() && instances.Current != null)
            {
                result = instances.Current;
                count++;

                if (count > 1)
                {
                    FatalDebug.Break("You have more than one instance of this SO active at once");
                    break;
                }
            }

            instances.Dispose();

            return result;
#endif
        }

        public static void SelectConcreteType<T>(Action<Type> onSelection)
        {
            SelectConcreteType<T, T>(onSelection);
        }
        public static void SelectConcreteType<T>(Type selectedType, Action<Type> onSelection)
        {
            SelectConcreteType(typeof(T), selectedType, onSelection);
        }
        public static void SelectConcreteType<TBase, TSelected>(Action<Type> onSelection) where TSelected : TBase
        {
            SelectConcreteType(typeof(TBase), typeof(TSelected), onSelection);
        }
        public static void SelectConcreteType(Type baseType, Type selectedType, Action<Type> onSelection)
        {
#if UNITY_EDITOR
            AdvancedTypePopup popup = new AdvancedTypePopup(baseType, selectedType,
            new AdvancedTypePopupAttribute(
                    includeAbstracts: false,
                    includeGenericTypeDefinitions: false,
                    includeMonoBehaviours: false,
                    includeValueTypes: baseType.IsValueType,
                    includeScriptableObjects: true,
                    includeSerializedTypes: true));

            popup.OnSelectionChanged += type =>
            {
                FatalDebug.Log($"Selected concrete type {type}");
                onSelection(type);
            };

            popup.EditorWindow.ShowPopup();
#endif
        }

        public static RuntimePlatform GetTargetPlatform()
        {
            return Application.platform;
        }
        public static bool IsConsolePlatform()
        {
            var platform = GetTargetPlatform();
            return platform == RuntimePlatform.PS4 ||
                   platform == RuntimePlatform.XboxOne ||
                   platform == RuntimePlatform.Switch ||
                   platform == RuntimePlatform.PS5 ||
                   platform == RuntimePlatform.GameCoreXboxSeries ||
                   platform == RuntimePlatform.GameCoreXboxOne;
        }
        public static bool IsEditor()
        {
            return Application.isEditor;
        }

        public static SystemLanguage GetSystemLanguage()
        {
            return Application.systemLanguage;
        }
        public static CultureInfo GetSystemCulture()
        {
            return CultureInfo.CurrentUICulture;
        }
    }
}
