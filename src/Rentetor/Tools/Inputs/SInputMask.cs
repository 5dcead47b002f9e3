/*
 * Serializable mask over the name, path, action and groups of an InputBinding, convertible to and
 * from InputBinding implicitly. GetBinding passes each field through ToNullOrNotEmpty, and
 * InputBinding.Matches ignores mask fields that are null, so those fields act as wildcards when
 * matching. ToString renders the set fields as action:path[groups]@name. SetValue adds or removes
 * one entry in a separator-joined list.
 */
using Rentetor.Attributes.Drawers;
using Rentetor.Extensions.StringExt;
using Rentetor.Tools.Extensions;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Rentetor.Tools.Inputs
{
    [System.Serializable, DrawChildProperty("Debug")]
    public struct SInputMask
    {
        /// <summary>
        /// All four fields are null.
        /// </summary>
        public static readonly SInputMask Empty = new SInputMask();

        public static readonly char[] InputBindingSeparators = new char[] { InputBinding.Separator };
        public static readonly string InputBindingSeparatorString = InputBinding.Separator.ToString();

        [SerializeField]
        public string name;
        [SerializeField]
        public string path;
        [SerializeField]
        public string action;
        [SerializeField]
        public string groups;

        /// <summary>
        /// Splits value on InputBinding.Separator, which is ';'. It returns this unchanged if the
        /// entry's presence already equals toggle; otherwise it adds at the end or removes the last
        /// occurrence, then rejoins.
        /// </summary>
        public SInputMask SetValue(ref string value, string entry, bool toggle)
        {
            using var poolWrapper = value.PoolSplit(out var list, new char[] { InputBinding.Separator });

            if (list.Contains(entry) == toggle) return this;

            if (toggle)
                list.Add(entry);
            else
                list.RemoveLast(entry);

            // The original string is restored after the copy below, so when value refers to one of
            // this mask's fields, the returned copy carries the new list and this instance is left
            // unchanged. For example, groups "Gamepad" with entry "Keyboard" and toggle true
            // returns a mask whose groups are "Gamepad;Keyboard".
            var savedValue = value;
            value = list.Join(InputBindingSeparatorString);

            var mask = this;
            value = savedValue;
            return mask;
        }

        public SInputMask(InputBinding mask)
        {
            name = mask.name.ToNullOrNotEmpty();
            path = mask.path.ToNullOrNotEmpty();
            groups = mask.groups.ToNullOrNotEmpty();
            action = mask.action.ToNullOrNotEmpty();
        }

        public readonly bool Matches(InputBinding binding)
        {
            // Matching goes through GetBinding, so the mask's field mapping also applies here.
            return GetBinding().Matches(binding);
        }

        public readonly InputBinding GetBinding()
        {
            return new InputBinding()
            {
                name = name.ToNullOrNotEmpty(),
                path = path.ToNullOrNotEmpty(),
                groups = groups.ToNullOrNotEmpty(),
                action = action.ToNullOrNotEmpty(),
            };
        }

        public override string ToString()
        {
            // Unset fields are left out with their punctuation. Action "Fire", path
            // "<Gamepad>/buttonSouth" and groups "Gamepad" with no name give
            // "Fire:<Gamepad>/buttonSouth[Gamepad]".
            using var pool = PoolableStringBuilder.Pool(out var sb);

            if (!action.IsNullOrEmpty())
            {
                sb.Append(action);
                sb.Append(':');
            }

            if (!path.IsNullOrEmpty())
            {
                sb.Append(path);
            }

            if (!groups.IsNullOrEmpty())
            {
                sb.Append('[');
                sb.Append(groups);
                sb.Append(']');
            }

            if (!name.IsNullOrEmpty())
            {
                sb.Append('@');
                sb.Append(name);
            }

            return sb.ToString();
        }
        private string Debug => ToString();

        /// <summary>
        /// Both directions go through GetBinding and the InputBinding constructor, so each round
        /// trip maps the fields through ToNullOrNotEmpty.
        /// </summary>
        public static implicit operator InputBinding(SInputMask mask) => mask.GetBinding();
        public static implicit operator SInputMask(InputBinding mask) => new SInputMask(mask);
    }
}
