using UnityEngine;

/// <summary>
/// Steps linearly from a start colour towards an end colour over a given number of colours; alpha
/// is always 1.
/// </summary>
public class ColorCalc
{
    private float colorA;
    private float colorB;
    private float colorC;

    private float colorAEnd;
    private float colorBEnd;
    private float colorCEnd;

    private float colorASum;
    private float colorBSum;
    private float colorCSum;

    public ColorCalc(string hexAbyssStart, string hexAbyssEnd, int colors)
    {

        Color cAStart;
        ColorUtility.TryParseHtmlString("#" + hexAbyssStart, out cAStart);

        colorA = cAStart.r;
        colorB = cAStart.g;
        colorC = cAStart.b;

        Color cAEnd;
        ColorUtility.TryParseHtmlString("#" + hexAbyssEnd, out cAEnd);

        colorAEnd = cAEnd.r;
        colorBEnd = cAEnd.g;
        colorCEnd = cAEnd.b;

        // colors must be positive; zero gives infinite or NaN steps under float division. For
        // example, red going from 0 to 1 with colors = 4 steps by 0.25.
        colorASum = (colorAEnd - colorA) / colors;
        colorBSum = (colorBEnd - colorB) / colors;
        colorCSum = (colorCEnd - colorC) / colors;
    }

    /// <summary>
    /// Returns the current colour and then advances. The example above yields 0, 0.25, 0.5, 0.75,
    /// so the end colour itself comes only on the fifth call.
    /// </summary>
    public Color getColor()
    {
        Color color = new Color(colorA, colorB, colorC);
        colorA += colorASum;
        colorB += colorBSum;
        colorC += colorCSum;

        return color;
    }

    public static Color GetColor(string colorCode)
    {
        Color c;
        ColorUtility.TryParseHtmlString("#" + colorCode, out c);
        return c;
    }
}
