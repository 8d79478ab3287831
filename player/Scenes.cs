// The scenes of the Unity project, built in code: the stand-in engine has no scene files, so each
// scene is a builder registered under its name (GameScene, LoadingScene, LoadingBlankScene).
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    public static void Register()
    {
        SceneManager.RegisterScene("GameScene", BuildGameScene);
        SceneManager.RegisterScene("LoadingScene", BuildLoadingScene);
        SceneManager.RegisterScene("LoadingBlankScene", () => new GameObject("LoadingBlankScene", typeof(LoadingBlankScene)));
    }

    /// <summary>UI canvas and its camera, the follow camera with its shaking child, the scene logic and the screenshot key.</summary>
    static void BuildGameScene()
    {
        var uiCamera = new GameObject("UICamera").AddComponent<Camera>();
        uiCamera.orthographic = true;
        var canvas = new GameObject("Canvas");
        canvas.AddComponent<RectTransform>();
        canvas.AddComponent<Canvas>().worldCamera = uiCamera;
        canvas.AddComponent<CanvasScalerAdjust>();
        var cameraRoot = new GameObject("Camera");
        cameraRoot.SetActive(false);
        cameraRoot.AddComponent<CameraMove>();
        var camera = new GameObject("camera", typeof(Camera), typeof(ShakeObj));
        camera.tag = "MainCamera";
        camera.transform.SetParent(cameraRoot.transform, false);
        cameraRoot.SetActive(true);
        new GameObject("SceneBase", typeof(SceneBase));
        new GameObject("ScreenShot", typeof(ScreenShot));
    }

    /// <summary>The fade overlay that LoadingScene.GotoScene adds on top of the running scene.</summary>
    static void BuildLoadingScene()
    {
        var root = new GameObject("LoadingScene");
        root.SetActive(false);
        root.AddComponent<RectTransform>();
        root.AddComponent<Canvas>();
        var image = new GameObject("Image", typeof(RectTransform), typeof(Image));
        image.transform.SetParent(root.transform, false);
        root.AddComponent<LoadingSceneFade>();
        root.SetActive(true);
    }
}
