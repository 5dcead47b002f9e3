// Stand-in for UnityEngine.Localization.Components.LocalizedMonoBehaviour (Unity's Localization package):
// the base of the package's localizing components. The project imports the namespace but uses none of
// its components, so only this base is stood in for.
namespace UnityEngine.Localization.Components
{
    public abstract class LocalizedMonoBehaviour : MonoBehaviour
    {
    }
}
