/*
 * Defines a list-value asset of InputActionMapValue entries, and a serializable ValueReference
 * typed to that list and asset whose constructor passes an initial list to its base.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Values;

namespace Rentetor.Tools.Inputs
{
    [CreateAssetMenu(fileName = "InputMapListValue", menuName = "Rentetor/Values/InputMapListValue")]
    public class InputMapListValue : ListValue<InputActionMapValue>
    {
    }
    
    [Serializable]
    public class InputMapListValueRef : ValueReference<List<InputActionMapValue>, InputMapListValue>
    {
        public InputMapListValueRef(List<InputActionMapValue> value) : base(value)
        {
        }
    }
}
