using UnityEngine;

public class GameStateManager{
    
    //Handler
    public delegate void GameStateChangeHandler(GameState newGameState);
    public event GameStateChangeHandler OnGameStateChanged;


    //it will perform like an object and will be able to access from anywhere
    private static GameStateManager instance;

    public static GameStateManager Instance{

        get{
            // checks if there instatnts we have intantiate it
            if(instance == null){
                instance = new GameStateManager();
            }
            return instance;
        }
    }
   
    //Gettor 
    public GameState CurrentGameState{ get; private set; }

    private GameStateManager(){ }

    //SetState
    public void SetState(GameState newGameState){

        if(newGameState == CurrentGameState){
            return;
        }
        
        CurrentGameState = newGameState;
        OnGameStateChanged?.Invoke(newGameState);
    }
}


public enum GameState{
    Playing,
    Paused
}
