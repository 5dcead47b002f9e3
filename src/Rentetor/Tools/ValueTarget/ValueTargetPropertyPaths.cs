/*
 * Driven-property helpers for ValueTarget. All three paths are "_valueRef", so the SDrivenProperty
 * values built for one target are equal and collapse to one HashSet entry.
 */
using Rentetor.Tools.PropertyDriver;

namespace Rentetor.Tools.ValueTarget
{
    public static class ValueTargetPropertyPaths
    {
        public const string SetValue           = "_valueRef";
        public const string SetSharedValue     = "_valueRef";
        public const string SetValueRef        = "_valueRef";

        public static SDrivenProperty GetDrivenPropertySetValue(this ValueTarget target)
        {
            return new SDrivenProperty(target, SetValue);
        }
        public static SDrivenProperty GetDrivenPropertySetSharedValue(this ValueTarget target)
        {
            return new SDrivenProperty(target, SetSharedValue);
        }
        public static SDrivenProperty GetDrivenPropertySetValueRef(this ValueTarget target)
        {
            return new SDrivenProperty(target, SetValueRef);
        }
    }
}
