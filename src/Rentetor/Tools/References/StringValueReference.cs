/*
 * Asset holding a StringValue, such as the active context that ContextualReference reads;
 * SetObject leaves all work to the base.
 */
using UnityEngine;
using Values;

namespace Rentetor.Tools.References
{
    [CreateAssetMenu(menuName = "Rentetor/References/StringValueReference")]
    public class StringValueReference : Reference<StringValue>
    {
        public override void SetObject(StringValue obj)
        {
            base.SetObject(obj);
        }
    }
}
