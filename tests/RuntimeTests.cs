using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Rentetor.Helpers.Coroutines;
using Rentetor.Tools;
using UnityEngine;
using Xunit;

namespace Rentetor.Tests
{
    /// <summary>
    /// Runtime services of issue 11 (coroutines, pools, messaging, activation, tick and time,
    /// randomness, tweens, log capture), each run from the stand-in host.
    /// </summary>
    public class RuntimeTests : HostTest
    {
        // Sets a serialized field as the inspector would.
        private static void Set(object target, string field, object value)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (info == null)
                    continue;
                info.SetValue(target, value);
                return;
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        private static CoroutineRunner NewRunner()
        {
            var runner = new GameObject("Runner").AddComponent<CoroutineRunner>();
            Frames(1);
            return runner;
        }

        private static IEnumerator Steps(List<int> steps, int count)
        {
            for (int i = 1; i <= count; i++)
            {
                steps.Add(Time.frameCount);
                yield return null;
            }
        }

        public override void Dispose()
        {
            CoroutineHelper.Unpause(~0);
            base.Dispose();
        }

        // ---- 11.1 coroutine scheduler ----

        [Fact]
        public void Coroutine_FirstStepRunsInStartThenOneStepAFrameAndTheWaitEndsWithIt()
        {
            NewRunner();
            var frames = new List<int>();

            var wait = CoroutineHelper.StartCoroutine(Steps(frames, 3));
            Assert.Single(frames);
            Assert.True(wait.keepWaiting);

            Frames(6);

            Assert.Equal(3, frames.Count);
            Assert.Equal(1, frames[2] - frames[1]);
            Assert.False(wait.keepWaiting);
        }
    }
}
