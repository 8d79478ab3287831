/// <summary>
/// One arena, keyed by its map prefab name. Building lists the map's optional objects, comma
/// separated, one of which is shown in a round. Default maps are unlocked on first launch.
/// </summary>
public class MapTemplate : Template<MapTemplate>
{
    public float CamareOffectX;
    public float CamareOffectZ;
    public float CamareHeigth;
    public int AICount;
    public string Building = "";
    public bool IsHaveAnimator;
    public string AnimatorName = "";
    public string BGMKey = "";
    public bool Default;
}
