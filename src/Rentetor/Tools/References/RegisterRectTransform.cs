/*
 * Registers or unregisters a RectTransform with a RectTransformReference through RegisterObject
 * whenever ARegisterBehaviour calls Register. ExecuteAlways makes Unity run it in edit mode as
 * well.
 */
using Rentetor.Tools.Extensions;
using Rentetor.Tools.GUI;
using Rentetor.Tools.PropertyDriver;
using UnityEngine;

namespace Rentetor.Tools.References
{
    [ExecuteAlways]
    public class RegisterRectTransform : ARegisterBehaviour
    {
        [SerializeField] RectTransform _rect;
        [SerializeField] RectTransformReference _rectReference;

        protected override void Register(bool register)
        {
            _rectReference.RegisterObject(_rect, register);
        }
    }
}
