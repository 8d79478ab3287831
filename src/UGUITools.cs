using System;
using UnityEngine;

public class UGUITools
{
    /// <summary>
    /// "#RRGGBB" to an opaque Color, e.g. "#FF7F00" gives (1, 0.5, 0, 1).
    /// </summary>
    public static Color colorHx16toRGB(string hex)
    {
        string t_Hex = hex.TrimStart('#');
        float t_R = Convert.ToInt32(t_Hex.Substring(0, 2), 16) / 255f;
        float t_G = Convert.ToInt32(t_Hex.Substring(2, 2), 16) / 255f;
        float t_B = Convert.ToInt32(t_Hex.Substring(4, 2), 16) / 255f;
        return new Color(t_R, t_G, t_B, 1f);
    }

    /// <summary>
    /// The clockwise angle in degrees, 0 to 360, from (a - center) to (b - center). With a above
    /// center, a point right of center gives 90, below 180 and left 270. Clockwise on screen
    /// matches Unity's turn about the Y axis seen from above, so HandlePanel's heading (angle - 90)
    /// turns an actor's local +x toward the stick: stick up gives +x along world +z.
    /// </summary>
    public static float GetAngleMin(Vector2 a, Vector2 center, Vector2 b)
    {
        Vector2 t_From = a - center;
        Vector2 t_To = b - center;
        float t_Angle = (Mathf.Atan2(t_From.y, t_From.x) - Mathf.Atan2(t_To.y, t_To.x)) * Mathf.Rad2Deg;
        if (t_Angle < 0)
        {
            t_Angle += 360f;
        }
        return t_Angle;
    }
}
