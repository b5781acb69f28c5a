/*
 * Builds a level's board on four Tilemaps from the sprites that ResourceLoader.loadAbyssSprites
 * returns. initStageTiles stores the sizes, level and maps, then lays floor tiles on tilemap1, a
 * wall row and the left and right shadows on tilemap2, the top and bottom shadows on tilemap3, and
 * rotated overlay tiles on tilemap4. Last, it tints three wall sprites by style. Level.style picks
 * the floor tileset row, the wall sprites, the shadow sprites and the colour. Each cell gets its
 * own new Tile, and row i, column j is placed at cell (j - 5, 3 - i).
 */
using UnityEngine;
using UnityEngine.Tilemaps;

public class InitTileMap
{
    public Tilemap tilemap1, tilemap2, tilemap3, tilemap4;

    // sprite containers
    private Sprite[] sprites;
    // stage size
    private int iSize, jSize;
    // stage style;
    private Level currentLevel;

    // indices
    private static int TILE_FIRST_INDEX = 33;
    /// <summary>
    /// Start of the wall sprites for any style other than 1 to 4.
    /// </summary>
    private static int WALL_FIRST_INDEX = 11;
    /// <summary>
    /// Start of the three shadow sprites used only by style 0.
    /// </summary>
    private static int SHADOW_FIRST_INDEX = 40;
    // over tiles rotations
    private float[] rotations = new float[] { 0, 90, 180, 270 };
    // tilemap
    private int[,] tilesets = new int[,] { { 33, 34, 35, 36, 37, 38 }, { 57, 58, 59, 60, 61, 62 }, { 63, 64, 65, 66, 67, 68 }, { 69, 70, 71, 72, 73, 74 }, {75,76,77,78,79,80}};
    /// <summary>
    /// Indexed by an overlay code divided by 4; the code's remainder picks the rotation.
    /// </summary>
    private int[] overTiles = new int[] { 92, 90, 93, 91 };

    /// <summary>
    /// The level's tileset and overTileset must cover at least iSize by jSize cells. Floor lookups
    /// need a style from 0 to 4, because tilesets has five rows.
    /// </summary>
    public void initStageTiles(int iSize, int jSize, Tilemap tilemap1, Tilemap tilemap2, Tilemap tilemap3, Tilemap tilemap4, Level level, GameObject wall1, GameObject wall2, GameObject wall3)
    {
        // load the sprites
        sprites = ResourceLoader.loadAbyssSprites();

        // store the tilemap refs
        this.tilemap1 = tilemap1;
        this.tilemap2 = tilemap2;
        this.tilemap3 = tilemap3;
        this.tilemap4 = tilemap4;
        this.iSize = iSize;
        this.jSize = jSize;
        this.currentLevel = level;

        // calc the tiles
        int[,] tiles = currentLevel.tileset;

        // stage floor
        placeStageTiles(tiles);
        // stage wall
        placeStageWallTiles(tiles);
        // over tiles
        placeOverTiles();

        // apply wall color
        if (currentLevel.style == 3)
        {
            // Each branch differs only in its colour code; a style outside 0 to 4 leaves the wall
            // colours as they are.
            Color color = ColorCalc.GetColor("2A4245");
            wall1.GetComponent<SpriteRenderer>().color = color;
            wall2.GetComponent<SpriteRenderer>().color = color;
            wall3.GetComponent<SpriteRenderer>().color = color;
        }
        else if (currentLevel.style == 2)
        {
            Color color = ColorCalc.GetColor("2a352c");
            wall1.GetComponent<SpriteRenderer>().color = color;
            wall2.GetComponent<SpriteRenderer>().color = color;
            wall3.GetComponent<SpriteRenderer>().color = color;
        }
        else if (currentLevel.style == 1)
        {
            Color color = ColorCalc.GetColor("162435");
            wall1.GetComponent<SpriteRenderer>().color = color;
            wall2.GetComponent<SpriteRenderer>().color = color;
            wall3.GetComponent<SpriteRenderer>().color = color;
        }
        else if (currentLevel.style == 0 || currentLevel.style == 4)
        {
            Color color = ColorCalc.GetColor("301D27");
            wall1.GetComponent<SpriteRenderer>().color = color;
            wall2.GetComponent<SpriteRenderer>().color = color;
            wall3.GetComponent<SpriteRenderer>().color = color;
        }
    }

    /**
     * Plase tiles
     */
    private void placeStageTiles(int[,] tiles)
    {
        for (int i = 0; i < iSize; i++)
        {
            for (int j = 0; j < jSize; j++)
            {
                Tile tile = (Tile)ScriptableObject.CreateInstance("Tile");
                // A tile code selects a column in the style's row of tilesets: style 1 with code 2
                // gives tilesets[1,2] = 59, so the tile uses sprites[59].
                tile.sprite = sprites[tilesets[currentLevel.style,tiles[i, j]]];
                addTile(j, i, tile, tilemap1);
            }
        }
    }

