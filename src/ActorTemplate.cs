/// <summary>
/// One character model, keyed by ModelName. Default models are unlocked on first launch.
/// </summary>
public class ActorTemplate : Template<ActorTemplate>
{
    public string ModelName = "";
    public bool Default;
    public string IconName = "";
}
