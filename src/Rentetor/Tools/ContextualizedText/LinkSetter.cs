/*
 * Pushes an IContextualizable into a LinkTrigger. OnEnable calls Register(true) and then sends the
 * current context once; OnDisable calls Register(false). AssetLinkSetter supplies a serialized
 * asset and registers nothing. UpdateableLinkSetter also subscribes to the asset's update
 * callback, so each update sends the context again.
 */
using Rentetor.Tools.GUI;
using Rentetor.Tools.GUI.Popups;
using UnityEngine;
using UnityEngine.Serialization;

namespace Rentetor.Tools.ContextualizedText
{
    public abstract class LinkSetter : MonoBehaviour
    {
        [SerializeField] LinkTrigger _link;

        protected abstract void Register(bool toggle);
        protected abstract IContextualizable GetContext();

        protected void OnEnable()
        {
            Register(true);
            CallUpdateContext();
        }
        protected void OnDisable()
        {
            Register(false);
        }

        protected void CallUpdateContext()
        {
            var context = GetContext();

            // A missing LinkTrigger skips the push.
            _link.Safe()?.SetContext(context);
        }
    }
    public class AssetLinkSetter<T> : LinkSetter where T : Object, IContextualizable
    {
        /// <summary>
        /// FormerlySerializedAs keeps values that were saved under the field name _keyword.
        /// </summary>
        [SerializeField, FormerlySerializedAs("_keyword")]
        protected T _context;

        protected override void Register(bool toggle) { }

        protected override IContextualizable GetContext()
        {
            return _context;
        }
    }
    public class UpdateableLinkSetter<T> : AssetLinkSetter<T> where T : Object, IContextualizable, IUpdateable
    {
        System.Action _onUpdateCallback;

        /// <summary>
        /// Created once and reused, so the register and unregister calls both pass this same
        /// delegate.
        /// </summary>
        System.Action OnUpdateCallback => _onUpdateCallback ??= CallUpdateContext;

        /// <summary>
        /// Called with true from OnEnable and false from OnDisable. A missing context skips the
        /// call.
        /// </summary>
        protected override void Register(bool toggle)
        {
            ((IUpdateable<System.Action>)_context.Safe())?.RegisterUpdateCallback(OnUpdateCallback, toggle);
        }
    }
}
