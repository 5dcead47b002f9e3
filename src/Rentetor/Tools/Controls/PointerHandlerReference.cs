/*
 * Reference asset through which a PointerHandlerCanvas registers itself while enabled.
 */
using Rentetor.Tools.References;
using UnityEngine;

namespace Rentetor.Tools.Controls
{
    [CreateAssetMenu(menuName = "Rentetor/References/PointerHandlerReference")]
    public class PointerHandlerReference : Reference<PointerHandlerCanvas>
    {
    }
}
