/// <summary>
/// One label text, keyed like @1001.
/// </summary>
public class StringTemplate : Template<StringTemplate>
{
    public string text = "";
}
