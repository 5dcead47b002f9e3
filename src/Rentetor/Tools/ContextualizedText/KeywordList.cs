/*
 * List value asset of keywords, created from the asset menu under the shared keyword prefix.
 */
using Values;
using UnityEngine;
namespace Rentetor.Tools.ContextualizedText
{
    [CreateAssetMenu(fileName = nameof(ContextualizableKeyword) + ".list.asset", menuName = ContextualizableKeyword.MenuItem + nameof(KeywordList))]
    public class KeywordList : ListValue<ContextualizableKeyword>
    {
        
    }
}