    /**
     * Plase over tiles
     */
    private void placeOverTiles()
    {
        int[,] overTileCodes = currentLevel.overTileset;

        for (int i = 0; i < iSize; i++)
        {
            for (int j = 0; j < jSize; j++)
            {
                // -1 marks a cell with no overlay.
                if (overTileCodes[i, j] != -1)
                {
                    Tile tile = (Tile)ScriptableObject.CreateInstance("Tile");
                    // One code holds both sprite and rotation: code 6 gives overTiles[6 / 4] =
                    // overTiles[1] = 90, rotated by rotations[6 % 4] = 180 degrees.
                    tile.sprite = sprites[overTiles[overTileCodes[i, j] / 4]];
                    Quaternion quaternion = Quaternion.Euler(0, 0, rotations[overTileCodes[i, j] % 4]);
                    tile.transform = Matrix4x4.TRS(Vector3.zero, quaternion, Vector3.one);
                    addTile(j, i, tile, tilemap4);
                }
            }
        }
    }

    /**
     * Plase wall tiles
     */
    private void placeStageWallTiles(int[,] tiles)
    {
        // Wall tiles cycle through modulo consecutive sprites from start: style 2 gives 84, 85,
        // 84, ..., and style 4, with modulo 1, uses sprite 9 for every tile.
        int start = 0, modulo = 0;
        if (currentLevel.style == 3)
        {
            start = 81;
        }else if (currentLevel.style == 4)
        {
            start = 9;
        }else if (currentLevel.style == 1)
        {
            start = 86;
        }else if (currentLevel.style == 2)
        {
            start = 84;
        }else
        {
            start = WALL_FIRST_INDEX;
        }
        if (currentLevel.style == 2){
            modulo = 2;
        }else if (currentLevel.style == 4){
            modulo = 1;
        }else{
            modulo = 3;
        }

        // upper walltile
        for (int i = 0; i < jSize; i++)
        {
            Tile tile = (Tile)ScriptableObject.CreateInstance("Tile");
            tile.sprite = sprites[i % modulo + start];
            // Shifts each wall sprite up by 0.15 inside its cell.
            tile.transform = Matrix4x4.TRS(new Vector3(0f, 0.15f, 0), Quaternion.Euler(0, 0, 0), Vector3.one);

            // Row -1 maps to cell y = 4, one row above the board's top row at y = 3.
            addTile(i, -1, tile, tilemap2);
        }

        // shadow tiles
        if (currentLevel.style == 0){
            // Style 0 cycles three shadow sprites along each edge. Other styles use sprite 89 for
            // every edge. Rotations are 90 on the left, 270 on the right, 0 on the top and 180 on
            // the bottom.
            for (int i = 0; i < iSize; i++)
            {
                addShadowTile(0, i, 90, sprites[i % 3 + SHADOW_FIRST_INDEX], tilemap2);
                addShadowTile(jSize - 1, i, 270, sprites[i % 3 + SHADOW_FIRST_INDEX], tilemap2);
            }

            for (int j = 0; j < jSize; j++)
            {
                addShadowTile(j, 0, 0, sprites[j % 3 + SHADOW_FIRST_INDEX], tilemap3);
                addShadowTile(j, iSize - 1, 180, sprites[j % 3 + SHADOW_FIRST_INDEX], tilemap3);
            }
        }else {
            for (int i = 0; i < iSize; i++)
            {
                addShadowTile(0, i, 90, sprites[89], tilemap2);
                addShadowTile(jSize - 1, i, 270, sprites[89], tilemap2);
            }

            for (int j = 0; j < jSize; j++)
            {
                addShadowTile(j, 0, 0, sprites[89], tilemap3);
                addShadowTile(j, iSize - 1, 180, sprites[89], tilemap3);
            }
        }
    }

    /**
     * Add tile on a tilemap
     */
    private void addTile(int x, int y, Tile tile, Tilemap tilemap)
    {
        // Column x moves right from -5 and row y moves down from 3: (0, 0) lands on (-5, 3) and
        // (2, 1) on (-3, 2).
        tilemap.SetTile(new Vector3Int(x - 5, (-y) + 3, 0), tile);
    }

    /**
     * Add shadow tile on a tilemap
     */
    private void addShadowTile(int x, int y, float rotation, Sprite sprite, Tilemap tilemap)
    {
        Tile tile = (Tile)ScriptableObject.CreateInstance("Tile");
        tile.sprite = sprite;
        Quaternion quaternion = Quaternion.Euler(0, 0, rotation);
        tile.transform = Matrix4x4.TRS(Vector3.zero, quaternion, Vector3.one);
        // Uses the same cell mapping as addTile, but the Tile carries its own rotation.
        tilemap.SetTile(new Vector3Int(x - 5, (-y) + 3, 0), tile);
    }
}
