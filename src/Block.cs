using UnityEngine;

/// <summary>
/// A brick piece the player can hit. Player clears canCollide on the first hit so each block
/// breaks once.
/// </summary>
public class Block : MonoBehaviour
{
    public bool canCollide = true;
}
