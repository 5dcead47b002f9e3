// Stand-in for UnityEngine.InputSystem.Layouts.InputControlAttribute (Unity's Input System package): marks
// a string field as a control path picker in the editor; plain data here.
using System;

namespace UnityEngine.InputSystem.Layouts
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)]
    public sealed class InputControlAttribute : PropertyAttribute
    {
        public string layout { get; set; }

        public string variants { get; set; }

        public string name { get; set; }

        public string displayName { get; set; }

        public string shortDisplayName { get; set; }

        public string usage { get; set; }

        public string[] usages { get; set; }

        public string alias { get; set; }

        public string[] aliases { get; set; }

        public string processors { get; set; }

        public bool noisy { get; set; }

        public bool synthetic { get; set; }
    }
}
