// Scene 1, menu.
public static partial class Scenes
{
    static void BuildMenu()
    {
        Build.Canvas("Canvas");
    }
}
