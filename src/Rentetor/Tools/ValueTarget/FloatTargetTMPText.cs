/*
 * Drives TextMeshPro text properties from one float, as chosen by a flag set: any of the four
 * margins, the font size and its auto-size bounds, and the font weight. It declares exactly the
 * matching properties, including per-component margin paths, as driven.
 */
using System.Collections.Generic;
using Rentetor.Tools.Extensions;
using Rentetor.Tools.PropertyDriver;
using TMPro;
using UnityEngine;

namespace Rentetor.Tools.ValueTarget {
public class FloatTargetTMPText : FloatTarget {
#pragma warning restore 0108
    /// <summary>
    /// Bit values are not in declaration order (FontSizeMax is 1&lt;&lt;7, FontWeight 1&lt;&lt;6).
    /// Unity saves enums by their integer value, so renumbering would change the meaning of saved
    /// flags.
    /// </summary>
    [System.Flags]
    private enum TargetFlag {
        None = 0,
        MargingLeft = 1,
        MargingRight = 1<<1,
        MargingH = MargingLeft | MargingRight,
        MargingTop = 1<<2,
        MargingBottom = 1<<3,
        MargingV = MargingTop | MargingBottom,
        Marging = MargingH | MargingV,
        FontSize = 1<<4,
        FontSizeMin = 1<<5,
        FontSizeMax = 1<<7,
        FontWeight = 1<<6,
    }
    
    // Serialized Fields ---------------------------------------
    [SerializeField] private TMP_Text _text;
    [SerializeField] private TargetFlag _targetFlag;

    // Methods -------------------------------------------------
    protected override void UpdateTarget (float value) {
        if (_targetFlag == TargetFlag.None)
            return;
        
        // Reads the current margin and replaces only the chosen sides. The margin vector layout is
        // x left, y top, z right, w bottom.
        if (_targetFlag.HasAnyFlag(TargetFlag.Marging)) {
            Vector4 padding = _text.margin;
            if (_targetFlag.HasFlag(TargetFlag.MargingLeft))
                padding = padding.SetX(value);
            if (_targetFlag.HasFlag(TargetFlag.MargingRight))
                padding = padding.SetZ(value);
            if (_targetFlag.HasFlag(TargetFlag.MargingTop))
                padding = padding.SetY(value);
            if (_targetFlag.HasFlag(TargetFlag.MargingBottom))
                padding = padding.SetW(value);
            _text.margin = padding;
        }
        if (_targetFlag.HasFlag(TargetFlag.FontSize))
            _text.fontSize = value;
        if (_targetFlag.HasFlag(TargetFlag.FontSizeMin))
            _text.fontSizeMin = value;
        if (_targetFlag.HasFlag(TargetFlag.FontSizeMax))
            _text.fontSizeMax = value;
        // The float is rounded to the nearest integer before the cast, so 399.6 becomes weight
        // 400.
        if (_targetFlag.HasFlag(TargetFlag.FontWeight))
            _text.fontWeight = (FontWeight)Mathf.RoundToInt(value);
    }

    public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked) {
        base.FillDrivenProperty(tracked);
        // The whole margin is added with a third argument of false. Each selected side is added
        // under a suffix matching the component UpdateTarget writes: .x left, .z right, .y top, .w
        // bottom.
        var driveninfo = TMPPropertyPaths.GetSetterPropertyPath(nameof(TMP_Text.margin));
        if (_targetFlag.HasAnyFlag(TargetFlag.Marging)) {
            tracked.Add(new (_text, driveninfo, false));
        }
        if (_targetFlag.HasFlag(TargetFlag.MargingLeft))
            tracked.Add(new (_text, driveninfo+".x"));
        if (_targetFlag.HasFlag(TargetFlag.MargingRight))
            tracked.Add(new (_text, driveninfo+".z"));
        if (_targetFlag.HasFlag(TargetFlag.MargingTop))
            tracked.Add(new (_text, driveninfo+".y"));
        if (_targetFlag.HasFlag(TargetFlag.MargingBottom))
            tracked.Add(new (_text, driveninfo+".w"));
        if (_targetFlag.HasFlag(TargetFlag.FontSize))
            tracked.Add(new (_text, TMPPropertyPaths.GetSetterPropertyPath(nameof(TMP_Text.fontSize))));
        if (_targetFlag.HasFlag(TargetFlag.FontSizeMin))
            tracked.Add(new (_text, TMPPropertyPaths.GetSetterPropertyPath(nameof(TMP_Text.fontSizeMin))));
        if (_targetFlag.HasFlag(TargetFlag.FontSizeMax))
            tracked.Add(new (_text, TMPPropertyPaths.GetSetterPropertyPath(nameof(TMP_Text.fontSizeMax))));
        if (_targetFlag.HasFlag(TargetFlag.FontWeight))
            tracked.Add(new (_text, TMPPropertyPaths.GetSetterPropertyPath(nameof(TMP_Text.fontWeight))));
    }
}
}
