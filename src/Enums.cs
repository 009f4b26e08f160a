public class Enums
{
    public enum GameState
    {
        MENU,
        PLAYING,
        PAUSED,
        GAME_OVER
    }
}
