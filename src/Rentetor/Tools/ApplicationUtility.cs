using UnityEngine;
using UnityEngine.SceneManagement;

#if UNITY_EDITOR
using UnityEditor;
#endif

namespace Rentetor.Tools
{
    public static class ApplicationUtility
    {
        public static bool IsEditorNotPlaying()
        {
#if UNITY_EDITOR
            return !Application.isPlaying
                   && !EditorApplication.isUpdating
                   && !BuildPipeline.isBuildingPlayer
                   && !EditorApplication.isPlayingOrWillChangePlaymode;
#else
            return false;
#endif
        }
    }
}
