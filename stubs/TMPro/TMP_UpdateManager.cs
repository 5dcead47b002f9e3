// Stand-in for TMPro.TMP_UpdateManager (TextMeshPro): texts whose properties changed are generated
// once per frame before rendering; here, on the stand-in host's AfterLateUpdate, joined on first
// use so it runs after the canvas layout pass that subscribed when the module loaded. Internal:
// the project never calls it.
using System.Collections.Generic;

namespace TMPro
{
    internal static class TMP_UpdateManager
    {
        private static readonly List<TMP_Text> _pending = new List<TMP_Text>();
        private static readonly HashSet<TMP_Text> _registered = new HashSet<TMP_Text>();
        private static bool _hooked;

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            StandIn.Host.Resetting += Clear;
        }

        internal static void RegisterTextForRebuild(TMP_Text text)
        {
            if (!_hooked)
            {
                _hooked = true;
                StandIn.Host.AfterLateUpdate += DoRebuilds;
            }
            if (_registered.Add(text))
            {
                _pending.Add(text);
            }
        }

        internal static void UnregisterText(TMP_Text text)
        {
            if (_registered.Remove(text))
            {
                _pending.Remove(text);
            }
        }

        /// <summary>
        /// Generates every registered live, active text that still has changes.
        /// </summary>
        private static void DoRebuilds()
        {
            if (_pending.Count == 0)
            {
                return;
            }
            TMP_Text[] texts = _pending.ToArray();
            _pending.Clear();
            _registered.Clear();
            foreach (TMP_Text text in texts)
            {
                if (text != null && text.havePropertiesChanged && text.IsActive())
                {
                    text.GenerateTextInfo();
                }
            }
        }

        private static void Clear()
        {
            _pending.Clear();
            _registered.Clear();
            TMP_Settings.ResetInstance();
        }
    }
}
