/*
 * Base class for scene transitions. GotoScene stores the target and loads the loading scene
 * additively, and it ignores calls while Loading is set. The transition object survives scene
 * loads. After Enter calls back, it loads the blank scene and then the target. After Exit calls
 * back, it destroys itself and clears Loading.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public abstract class LoadingScene : MonoBehaviour
{
    public static bool Loading = false;
    public static string NextScene = "";

    static public void GotoScene(string nextSceneName, string loadingSceneName = "LoadingScene")
    {
        if (Loading)
        {
            return;
        }
        Loading = true;
        NextScene = nextSceneName;
        SceneManager.LoadScene(loadingSceneName, LoadSceneMode.Additive);
    }

    void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
        Init();
        Enter(delegate ()
        {
            StartCoroutine(LoadNextSceneAsync());
        });
    }

    IEnumerator LoadNextSceneAsync()
    {
        yield return SceneManager.LoadSceneAsync("LoadingBlankScene");// must load a blank scene to release resources 
        yield return SceneManager.LoadSceneAsync(NextScene);
        Exit(delegate ()
        {
            DestroyImmediate(this.gameObject, true);
            Loading = false;
        });

    }

    protected abstract void Init();
    protected abstract void Enter(Action callback);
    protected abstract void Exit(Action callback);

}
