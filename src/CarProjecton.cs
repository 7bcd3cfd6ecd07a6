/*
 * Destroys its own game object on wake whenever GameModeController reports in-game play.
 */
using UnityEngine;

public class CarProjecton : MonoBehaviour
{
    private void Awake()
    {
        if (GameModeController.InGame)
            Destroy(gameObject);
    }
}
