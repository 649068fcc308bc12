/*
 * Each time Escape is pressed, switches the shared game state between Playing and Paused.
 */
using UnityEngine;

public class PauseController : MonoBehaviour
{
    
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Escape)){
            GameState newGameState = GameStateManager.Instance.CurrentGameState == GameState.Paused? GameState.Playing : GameState.Paused;
            GameStateManager.Instance.SetState(newGameState);
        }
    }
}
