using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sprites by name from the sprite sheets under Resources/Atlas, each sheet loaded once.
/// </summary>
public class UGUIAtlas
{
    public enum AtlasType
    {
        Game, Level
    }

    static Dictionary<AtlasType, Sprite[]> Dic_Atlas = new Dictionary<AtlasType, Sprite[]>();

    /// <summary>
    /// The sprite of that name in the sheet "Atlas/" + type, or null.
    /// </summary>
    public static Sprite GetSprite(AtlasType type, string name)
    {
        Sprite[] t_Sprites;
        if (!Dic_Atlas.TryGetValue(type, out t_Sprites))
        {
            t_Sprites = Resources.LoadAll<Sprite>("Atlas/" + type);
            Dic_Atlas.Add(type, t_Sprites);
        }
        for (int i = 0; i < t_Sprites.Length; i++)
        {
            if (t_Sprites[i].name == name)
            {
                return t_Sprites[i];
            }
        }
        return null;
    }
}
