/// <summary>
/// One player level, keyed by Level. MaxExp is the experience that ends it and LastExp the one
/// it starts at. A new round's AI difficulty is picked in [Ds, Difficulty - 1]. Reaching the level
/// gives UnclockGift ("type,key" pairs for GameArchives.UnclockObjectives) shown as GiftIcon;
/// an empty GiftIcon gives nothing.
/// </summary>
public class ExpTemplate : Template<ExpTemplate>
{
    public int Level;
    public int MaxExp;
    public int LastExp;
    public int Ds;
    public int Difficulty;
    public string GiftIcon = "";
    public string UnclockGift = "";
}
