/*
 * Reference to a RectTransform that can act as a stack. With _isStack off it behaves like any
 * Reference. With it on, setting an object pushes it, setting null pops, and the top entry is what
 * gets published. The stack is never saved with the asset.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Rentetor.Tools.Extensions;
using UnityEngine;

namespace Rentetor.Tools.References
{
    [CreateAssetMenu(fileName = nameof(RectTransformReference), menuName = "Rentetor/References/" + nameof(RectTransformReference))]
    public class RectTransformReference : Reference<RectTransform>
    {
        [SerializeField] bool                       _isStack;
        [NonSerialized]  List<RectTransform> _stack;
        List<RectTransform> Stack => _stack ??= new(10);

        public override void SetObject(RectTransform obj)
        {
            if(_isStack==false)
            {
                base.SetObject(obj);
                return;
            }
            // Null means pop: for stack [A, B], SetObject(null) drops B and publishes A.
            if(obj.IsNull())
            {
                Stack.RemoveLast();
                obj = Stack.Last();
            }
            else
            {
                // Remove followed by Add keeps each entry once and moves it to the top, so [A, B]
                // with SetObject(A) becomes [B, A].
                Stack.Remove(obj);
                Stack.Add(obj);
            }

            base.SetObject(obj);
        }
        /// <summary>
        /// Removes an entry from anywhere. In stack mode the new top is published; without a stack,
        /// the object is cleared only if it is the current one.
        /// </summary>
        public void Remove(RectTransform obj)
        {
            if(_isStack==false)
            {
                if(obj==Object) SetObject(null);
                return;
            }
            if(Stack.Remove(obj))
            {
                base.SetObject(Stack.Last().Safe());
            }
        }

        [Conditional("UNITY_EDITOR")]
        void LogStack()
        {
            UnityEngine.Object context = Stack.Last();
            context = context.Safe() ?? this;
            UnityEngine.Debug.Log($"<color=red>{name}</color> Stack: <color=yellow>{Stack.Count} entries {Stack.ConcatToString(", ",null,g=>g.GetName())}</color>",context);
        }
    }
}
