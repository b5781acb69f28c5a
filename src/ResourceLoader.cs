/*
 * Each method loads all sprites found under one fixed Resources path and returns them as an array;
 * callers pick sprites by position in that array.
 */
using UnityEngine;

public class ResourceLoader
{
    /// <summary>
    /// Carrega os sprites do mapa
    /// </summary>
    public static Sprite[] loadAbyssSprites()
    {
        return Resources.LoadAll<Sprite>("Sprites/stone-edge-abyss-sprites");
    }

    public static Sprite[] loadStageUISprites()
    {
        return Resources.LoadAll<Sprite>("Sprites/stone-edge-state-ui");
    }

    public static Sprite[] loadStonoPuzzleUISprites()
    {
        return Resources.LoadAll<Sprite>("Sprites/stone-puzzle-ui-icons");
    }
}
