using UnityEngine;

public class UGUITexture
{
    /// <summary>
    /// The flag texture Resources/Flags/code, or null. The code is used as given.
    /// </summary>
    public static Texture2D GetFlagTexture(string code)
    {
        return Resources.Load<Texture2D>("Flags/" + code);
    }
}
