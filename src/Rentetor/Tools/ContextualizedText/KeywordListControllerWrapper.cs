/*
 * Serializable wrapper that ties the keyword type, KeywordList and KeywordListController into
 * ListControllerWrapper.
 */
using System;
using Rentetor.Tools.GUI;

namespace Rentetor.Tools.ContextualizedText
{
    [Serializable]
    public class KeywordListControllerWrapper : ListControllerWrapper<ContextualizableKeyword, KeywordList, KeywordListController>
    {
    }
}
