/// <summary>
/// One sound key: the Resources path of its clip, whether it loops, its delay in seconds and its
/// volume.
/// </summary>
public class SoundTemplate : Template<SoundTemplate>
{
    public string ClipPath = "";
    public bool IsLoop;
    public float Delay;
    public float volume = 1f;
}
