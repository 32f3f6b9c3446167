// Stand-in for Unity Ads (UnityEngine.Advertisements): every placement is ready (unless a test sets NoFill) and every view finishes, answered on the next frame as after a real view; shown placements are recorded in Advertisement.Shown.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        public static readonly List<string> Shown = new List<string>();

        // Set only by tests: no ad to fill (nothing is ready).
        public static bool NoFill { get; set; }

        public static bool IsReady(string placementId)
        {
            return !NoFill;
        }

        public static void Show(string placementId, ShowOptions options)
        {
            Shown.Add(placementId);
            GameObject view = new GameObject("AdView");
            Object.DontDestroyOnLoad(view);
            view.AddComponent<AdView>().StartCoroutine(Finish(view, options));
        }

        private static IEnumerator Finish(GameObject view, ShowOptions options)
        {
            yield return null;
            Object.Destroy(view);
            options.resultCallback?.Invoke(ShowResult.Finished);
        }
    }

    internal class AdView : MonoBehaviour
    {
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public enum ShowResult
    {
        Finished,
    }
}
