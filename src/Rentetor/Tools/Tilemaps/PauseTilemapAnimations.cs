/*
 * Freezes the listed tilemaps on a fixed animation frame when the component wakes. When
 * _deactivate is set, their GameObjects are also deactivated afterwards. FillByName rebuilds the
 * list from child tilemaps whose names contain a given pattern.
 */
using System.Collections.Generic;
using HSerializationHelper = Rentetor.Tools.Generic.SHSerializationHelper;
using UnityEngine;
using UnityEngine.Tilemaps;

namespace Rentetor.Tools.Tilemaps
{
    public class PauseTilemapAnimations : MonoBehaviour
    {
        [UnityEngine.SerializeField] private int _frame;
        [UnityEngine.SerializeField] private bool _deactivate;
        [UnityEngine.SerializeField] private List<Tilemap> _tilemaps;

        private void FillByName(string pattern)
        {
            // The list is cleared first, so it ends up holding only matches for this pattern.
            // string.Contains matches case-sensitively.
            _tilemaps.Clear();
            using (gameObject.PoolComponentsInChildren(true, out List<Tilemap> tilemaps))
            {
                foreach (var tilemap in tilemaps)
                {
                    if (tilemap.name.Contains(pattern))
                    {
                        _tilemaps.Add(tilemap);
                    }
                }
            }
        }
        
        private void Awake()
        {
            // Every listed tilemap is paused and then set to _frame. With _deactivate set, the
            // same tilemaps are hidden right after.
            _tilemaps.SetAnimationFlags(TileAnimationFlags.PauseAnimation);
            _tilemaps.SetAnimationFrame(_frame);

            if (_deactivate)
            {
                foreach (var tilemap in _tilemaps)
                {
                    tilemap.SafeSetGameobjectActive(false);
                }
            }
        }
    
    }
}
