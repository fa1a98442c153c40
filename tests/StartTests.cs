using Xunit;

/// <summary>Issue 3's jobs from the start program: loading, the title, its menus, settings, sound, boxes, floating texts.</summary>
public class StartTests
{
    [Fact]
    public void LoadingReachesTheTitle()
    {
        string screen = GameRun.Launch();
        Assert.Contains("state: title", screen);
        Assert.Contains("网络未连接", screen);
        Assert.Equal(0, MapDataLib.errorId);
    }
}
