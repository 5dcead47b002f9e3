/*
 * Asset holding a shared EventSystem reference, creatable from the Create menu.
 */
using Rentetor.Tools.References;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Rentetor.Tools.Navigation
{
    [CreateAssetMenu(fileName = "EventSystemReference", menuName = "Rentetor/References/EventSystemReference")]
    public class EventSystemReference : Reference<EventSystem>
    {
    }
}
