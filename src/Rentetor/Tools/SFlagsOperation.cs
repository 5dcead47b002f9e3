using System;
using UnityEngine;

namespace Rentetor.Tools
{
    public enum EFlagsOperation
    {
        Add,
        Remove,
        Set
    }

    /// <summary>
    /// A change to apply to a flags value: add the flags, remove them, or replace the whole value.
    /// </summary>
    [Serializable]
    public struct SFlagsOperation<TEnum> where TEnum : struct, Enum
    {
        [SerializeField] private EFlagsOperation _operation;
        [SerializeField] private TEnum _flags;

        public SFlagsOperation(EFlagsOperation operation, TEnum flags)
        {
            _operation = operation;
            _flags = flags;
        }

        public TEnum Compute(TEnum prev)
        {
            long previous = Convert.ToInt64(prev);
            long flags = Convert.ToInt64(_flags);
            long next = _operation switch
            {
                EFlagsOperation.Add => previous | flags,
                EFlagsOperation.Remove => previous & ~flags,
                _ => flags
            };
            return (TEnum)Enum.ToObject(typeof(TEnum), next);
        }
    }
}
