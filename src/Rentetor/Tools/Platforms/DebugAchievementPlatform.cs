using System.Collections;
using Rentetor.Helpers.Coroutines;
using Rentetor.Tools.Tables;
using UnityEngine;

namespace Rentetor.Tools.Platforms
{
    [CreateAssetMenu(fileName = nameof(DebugAchievementPlatform) + ".asset",
        menuName = "Rentetor/Platform/" + nameof(DebugAchievementPlatform))]
    internal class DebugAchievementPlatform : AchievementPlatform
    {
        [SerializeField] private string _format = "Log UnlockAchievement {0}";
        [SerializeField] private float _waitDuration = 0.5f;
        [SerializeField] private bool _editorOnly;
        [SerializeField] private bool _logIdMap;
        [SerializeField] private bool _logNoIdInMap;
        [SerializeField] private bool _logUnlock;
        [SerializeField] private UniqueIdMap _idMap;

        protected override IEnumerator PerformUnlockAchievement(IUniqueId uniqueId)
        {
            // Outside the editor an editor-only instance does nothing and returns a routine that
            // does not wait.
            if (_editorOnly && !SafeEditorUtility.IsEditor())
                return CoroutineHelper.NoWait;

            var id = uniqueId.SafeUniqueId();

            // A mapped id replaces the original in the unlock log. For example, an id mapped to
            // "A" with the default format logs "Log UnlockAchievement A".
            if (_idMap.IsNotNull() && _idMap.TryGetValue(uniqueId, out string mapId))
            {
                if (_logIdMap)
                    Debug.Log($"[{this.name}] Found Id {id} => {mapId} in {_idMap}");

                id = mapId;
            }
            else if (_logNoIdInMap)
                Debug.LogError($"[{this.name}] No Id {id} in {_idMap}");

            if (_logUnlock)
                Debug.Log(string.Format(_format, id), this);

            return new RentetorWaitForSeconds(_waitDuration);
        }
    }
}
