/*
 * Plays the listed tilemaps' animations once each time the component is enabled, optionally after
 * a delay during which they stay paused on frame 0. Enabling activates the tilemaps' GameObjects
 * and disabling deactivates them. Both paths stop any pending delay routine, which Routine holds,
 * so a quick disable and enable restarts the delay instead of running two.
 */
using Rentetor.Helpers.Coroutines;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;
using HSerializationHelper = Rentetor.Tools.Generic.SHSerializationHelper;

namespace Rentetor.Tools.Tilemaps
{
    public class TilemapAnimations : MonoBehaviour
    {
        [UnityEngine.SerializeField] private float _delayBeforeAnimations;
        [UnityEngine.SerializeField] private List<Tilemap> _tilemaps;
        [UnityEngine.SerializeField] private List<Tilemap> _frameTilemaps;

        private WaitForRentetorCoroutine Routine { get; set; } = null;

        private void OnEnable()
        {
            // Stops a delay left over from an earlier enable before a new one can start.
            StopRoutine();

            // Example: with _delayBeforeAnimations at 0.5, the tilemaps hold frame 0 and play
            // after 0.5 seconds. With 0 or less they play at once.
            if (_delayBeforeAnimations > 0f)
            {
                _tilemaps.SetAnimationFlags(TileAnimationFlags.PauseAnimation);
                _tilemaps.SetAnimationFrame(0);
                Routine = CoroutineHelper.StartCoroutine(SetFlags());
            }
            else
            {
                Setup();
            }

            // Runs after either branch, so the GameObjects are active while the delayed routine
            // waits.
            SetActive(true);
        }
        private void OnDisable()
        {
            StopRoutine();
            SetActive(false);
        }
        
        private void Setup()
        {
            _tilemaps.PlayOnce();
        }

        private IEnumerator SetFlags()
        {
            _tilemaps.SetAnimationFlags(TileAnimationFlags.PauseAnimation);
            yield return new RentetorWaitForSeconds(_delayBeforeAnimations);
            Setup();
        }

        private void StopRoutine()
        {
            CoroutineHelper.SafeStopIfRunning(Routine);
            Routine = null;
        }
        private void SetActive(bool toggle)
        {
            foreach (var tilemap in _tilemaps)
            {
                tilemap.SafeSetGameobjectActive(toggle);
            }
        }

        /// <summary>
        /// Works only on _frameTilemaps, a separate list from the tilemaps played in Setup.
        /// </summary>
        private void SetFrame(int frame) => _frameTilemaps.SetAnimationFrame(frame);

    }
}
