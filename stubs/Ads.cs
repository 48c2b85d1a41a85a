// Stand-in for Unity Ads (UnityEngine.Advertisements): no ad network; an ad is "shown" by logging it and
// finishes with ShowResult.Finished a few frames later through a hidden behaviour's coroutine. Ready unless
// a test's own call Advertisement.StubSetReady(false) says otherwise.
using System;
using System.Collections;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Finished, Skipped, Failed }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        static bool ready = true;
        static Object showing; // the runner playing an ad; a world reset destroys it, ending the ad

        public static bool IsReady() { return ready && showing == null; }

        /// <summary>Stand-in hook (not Unity API): tests say whether an ad is available.</summary>
        public static void StubSetReady(bool value) { ready = value; }

        public static void Show(ShowOptions options)
        {
            Action<ShowResult> cb = options != null ? options.resultCallback : null;
            if (!IsReady())
            {
                Debug.Log("Ad not ready");
                StubLater.Run(1, () => { if (cb != null) cb(ShowResult.Failed); });
                return;
            }
            Debug.Log("Ad shown");
            showing = StubLater.Run(3, () =>
            {
                showing = null;
                Debug.Log("Ad finished");
                if (cb != null) cb(ShowResult.Finished);
            });
        }
    }

    /// <summary>Hidden runner shared by the service stand-ins: runs an action a number of frames later.</summary>
    internal sealed class StubLater : MonoBehaviour
    {
        static StubLater inst;

        internal static StubLater Run(int frames, Action action)
        {
            if (inst == null)
            {
                inst = new GameObject("[StubServices]").AddComponent<StubLater>();
                DontDestroyOnLoad(inst.gameObject);
            }
            inst.StartCoroutine(After(frames, action));
            return inst;
        }

        static IEnumerator After(int frames, Action action)
        {
            for (int i = 0; i < frames; i++) yield return null;
            action();
        }
    }
}
