/*
 * A link identifier with start and end positions; the inspector draws it through its link field.
 */
using Rentetor.Attributes.Drawers;
using UnityEngine;

namespace Rentetor.Tools
{
    [DrawChildProperty("link", true)]
    public struct LinkInfo
    {

        public string link;
        public Vector3 start;
        public Vector3 end;
    }
}
