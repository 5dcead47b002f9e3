using System;
using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif
using Rentetor.Attributes;
using Sirenix.Serialization;
using UnityEngine.Rendering;
using Rentetor;

namespace Rentetor.Tools
{
    /// <summary>
    /// Exports a sprite to disk.
    /// </summary>
    internal class ExportSprite : RentetorScriptableObject
    {
        [NonSerialized]
        string _folder;
        [NonSerialized]
        string _filename;

        private void SaveToDisk(Sprite sprite)
        {
            TextureUtilities.SaveToDisk(sprite, _folder, _filename);
        }
    }
}
