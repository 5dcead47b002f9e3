/*
 * Caches the asset name behind a name property that hides the base one, and derives a shorter
 * display name from it.
 */
using Rentetor.Tools;
using UnityEngine;

public class RentetorScriptableObject : ScriptableObject
{
    [System.NonSerialized, HideInInspector]
    private string _name;
    /// <summary> Note : On read : Warning garbage allocations </summary>
    public string name
    {
        get => _name ??= this.IsNull() ? null : base.name;
        set
        {
            if (_name == value) { return; }
            // Null or empty input never renames the asset. It only overwrites a cache that already
            // exists, and only null makes the next read fetch base.name again.
            if (value.IsNullOrEmpty())
            {
                if (_name != null) { _name = value; }
            }
            else
            {
                base.name = _name = value;
                this.RentetorSetDirty();
            }
        }
    }

    public virtual string EditorName
    {
        get
        {
            string currentName = name;
            int pointIndex = currentName.IndexOf('.');
            // A dot at index 0 or 1, or no dot at all, keeps the whole name; "Sword.v2" gives
            // "Sword".
            if (pointIndex < 2)
            {
                return currentName;
            }
            else
            {
                return currentName.Substring(0, pointIndex);
            }
        }
    }

    public override string ToString() => EditorName;
}
