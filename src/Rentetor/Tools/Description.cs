/*
 * Pooled text container holding a description string plus a list of typed items. The generic
 * subclass also keeps the contextual value being described. SFormat carries the link flag and
 * style name that formatters and sources read.
 */
using System;
using System.Collections.Generic;
using Rentetor.Tools.Localization;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Components;
using UnityEngine.Localization.SmartFormat.Core.Extensions;
using UnityEngine.Localization.SmartFormat.Core.Formatting;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Rentetor.Tools
{
    public class Description : IPoolable
    {
        public string description = string.Empty;
        /// <summary>
        /// The list is created once per instance with room for 10 items, and reset only clears it.
        /// </summary>
        public List<DescriptionItem> items = new List<DescriptionItem>(10);

        public Description(string d)
        {
            description = d;
        }

        public void AddItem(EItemType type, string content)
        {
            items.Add(new DescriptionItem()
            {
                type = type,
                content = content
            });
        }

        public void Prepare()
        {
        }

        /// <summary>
        /// After a reset description is null, not the empty string a new instance starts with. The
        /// list keeps its capacity.
        /// </summary>
        public void ResetElement()
        {
            description = null;
            items.Clear();
        }
    }

    public class Description<T> : Description where T : IContextualizable
    {
        public T context;

        public Description(T c, string d) : base(d)
        {
            context = c;
        }
    }

    [Serializable]
    public struct SFormat
    {
        public bool link;
        public string style;

        public SFormat(bool link, string style)
        {
            this.link = link;
            this.style = style;
        }

        System.Collections.IEnumerable GetStyles()
        {
            yield break;
        }
    }
}
