/*
 * Coroutine helpers that yield once per frame until a PlayableDirector's time reaches its
 * duration; the second overload also invokes an action once, when the remaining time first drops
 * to or below timeBeforeEnd.
 */
using UnityEngine;
using UnityEngine.Playables;
using System.Collections;
using System;

namespace Rentetor.Tools
{
    public static class TimelineExtensions 
    {
        public static IEnumerator WaitForCompletion(this PlayableDirector playableDirector)
        {
            while (playableDirector.duration > playableDirector.time)
                yield return null;
            yield break;
        }

        public static IEnumerator WaitForCompletion(this PlayableDirector playableDirector, Action action, float timeBeforeEnd)
        {
            // A null action counts as already played, so it is never invoked.
            bool playedAction = action == null;
            while (playableDirector.duration > playableDirector.time)
            {
                if(!playedAction && (playableDirector.duration - playableDirector.time) <= timeBeforeEnd)
                {
                    action();
                    playedAction = true;
                }

                yield return null;
            }
            yield break;
        }
    }
}
