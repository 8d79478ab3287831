/*
 * Looks up the sound template for a key and copies its clip path into the out parameters. The full
 * overload also copies the loop flag, delay and volume.
 */
using UnityEngine;

public class Sound2DKey2AudioProxy
{
    public static void OnKey2Audio(string key, out string clipResName, out bool isLoop, out float delay, out float volume)
    {
        SoundTemplate t_Condition = SoundTemplate.Tem(key);
        clipResName = t_Condition.ClipPath;
        isLoop = t_Condition.IsLoop;
        delay = t_Condition.Delay;
        volume = t_Condition.volume;
    }

    public static void OnKey2AudioNoParam(string key, out string clipResName)
    {
        SoundTemplate t_Condition = SoundTemplate.Tem(key);
        clipResName = t_Condition.ClipPath;
    }
}
