/*
 * Once the blank scene starts, it unloads unused assets and forces a garbage collection.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingBlankScene : MonoBehaviour
{
    void Start()
    {
        Debug.Log("Loading Blank Scene: release resources.");
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }
}
