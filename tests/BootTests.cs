using UnityEngine.SceneManagement;
using Xunit;

public class BootTests
{
    // J1: the loading scene waits for the ads SDK, then opens the menu.
    [Fact]
    public void BootReachesTheMenu()
    {
        var runner = TestGame.Start();
        Assert.Equal("menu", SceneManager.GetActiveScene().name);
        Assert.StartsWith("scene: menu", runner.Show());
    }
}
