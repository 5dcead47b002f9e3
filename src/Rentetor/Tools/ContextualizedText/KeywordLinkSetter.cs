/*
 * Specializes AssetLinkSetter for KeywordAsset and adds no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Rentetor.Tools.ContextualizedText
{
    internal class KeywordLinkSetter : AssetLinkSetter<KeywordAsset>
    {
    }
}
