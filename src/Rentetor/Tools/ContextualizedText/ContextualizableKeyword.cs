/*
 * A serializable keyword record holding an id, a display name and a description, usable wherever
 * IContextualizable, IUpdateable or ILocalizable is expected. Its values come from the constructor
 * or Unity serialization and are only read afterwards.
 */
using System;
using Rentetor.Tools.GUI;
using Rentetor.Tools.Localization;
using UnityEngine;
using UnityEngine.Localization.SmartFormat.Core.Extensions;

namespace Rentetor.Tools.ContextualizedText
{
    [Serializable]
    public class ContextualizableKeyword : IContextualizable, IUpdateable, ILocalizable
    {
        /// <summary>
        /// Shared prefix for the CreateAssetMenu paths of the keyword asset types in this
        /// namespace.
        /// </summary>
        public const string MenuItem = "Rentetor/ContextualizedText/";

        [SerializeField]
        private string _uniqueId;
        [SerializeField]
        private string _displayName;
        [SerializeField]
        [ContextualizedText]
        private string _description;
        
        public string Description => _description;

        public ContextualizableKeyword(string id, string displayName, string description)
        {
            _uniqueId = id;
            _displayName = displayName;
            _description = description;
        }

        public string UniqueId => _uniqueId;
        public string DisplayName => _displayName;

        public void RegisterUpdateCallback(Action callback, bool toggle)
        {
            // Do nothing
        }

        /// <summary>
        /// The template makes SmartFormat read the DisplayName property of this keyword, so the
        /// keyword is written as its display name.
        /// </summary>
        public void WriteLocalization(IFormattingInfo formattingInfo)
        {
            formattingInfo.WriteFormat(this, "{" + nameof(DisplayName) + "}");
        }
    }
}
