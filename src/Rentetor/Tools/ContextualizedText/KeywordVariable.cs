/*
 * Localization variable holding a ContextualizableKeyword, labelled Keyword by its DisplayName
 * attribute and used as the persistent variable by KeywordLocalizationVariableView.
 */
using System;
using System.ComponentModel;
using Rentetor.Tools.Localization;
using UnityEngine.Localization.SmartFormat.Core.Extensions;

namespace Rentetor.Tools.ContextualizedText
{
    [Serializable]
    [DisplayName("Keyword")]
    public class KeywordVariable : UpdateableVariable<ContextualizableKeyword>
    {
        
    }
}
