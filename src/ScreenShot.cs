/*
 * Each release of W saves a PNG to the streaming assets folder, named after Time.time. The log
 * message uses level instead of that name.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ScreenShot : MonoBehaviour
{
    public int level = 1;

    void Start()
    {
    }

    void Update()
    {
        // 按下那个什么键  截取游戏画面
        if (Input.GetKeyUp(KeyCode.W))
        {
            ScreenCapture.CaptureScreenshot(Application.streamingAssetsPath + "/" + Time.time + ".png");
            Debug.Log("save! " + level + ".png");
        }
    }
}
