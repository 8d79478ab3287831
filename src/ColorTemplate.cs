/// <summary>
/// One colour swatch of a model, keyed like Color_0_0; the rows of a model are its swatches in
/// order, shown on the button ButtonName (color_0 to color_7). Default colours are unlocked on
/// first launch, the others by a level gift naming their UnclockID.
/// </summary>
public class ColorTemplate : Template<ColorTemplate>
{
    public string ModelName = "";
    public string ButtonName = "";
    public string Color = "";
    public bool Default;
    public string UnclockID = "";
}
