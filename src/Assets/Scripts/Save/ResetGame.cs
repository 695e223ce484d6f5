using UnityEngine;

public class ResetGame : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        // Runs once when this object's scene starts, so placing it in a scene resets the game.
        SerialisazionUtil.ResetGame();
    }
}
