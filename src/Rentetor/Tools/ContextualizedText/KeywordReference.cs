/*
 * Reference asset holding a ContextualizableKeyword, used as the reference type by KeywordBridge
 * and KeywordControllerItem.
 */
using Rentetor.Tools.GUI;
using Rentetor.Tools.References;
using UnityEngine;

namespace Rentetor.Tools.ContextualizedText
{
    [CreateAssetMenu(fileName = nameof(ContextualizableKeyword) + ".reference.asset", menuName = ContextualizableKeyword.MenuItem + nameof(KeywordReference))]
    public class KeywordReference : Reference<ContextualizableKeyword>
    {
        
    }
}
