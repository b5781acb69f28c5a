using System;
using UnityEngine;

/// <summary>
/// A stone block that slides when kicked. Its counter is the kicks it has left (NO_COUNTER for
/// none), or its colour in RGB mode.
/// </summary>
public class Block : MovingObject
{
    public const int NO_COUNTER = -1;

    public int counter = NO_COUNTER;
    // The hole that this block's slide ends in.
    public GameObject hole;
    public ParticleSystem dustParticles;

    // Indices into the abyss sprite sheet: six counters per state, three colours per state, then
    // the plain block's states.
    private const int COUNTER_SPRITES = 14;
    private const int RGB_SPRITES = 43;
    private const int PLAIN_SPRITES = 52;

    public void setBlockSprite(int state)
    {
        int index = counter == NO_COUNTER ? PLAIN_SPRITES + state : COUNTER_SPRITES + state * 6 + Math.Min(counter, 5);
        GetComponent<SpriteRenderer>().sprite = ResourceLoader.loadAbyssSprites()[index];
    }

    public void setBlockSpriteRGB(int state)
    {
        GetComponent<SpriteRenderer>().sprite = ResourceLoader.loadAbyssSprites()[RGB_SPRITES + state * 3 + counter % 3];
    }

    protected override void OnCantMove<T>(T component)
    {
    }

    /// <summary>
    /// Event at the end of the fall into a hole: the block leaves the board.
    /// </summary>
    private void blockInTheHoleAnimationCallback()
    {
        GameManager.instance.getBoardManager().removeBlock(gameObject);
        Destroy(gameObject);
    }
}
