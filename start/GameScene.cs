// Scene 2, game.
public static partial class Scenes
{
    static void BuildGame()
    {
        Build.Canvas("Canvas");
    }
}
