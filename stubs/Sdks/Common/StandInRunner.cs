// Stand-in helper for the SDKs' native sides, which answer on later frames: a hidden DontDestroyOnLoad
// MonoBehaviour that runs actions after seconds of game time (unscaled, so a paused game still gets its answers).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace StandIns
{
    public class StandInRunner : MonoBehaviour
    {
        public const float LoadSeconds = 0.5f;
        public const float ShowSeconds = 1f;

        private sealed class Pending
        {
            public int frame;
            public float due;
            public Action action;
        }

        private static StandInRunner instance;
        private readonly List<Pending> pending = new List<Pending>();

        public static void After(float seconds, Action action)
        {
            if (action == null)
                return;
            if (instance == null)
            {
                GameObject go = new GameObject("StandInRunner");
                go.hideFlags = HideFlags.HideAndDontSave;
                DontDestroyOnLoad(go);
                instance = go.AddComponent<StandInRunner>();
            }
            instance.pending.Add(new Pending { frame = Time.frameCount, due = Time.unscaledTime + seconds, action = action });
        }

        // A full-screen ad: one log line, opened on the next frame, closed after ShowSeconds.
        public static void ShowAd(string network, string kind, string id, Action opened, Action closed)
        {
            Debug.Log("[ads] " + network + " shows " + kind + " " + id);
            After(0f, opened);
            After(ShowSeconds, closed);
        }

        public static void ShowBanner(string network, string id)
        {
            Debug.Log("[ads] " + network + " shows banner " + id);
        }

        public static void HideBanner(string network, string id)
        {
            Debug.Log("[ads] " + network + " hides banner " + id);
        }

        private void Update()
        {
            List<Pending> due = pending.Where(p => p.frame < Time.frameCount && p.due <= Time.unscaledTime).OrderBy(p => p.due).ToList();
            pending.RemoveAll(due.Contains);
            foreach (Pending p in due)
            {
                try
                {
                    p.action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
