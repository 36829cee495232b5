using UnityEngine;

public class Window : MonoBehaviour
{
    // Set by the level: whether the bottom of the window bounces the player back up.
    public bool bouncy;

    public bool isBouncy()
    {
        return bouncy;
    }
}
