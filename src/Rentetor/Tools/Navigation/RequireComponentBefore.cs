/*
 * Class attribute, usable more than once per class, that stores a component Type for other code to
 * read.
 */
using System;

using UnityEngine;

namespace Rentetor.Tools.Navigation {
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponentBefore : Attribute {
        public Type Type { get; private set; }

        public RequireComponentBefore(Type type) {
            Type = type;
        }
    }
}
