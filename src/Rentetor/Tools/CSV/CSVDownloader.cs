/*
 * Download ignores both of its arguments and returns false on every call.
 */
namespace Rentetor.Tools.CSV;

using System;
using UnityEngine;
using Object = UnityEngine.Object;

public static class CSVDownloader
{
    public static bool Download(string url, Object asset)
    {
        return false;
    }
}
