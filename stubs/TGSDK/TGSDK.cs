/* Stand-in for the TGSDK ad service (namespace Together): no real ads. Initialize makes ads
 * showable and answers PreloadAdSuccessCallback on a later frame (the game sets its callbacks
 * right after calling it); PreloadAd answers at once; ShowAd reports the show at once and the
 * close, with award = true, on a later frame. Only the members the game calls are here. */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace Together
{
    public static class TGSDK
    {
        private const string AdName = "TGSDKStandInAd";

        public static Action<string> PreloadAdSuccessCallback;
        public static Action<string> PreloadAdFailedCallback;
        public static Action<string> AwardVideoLoadedCallback;
        public static Action<string> InterstitialVideoLoadedCallback;
        public static Action<string> InterstitialLoadedCallback;
        public static Action<string, string> AdShowSuccessCallback;
        public static Action<string, string, string> AdShowFailedCallback;
        public static Action<string, string, bool> AdCloseCallback;
        public static Action<string, string> AdClickCallback;

        private static bool _initialized;
        private static TGSDKRunner _runner;

        public static void Initialize(string appId)
        {
            _initialized = true;
            Later(() => PreloadAdSuccessCallback?.Invoke(appId));
        }

        public static void PreloadAd()
        {
            PreloadAdSuccessCallback?.Invoke("");
        }

        public static bool CouldShowAd(string sceneId)
        {
            return _initialized;
        }

        public static void ShowAd(string sceneId)
        {
            if (!_initialized)
            {
                AdShowFailedCallback?.Invoke(sceneId, AdName, "TGSDK is not initialized");
                return;
            }
            AdShowSuccessCallback?.Invoke(sceneId, AdName);
            Later(() => AdCloseCallback?.Invoke(sceneId, AdName, true));
        }

        /// <summary>Runs action on a later frame than the current one.</summary>
        private static void Later(Action action)
        {
            if (!_runner)
            {
                var go = new GameObject("[TGSDK]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                _runner = go.AddComponent<TGSDKRunner>();
            }
            _runner.Enqueue(action);
        }
    }

    /// <summary>The hidden object that runs the SDK's delayed answers.</summary>
    internal sealed class TGSDKRunner : MonoBehaviour
    {
        private readonly List<(int frame, Action action)> _pending = new List<(int, Action)>();

        internal void Enqueue(Action action)
        {
            _pending.Add((Time.frameCount, action));
        }

        private void Update()
        {
            // Only actions queued in an earlier frame run; those queued now wait for the next one.
            var due = _pending.FindAll(p => p.frame < Time.frameCount);
            _pending.RemoveAll(p => p.frame < Time.frameCount);
            var errors = new List<Exception>();
            foreach (var (_, action) in due)
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    errors.Add(e);
                }
            }
            // Errors from the game's callbacks are rethrown so they are reported like any script error.
            if (errors.Count == 1) ExceptionDispatchInfo.Capture(errors[0]).Throw();
            if (errors.Count > 1) throw new AggregateException(errors);
        }
    }
}
