/*
 * Parses hex colour codes given without the leading '#', and steps linearly from a start colour to
 * an end colour. The constructor splits the range into equal per-channel increments. Each getColor
 * call returns the current colour and then advances by one increment.
 */
using UnityEngine;

public class ColorCalc
{
    private float red;
    private float green;
    private float blue;

    private float redEnd;
    private float greenEnd;
    private float blueEnd;

    private float redSum;
    private float greenSum;
    private float blueSum;

    public ColorCalc(string hexAbyssStart, string hexAbyssEnd, int colors)
    {

        Color cAStart;
        ColorUtility.TryParseHtmlString("#" + hexAbyssStart, out cAStart);

        red = cAStart.r;
        green = cAStart.g;
        blue = cAStart.b;

        Color cAEnd;
        ColorUtility.TryParseHtmlString("#" + hexAbyssEnd, out cAEnd);

        redEnd = cAEnd.r;
        greenEnd = cAEnd.g;
        blueEnd = cAEnd.b;

        // Example: red going from 0 to 1 over 4 colours gives 0.25 per step, so calls return 0,
        // 0.25, 0.5 and 0.75; the end value appears only on a fifth call.
        redSum = (redEnd - red) / colors;
        greenSum = (greenEnd - green) / colors;
        blueSum = (blueEnd - blue) / colors;
    }

    public Color getColor()
    {
        Color color = new Color(red, green, blue);
        red += redSum;
        green += greenSum;
        blue += blueSum;

        return color;
    }

    public static Color GetColor(string colorCode)
    {
        Color c;
        ColorUtility.TryParseHtmlString("#" + colorCode, out c);
        return c;
    }
}
