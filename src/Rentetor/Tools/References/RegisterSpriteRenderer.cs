/*
 * Publishes the configured SpriteRenderer into the SpriteRendererReference on Awake, if the
 * reference field is set.
 */
using UnityEngine;

namespace Rentetor.Tools.References
{
    public class RegisterSpriteRenderer : MonoBehaviour
    {
        [SerializeField] SpriteRenderer _spriteRenderer;
        [SerializeField] SpriteRendererReference _spriteRendererReference;

        void Awake()
        {
            _spriteRendererReference?.SetObject(_spriteRenderer);
        }
    }
}
