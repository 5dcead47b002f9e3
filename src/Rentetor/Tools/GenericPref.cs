/*
 * Holds a value of T in memory, starting from the given default value, or from default(T) when no
 * default is passed.
 */
namespace Rentetor.Tools
{
    public sealed class GenericPref<T>
    {
        /// <summary>
        /// Chains to the full constructor with default(T) as the starting value.
        /// </summary>
        public GenericPref(string key, string label, string tooltip, string category)
            : this(key, default, label, tooltip, category)
        {
        }

        public GenericPref(string key, T defaultValue, string label, string tooltip, string category)
        {
            Value = defaultValue;
        }

        public T Value { get; set; }

        public void EditorGUI()
        {
        }
    }
}
