/*
 * Asset type that holds a SpriteRenderer, created from the Rentetor/References/SpriteRenderer
 * menu.
 */
using UnityEngine;

namespace Rentetor.Tools.References
{
    [CreateAssetMenu(fileName = nameof(SpriteRendererReference), menuName = "Rentetor/References/SpriteRenderer")]
    public class SpriteRendererReference : Reference<SpriteRenderer>
    {
    }
}
