/// <summary>
/// One shop item. ItemType 1 is a model (ModelName is its ActorTemplate key), ItemType 2 a bomb
/// effect (ModelName is the effect key).
/// </summary>
public class ShopTemplate : Template<ShopTemplate>
{
    public int ItemType;
    public string ModelName = "";
    public string IconName = "";
    public int Price;
}
