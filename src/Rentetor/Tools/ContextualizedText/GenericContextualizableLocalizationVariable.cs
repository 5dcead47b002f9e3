/*
 * Serializable variable that holds any IContextualizable implementation as a serialized reference.
 */
using System;
using Rentetor.Tools.Localization;
using UnityEngine;

namespace Rentetor.Tools.ContextualizedText
{
    [Serializable]
    public class GenericContextualizableLocalizationVariable : SerializeReferenceVariable<IContextualizable>
    {
    }
}
