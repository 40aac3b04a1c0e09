/* Stand-in for More Effective Coroutines (MEC): coroutines written as IEnumerator<float>,
 * driven by the Update of a "Timing Controller" object. A yielded float is the local time at
 * which the coroutine resumes; a time already past (WaitForOneFrame, or a small number such as
 * DeltaTime) resumes on the next frame. Only the members the game calls are here. */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace MEC
{
    /// <summary>Identifies a coroutine started on a Timing.</summary>
    public struct CoroutineHandle
    {
    }

    public class Timing : MonoBehaviour
    {
        /// <summary>Yield this to resume on the next frame.</summary>
        public const float WaitForOneFrame = float.NegativeInfinity;

        private static Timing _instance;

        private sealed class Routine
        {
            internal IEnumerator<float> enumerator;
            internal float resumeAt;
            internal int steppedFrame;
            internal bool done;
        }

        private readonly List<Routine> _routines = new List<Routine>();
        private readonly List<Exception> _errors = new List<Exception>();
        private float _localTime;

        /// <summary>The shared Timing, created on first use or when the old one was destroyed.</summary>
        public static Timing Instance
        {
            get
            {
                if (!_instance)
                {
                    var go = new GameObject("Timing Controller");
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<Timing>();
                }
                return _instance;
            }
        }

        /// <summary>The delta time of the current frame.</summary>
        public static float DeltaTime => Time.deltaTime;

        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine)
        {
            return Instance.RunCoroutineOnInstance(coroutine);
        }

        /// <summary>Runs the coroutine's first step at once; the rest run from this Timing's Update.</summary>
        public CoroutineHandle RunCoroutineOnInstance(IEnumerator<float> coroutine)
        {
            if (coroutine == null) return new CoroutineHandle();
            var routine = new Routine { enumerator = coroutine };
            MoveNext(routine);
            if (!routine.done) _routines.Add(routine);
            return new CoroutineHandle();
        }

        private void Update()
        {
            _localTime += Time.deltaTime;
            // A coroutine never steps twice in one frame: those started earlier in this frame
            // (their first step ran at once) wait for the next one.
            int count = _routines.Count;
            for (int i = 0; i < count; i++)
            {
                var routine = _routines[i];
                if (!routine.done && routine.steppedFrame < Time.frameCount && _localTime >= routine.resumeAt) MoveNext(routine);
            }
            _routines.RemoveAll(r => r.done);
            ThrowErrors();
        }

        /// <summary>Rethrows the errors of failed coroutines so they are reported like any script error.</summary>
        private void ThrowErrors()
        {
            if (_errors.Count == 0) return;
            var errors = _errors.ToArray();
            _errors.Clear();
            if (errors.Length == 1) ExceptionDispatchInfo.Capture(errors[0]).Throw();
            throw new AggregateException(errors);
        }

        private void MoveNext(Routine routine)
        {
            routine.steppedFrame = Time.frameCount;
            try
            {
                if (routine.enumerator.MoveNext())
                {
                    float resumeAt = routine.enumerator.Current;
                    // NaN would never be reached; treat it as one frame.
                    routine.resumeAt = float.IsNaN(resumeAt) ? float.NegativeInfinity : resumeAt;
                }
                else
                {
                    routine.done = true;
                }
            }
            catch (Exception e)
            {
                // A failing coroutine ends; the others go on, and the error is rethrown at the
                // end of the next Update.
                routine.done = true;
                _errors.Add(e);
            }
        }
    }
}
