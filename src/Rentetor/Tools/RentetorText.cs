/*
 * Wraps a TextMeshPro text so callers can set text, be told when it changes and query links with
 * their world-space boxes. Links come from two places: an optional link covering the whole text,
 * set through SetLink, and the link tags inside the text. The whole-text link counts as index zero
 * and shifts the tag links up by one. Every text change runs the registered update callbacks. The
 * component can also ask layout to skip it when its text is empty, and it reports its text
 * property as driven.
 */
using System;
using System.Collections.Generic;
using Rentetor.Tools.GUI;
using Rentetor.Tools.GUI.Popups;
using Rentetor.Tools.PropertyDriver;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Rentetor.Tools
{
    /// <summary>
    /// Simple wrapper of the <see cref="TextMeshProUGUI"/> class to allow for <see cref="LinkInfo" /> detection.
    /// </summary>
    [ExecuteAlways]
    public class RentetorText : MonoBehaviour, IUpdateableObject, IUpdateableObject<Action>, IPoolable, IPopupTrigger, IPropertyDriverObject, ILayoutIgnorer
    {
        #region FIELDS and PROPERTIES
        [SerializeField] TextMeshProUGUI _tmp;
        [SerializeField] bool            _layoutIgnoreIfEmpty;
        
        private string        _link;
        private TMP_TextInfo  _textInfo;
        private Action        _onUpdateCallback;
        /// <summary>
        /// Listener objects kept next to the callbacks, added and removed in step with them.
        /// </summary>
        private List<Object> _listeners;
        
        /// <summary>
        /// Returns the TMP text info, forcing a mesh update when none is cached or properties have
        /// changed, so counts and character positions reflect the current text; it is null when no
        /// TMP is assigned.
        /// </summary>
        private TMP_TextInfo TextInfo
        {
            get
            {
                if (_tmp.IsNull()) return null;
                if (_tmp.textInfo != _textInfo) _textInfo = _tmp.textInfo;
                if (_textInfo is not null && _tmp.havePropertiesChanged is false) return _textInfo;
                _tmp.ForceMeshUpdate();
                return _textInfo = _tmp.textInfo;
            }
        }

        private List<Object> Listeners => _listeners ??= new();
        #endregion
        
        #region BASE METHODS
        private void OnDisable()
        {
        }
        #endregion
        
        #region PUBLIC METHODS
        public void SetText(string text)
        {
            // Clearing the link means the whole text no longer counts as a link.
            _link = null;
            ProcessText(text);
        }
        public void SetLink(string text, string link)
        {
            _link = link;
            ProcessText(text);
        }
        
        public bool TryGetIntersectingLink(Vector3 position, Camera camera, out LinkInfo link)
        {
            // The whole-text link, when set, takes priority over any tag link under the position.
            return TryGetWholeTextLink(out link) || TryGetTmpLink(position, camera, out link);
        }

        public int LinkCount()
        {
            // Example: a whole-text link plus two tag links gives a count of 3.
            int count = _link.IsNullOrEmpty() ? 0 : 1;
            return count + (TextInfo?.linkCount ?? 0);
        }
        
        public bool TryGetLink(int index, out LinkInfo link)
        {
            // Continuing the example, index 0 becomes -1 and returns the whole-text link, while
            // index 2 becomes 1 and returns the second tag link. Without a whole-text link, a
            // negative index fails.
            if (!_link.IsNullOrEmpty()) index--;
            if (index < 0) return TryGetWholeTextLink(out link);
            return TryGetTmpLink(index, out link);
        }
        public void RegisterUpdateCallback(Object listener, Action callback, bool toggle)
        {
            if (toggle)
            {
                // Registering the same callback twice adds it twice, and it then runs twice per
                // update.
                _onUpdateCallback += callback;
                Listeners.Add(listener);
                return;
            }
            Listeners.Remove(listener);
            _onUpdateCallback -= callback;
        }
        
        public void CallOnUpdateCallback()
        {
            _onUpdateCallback?.Invoke();
        }
        #endregion
        #region PRIVATE METHODS
        private void ProcessText(string text)
        {
            // Callbacks run after the text is set, so listeners see the new text.
            _tmp.SafeSetText(text);
            CallOnUpdateCallback();
        }
        /// <summary>
        /// Uses the text bounds, scaled by lossyScale, as an offset from the transform position, as
        /// the links inside the text do.
        /// </summary>
        private bool TryGetWholeTextLink (out LinkInfo link)
        {
            if (_link == null)
            {
                link = default;
                return false;
            }
            
            // The bounds are local to the text; scaled by lossyScale and added to the world
            // position, they give corners in world space.
            Bounds rect = _tmp.textBounds;
            Vector3 position = _tmp.transform.position;
            Vector3 scale = _tmp.transform.lossyScale;
            link = new LinkInfo
            {
                link = _link,
                start = position + Vector3.Scale(rect.min, scale),
                end = position + Vector3.Scale(rect.max, scale),
            };
            return true;
        }
        private bool TryGetTmpLink(Vector3 position, Camera camera, out LinkInfo link)
        {
            // TMP returns a negative index when no link is under the position, and the overload
            // below treats that as failure.
            int index = TMP_TextUtilities.FindIntersectingLink(_tmp, position, camera);
            return TryGetTmpLink(index, out link);
        }
        private bool TryGetTmpLink(int index, out LinkInfo info)
        {
            if (index < 0)
            {
                info = default;
                return false;
            }
            
            TMP_TextInfo textInfo = _tmp.textInfo;
            
            Vector3 position = _tmp.transform.position;
            Vector3 scale = _tmp.transform.lossyScale;
            
            TMP_LinkInfo linkInfo = textInfo.linkInfo[index];
            
            string id = linkInfo.GetLinkID();
            int firstCharacterIndex = linkInfo.linkTextfirstCharacterIndex;
            int length = linkInfo.linkTextLength;
            
            TMP_CharacterInfo[] characters = textInfo.characterInfo;
            TMP_CharacterInfo start = textInfo.characterInfo[firstCharacterIndex];
            // linkTextLength counts characters from the first index, so the last one is at length - 1.
            TMP_CharacterInfo end = textInfo.characterInfo[firstCharacterIndex + length - 1];

            int startLine = start.lineNumber;
            int endLine = end.lineNumber;
            
            // link does not wrap
            if (startLine == endLine)
            {
                // On a single line, the box runs from the top-left corner of the first character
                // to the bottom-right corner of the last.
                info = new LinkInfo
                {
                    link = id,
                    start = position + Vector3.Scale(start.topLeft, scale),
                    end = position + Vector3.Scale(end.bottomRight, scale),
                };
                return true;
            }
            
            // link wraps on two or more lines
            Rect startCharacter = GetRect(ref start);
            // The box starts as the first character's rect and grows to include the last
            // character.
            Expand(ref end, ref startCharacter);

            TMP_LineInfo[] lines = textInfo.lineInfo;
            
            // Each line break of the link is visited: the last character of a line and the first
            // of the next.
            for (int i = startLine; i < endLine; i++)
            {
                int last = lines[i].lastCharacterIndex;
                Expand(ref characters[last], ref startCharacter);
                int first = lines[i + 1].firstCharacterIndex;
                Expand(ref characters[first], ref startCharacter);
            }

            info = new LinkInfo
            {
                link = id,
                start = position + Vector3.Scale(startCharacter.min, scale),
                end = position + Vector3.Scale(startCharacter.max, scale),
            };
            return true;
        }
        
        private void Expand(ref TMP_CharacterInfo character, ref Rect rect)
        {
            // An empty rect is replaced rather than merged, so its zero origin never stretches the
            // box toward the local origin.
            if (rect.size == Vector2.zero) 
            {
                rect = GetRect(ref character);
                return;
            }
            rect = rect.Expand(GetRect(ref character));
        }

        private Rect GetRect(ref TMP_CharacterInfo character)
        {
            // The rect spans from the glyph's bottom-left corner to its top-right corner.
            return new Rect(character.bottomLeft, character.topRight - character.bottomLeft);
        }
        #endregion

        #region CONTRACTS IMPLEMENTATIONS
        public void Prepare() { }
        public void ResetElement()
        {
            // Pooled instances go back with empty text.
            _tmp.SafeSetText(string.Empty);
        }

        public void FillDrivenProperty(HashSet<SDrivenProperty> tracked)
        {
            // Marks the TMP text property as driven by this component.
            tracked.Add((_tmp, TMPPropertyPaths.GetSetterPropertyPath("text")));
        }
        public bool ignoreLayout
        {
            get
            {
                // Ignoring applies only when the option is enabled; an inactive text then counts
                // as empty.
                if (!_layoutIgnoreIfEmpty) return false;
                if (!_tmp.IsActiveAndEnabled()) return true;
                if (_tmp.text.IsNullOrEmpty()) return true;
                var textInfo = TextInfo;
                if (textInfo is null) return true;
                // Text made only of tags, such as "<b></b>", is not an empty string but has no
                // characters, so it is still ignored.
                if (textInfo.characterCount <= 0) return true;
                return false;
            }
        }
        #endregion
    }
}
