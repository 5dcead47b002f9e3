/*
 * Asset type that holds a GameObject, created from the Rentetor/References/GameObject menu.
 */
using UnityEngine;

namespace Rentetor.Tools.References
{
    [CreateAssetMenu(fileName = nameof(GameObjectReference), menuName = "Rentetor/References/GameObject")]
    public class GameObjectReference : Reference<GameObject>
    {
    }

}
