/*
 * Keeps one pooled RectTransform over each link in a TextMeshPro text whose id matches a chosen
 * id, so each such link can carry its own interactive object. While enabled, it listens for the
 * text's pre-render event and marks itself dirty. It rebuilds the boxes in the next LateUpdate, so
 * several changes in one frame cause a single rebuild. Spawning runs only in play mode unless the
 * editor flag is set.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;

namespace Rentetor.Tools
{
    /// <summary>
    /// Spawns interactable elements on TextMeshGUI Link Elements.
    /// </summary>
    public class RentetorTextLinkSpawner : MonoBehaviour
    {
        #region FIELDS and PROPERTIES
        [SerializeField] private TextMeshProUGUI                  _tmp;
        [SerializeField] private RectTransformPoolerComponent     _pooler;
        /// <summary>
        /// Compared, ignoring case, against each link's id; the inspector dropdown lists the ids
        /// currently in the text.
        /// </summary>
        [SerializeField] private string                           _linkId;

        private bool _updageInEditor;
        private bool _isDirty;
        #endregion
        
        #region BASE METHODS
        private void OnEnable()
        {
            Register(true);
            // Spawns at once on enable rather than waiting for the next text change.
            UpdateSpawn();
        }
        private void LateUpdate()
        {
            if (_isDirty is false) return;
            UpdateSpawn();
        }

        private void OnDisable()
        {
            Register(false);
        }
        #endregion
        
        #region METHODS
        private void Register(bool toggle)
        {
            if (_tmp.IsNull()) return;
            if (toggle)
            {
                _tmp.OnPreRenderText += OnTextInfoChange;
            }
            else
            {
                _tmp.OnPreRenderText -= OnTextInfoChange;
            }
        }
        
        private void OnTextInfoChange(TMP_TextInfo textInfo)
        {
            SetDirty();
        }

        private void SetDirty()
        {
            _isDirty = true;
        }
        
        private void UpdateSpawn()
        {
            // Outside play mode nothing is spawned and the dirty flag is left as it was.
            if (_updageInEditor is false && Application.IsPlaying(this) is false) return;
            var info = _tmp.textInfo;
            UpdateSpawn(info);
        }
        private void UpdateSpawn(TMP_TextInfo info)
        {
            int linkCount = info.linkCount;
            using var poolLinks = PoolableList<TMP_LinkInfo>.Pool(out var links);
            for (int i = 0; i < linkCount; i++)
            {
                TMP_LinkInfo linkInfo = info.linkInfo[i];
                // Links with no text are skipped, since they have no characters to place a box on.
                if (linkInfo.linkTextLength < 1) continue;

                string id = linkInfo.GetLinkID();
                if (_linkId.Equals(id, System.StringComparison.InvariantCultureIgnoreCase) is false) continue;

                links.Add(linkInfo);
            }

            linkCount = links.Count;
            // Asks the pool for as many items as there are matching links, and items are paired
            // with links in order.
            _pooler.FreeOrGetCount(linkCount);
            var items = _pooler.Items;
            
            RectTransform tmpRect = _tmp.rectTransform;
            // Character positions are relative to the text's pivot, so the pivot point of the
            // world rect is added to them.
            Vector2 position = tmpRect.GetWorldRect().GetPositionByPivot(tmpRect.pivot);
            
            for (int i = 0; i < linkCount; i++)
            {
                RectTransform rectTransform = items[i].Rect;
                TMP_LinkInfo link = links[i];
                int length = link.linkTextLength;

                Vector2 start = _tmp.textInfo.characterInfo[link.linkTextfirstCharacterIndex].topLeft;
                // This ignores line wrapping, so a wrapped link gets a single box from its first to
                // its last character.
                Vector2 end = _tmp.textInfo.characterInfo[link.linkTextfirstCharacterIndex + length - 1].bottomRight;

                start += position;
                end += position;
                
                Rect rect = new Rect(start, Vector2.zero);
                // Growing a zero-size rect at the top-left corner out to the bottom-right corner
                // gives the box whichever way the corners lie.
                rect = rect.ExpandTo(end);
                rectTransform.ApplyWorldRect(rect);
            }

            _isDirty = false;
        }
        #endregion
        
        #region ODIN FUNCTIONS GENERATOR
        private IEnumerable<ValueDropdownItem<string>> EditorGetLinks()
        {
            // The first entry lets the inspector choose no link.
            yield return new("<NONE>", string.Empty);
            if (_tmp.IsNull()) yield break;
            var info = _tmp.textInfo;
            int linkCount = info.linkCount;
            for (int i = 0; i < linkCount; i++)
            {
                TMP_LinkInfo link = info.linkInfo[i];
                string id = link.GetLinkID();
                yield return new ValueDropdownItem<string>($"[{i}] {id}", id);
            }
        }
        #endregion
    }
}
