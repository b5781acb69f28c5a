using UnityEngine;

public class ScreenUtils
{
    /// <summary>
    /// The orthographic size that fits the board's width, and half a cell on each side, on the screen.
    /// </summary>
    public static float calculateCameraAdjustment()
    {
        float width = Constants.MAX_POS_X - Constants.MIN_POS_X + 2f;
        return width * Screen.height / Screen.width / 2f;
    }
}
