using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Framework
{
    /// <summary>
    /// Changing scene with loading: App opens the "loading" scene, and once it is there the
    /// target scene set here is loaded.
    /// </summary>
    public static class LoadingScene
    {
        const string sceneName = "loading";

        static string loadingParam = null;
        static bool loading = false;

        public static void SetLoadingParam(string name)
        {
            loadingParam = name;
            if (!loading)
            {
                loading = true;
                App.Instance.StartCoroutine(Load());
            }
        }

        public static IEnumerator WaitLoading()
        {
            while (loading)
            {
                yield return null;
            }
        }

        static IEnumerator Load()
        {
            while (SceneManager.GetActiveScene().name != sceneName)
            {
                yield return null;
            }
            yield return SceneManager.LoadSceneAsync(loadingParam);
            loading = false;
        }
    }
}
