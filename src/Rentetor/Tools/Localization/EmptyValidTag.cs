/*
 * Marker metadata; LLocalizedStringDatabase returns tagged entries' own text, or an empty string.
 */
using System;
using UnityEngine.Localization.Metadata;

namespace Rentetor.Tools.Localization
{
    [Serializable]
    public class EmptyValidTag : LSharedTableEntryMetadata
    {
        
    }
}
