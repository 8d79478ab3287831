using UnityEngine;

/// <summary>
/// A MonoBehaviour made on first use on its own GameObject, named after T and kept through scene
/// loads. An instance already alive is reused, and a destroyed one is made again.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : Singleton<T>
{
    static T mInstance;

    public static T Instance
    {
        get
        {
            // Unity's null check is also true once the object is destroyed.
            if (mInstance == null)
            {
                T[] t_Found = FindObjectsOfType(typeof(T)) as T[];
                if (t_Found != null && t_Found.Length > 0)
                {
                    mInstance = t_Found[0];
                }
                else
                {
                    GameObject t_Obj = new GameObject(typeof(T).Name);
                    DontDestroyOnLoad(t_Obj);
                    mInstance = t_Obj.AddComponent<T>();
                }
            }
            return mInstance;
        }
    }
}
