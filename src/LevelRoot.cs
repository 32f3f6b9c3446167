/*
 * Holds a level's size in columns and derives the movement and camera limits from Width, at four
 * units per column.
 */
using UnityEngine;

public class LevelRoot : MonoBehaviour
{
    public static float OffsetOnTeleport = 0.75f;

    public bool IsTemplate = false;
    public int Width;
    public int Height;

    public const float OffsetToBorder = 3.0f;
    public float LeftLimit;
    public float RightLimit;

    public float CamLeftLimit;
    public float CamRightLimit;

    public void CalculateLimits()
    {
        LeftLimit = -20;
        // Width 10 gives RightLimit = -20 + 9 * 4 = 16.
        RightLimit = LeftLimit + (Width - 1) * 4;
        CamLeftLimit = -6.0f;
        CamRightLimit = Width * 4 - 38;
        // Narrow levels push the camera's left limit 2 units further per missing column: Width 6
        // gives -6 - 4 = -10.
        if (Width < 8)
            CamLeftLimit -= 4f * ((8 - Width) / 2f);
    }
}
