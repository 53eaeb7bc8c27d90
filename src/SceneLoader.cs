/*
 * Loads RenderScene additively when this object wakes, checking once per frame until loading is
 * done. It then raises the static LoadCompleteHandler, so listeners need no reference to a loader
 * instance.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoader : MonoBehaviour
{
    public static event Action LoadCompleteHandler;

    private void Awake()
    {
        StartCoroutine(SceneLoading());
    }

    private IEnumerator SceneLoading()
    {
        var asyncLoad = SceneManager.LoadSceneAsync("RenderScene", LoadSceneMode.Additive);
        while (!asyncLoad.isDone)
        {
            yield return null;
        }
        LoadCompleteHandler?.Invoke();
    }
}
