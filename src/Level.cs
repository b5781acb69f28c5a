using System;
using UnityEngine;

/// <summary>
/// One level as the level data gives it: its grid, floor variants, over tiles, counters, style and
/// the stored solution, a list of kicks (row and column where the player stands, direction).
/// </summary>
public class Level
{
    public int number;
    public int gameMode;
    public int style;
    public int savedScore;
    public int minSolution;
    public int[,] tileset;
    public int[,] overTileset;
    public int[,] counterBlocks;
    public int[,] kickPositions;

    private int[,] tiles;
    private int[] kickDirections;
    private string colorMask;
    private string backTileColorMask;
    // The score that playing the stored solution gives.
    private int solutionScore;

    private const string TILE_CODES = ".BSWHMO";
    private const string DIRECTIONS = "URDL";
    private const string OVER_CODES = "abcdefghijklmnop";

    /// <summary>
    /// The header is "level MODE STYLE COLORMASK BACKMASK SOLUTIONSCORE"; each row holds the tiles,
    /// the counters, the floor variants and the over tiles of one board row; the last line is
    /// "kicks ROW COLUMN DIRECTION; ...".
    /// </summary>
    public Level(string header, string[] rows, string kicks)
    {
        string[] fields = header.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        gameMode = Array.IndexOf(new[] { "SLOT", "TAG", "RGB" }, fields[1]);
        style = int.Parse(fields[2]);
        colorMask = fields[3] == "-" ? null : fields[3];
        backTileColorMask = fields[4] == "-" ? null : fields[4];
        solutionScore = int.Parse(fields[5]);

        int size = rows.Length;
        tiles = new int[size, size];
        counterBlocks = new int[size, size];
        tileset = new int[size, size];
        overTileset = new int[size, size];
        for (int i = 0; i < size; i++)
        {
            string[] row = rows[i].Split(' ', StringSplitOptions.RemoveEmptyEntries);
            for (int j = 0; j < size; j++)
            {
                tiles[i, j] = TILE_CODES.IndexOf(row[0][j]);
                counterBlocks[i, j] = row[1][j] == '-' ? Block.NO_COUNTER : row[1][j] - '0';
                tileset[i, j] = row[2][j] - '0';
                overTileset[i, j] = OVER_CODES.IndexOf(row[3][j]);
            }
        }

        string[] kickList = kicks.Substring("kicks".Length).Split(';', StringSplitOptions.RemoveEmptyEntries);
        minSolution = kickList.Length;
        kickPositions = new int[minSolution, 2];
        kickDirections = new int[minSolution];
        for (int k = 0; k < minSolution; k++)
        {
            string[] kick = kickList[k].Split(' ', StringSplitOptions.RemoveEmptyEntries);
            kickPositions[k, 0] = int.Parse(kick[0]);
            kickPositions[k, 1] = int.Parse(kick[1]);
            kickDirections[k] = DIRECTIONS.IndexOf(kick[2]);
        }
    }

    /// <summary>
    /// A copy of the grid, so that a session's moves leave the level as it was loaded.
    /// </summary>
    public int[,] getCloneTiles()
    {
        return (int[,])tiles.Clone();
    }

    public Color? getColorMask()
    {
        return colorMask == null ? (Color?)null : ColorCalc.GetColor(colorMask);
    }

    public Color? getBackTileColorMask()
    {
        return backTileColorMask == null ? (Color?)null : ColorCalc.GetColor(backTileColorMask);
    }

    public int getKickDirection(int kick)
    {
        return kickDirections[kick];
    }

    /// <summary>
    /// 0 without a saved score; 3 from the stored solution's score up, 2 within ten plain moves of
    /// it, else 1.
    /// </summary>
    public int getStars()
    {
        if (savedScore <= 0)
        {
            return 0;
        }
        if (savedScore >= solutionScore)
        {
            return 3;
        }
        if (savedScore >= solutionScore - 10 * Constants.NORMAL_MOVE_SCORE)
        {
            return 2;
        }
        return 1;
    }
}
