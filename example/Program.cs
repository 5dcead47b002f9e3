// The start: plays the host's part (Unity's), builds a small scene in code with the project's own
// coroutine runner, runs one routine through CoroutineHelper and prints its steps frame by frame.
using System;
using System.Collections;
using Rentetor.Helpers.Coroutines;
using UnityEngine;

public static class Program
{
    private static IEnumerator Steps(int count)
    {
        for (int i = 1; i <= count; i++)
        {
            Console.WriteLine($"frame {Time.frameCount}: step {i} of {count}");
            yield return null;
        }
        Console.WriteLine($"frame {Time.frameCount}: routine done");
    }

    public static int Main()
    {
        StandIn.Host.Start();
        new GameObject("CoroutineRunner").AddComponent<CoroutineRunner>();
        StandIn.Host.Frame(1f / 60f);

        var wait = CoroutineHelper.StartCoroutine(Steps(3));
        int frames = 0;
        while (wait.keepWaiting && frames++ < 10)
            StandIn.Host.Frame(1f / 60f);

        Console.WriteLine(wait.keepWaiting ? "routine did not end" : $"ended after {frames} frames");
        return wait.keepWaiting ? 1 : 0;
    }
}
