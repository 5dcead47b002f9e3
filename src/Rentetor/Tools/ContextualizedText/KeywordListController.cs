/*
 * Drives a pooled list UI of keywords. Entries come from a KeywordList asset, items come from a
 * pooler of KeywordControllerItem, and separators come from a transform pooler.
 */
using System;
using Rentetor.Tools.GUI;
using UnityEngine;

namespace Rentetor.Tools.ContextualizedText
{
    [AddComponentMenu("Rentetor/ContextualizedText/KeywordListController")]
    public class KeywordListController : ListUIController<ContextualizableKeyword, KeywordControllerItem>
    {
        [SerializeField]
        private KeywordList _entries;

        protected override Values.ListValue<ContextualizableKeyword> DataSource => _entries;

        [SerializeField]
        private ControllerItemPooler _pooler;

        protected override Pooler<KeywordControllerItem> Pooler => _pooler;

        /// <summary>
        /// Concrete serializable subclass of BehaviourPooler for keyword items, stored in the
        /// _pooler field.
        /// </summary>
        [Serializable]
        private class ControllerItemPooler : BehaviourPooler<KeywordControllerItem>
        {
            private ControllerItemPooler(int count) : base(count)
            {
            }
        }

        [SerializeField]
        private TransformPooler _separatorPooler;
        protected override Pooler<PoolableTransform> PoolerSeparator => _separatorPooler;
        /// <summary>
        /// Separators are used only when a separator pooler with a prefab is assigned; a missing
        /// pooler or prefab turns them off.
        /// </summary>
        protected override bool UseSeparator => _separatorPooler?.Prefab != null;
    }
}
