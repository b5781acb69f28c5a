using UnityEngine;

/// <summary>
/// Marks what the player's step is blocked by.
/// </summary>
public class Wall : MonoBehaviour
{
}
