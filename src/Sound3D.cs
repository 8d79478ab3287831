using UnityEngine;

public class Sound3D
{
    static AudioListener sAudioListener;

    /// <summary>
    /// Moves the one AudioListener onto target, so 3D sounds are heard from there.
    /// </summary>
    public static void SetAudioListener(GameObject target)
    {
        if (sAudioListener != null)
        {
            if (sAudioListener.gameObject == target)
            {
                return;
            }
            Object.Destroy(sAudioListener);
        }
        sAudioListener = target.AddComponent<AudioListener>();
    }
}
