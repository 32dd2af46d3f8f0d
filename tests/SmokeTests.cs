using Xunit;

public class SmokeTests
{
    [Fact]
    public void MenuOpens()
    {
        World.Boot();
        Assert.Contains("PlayOffline", World.Run("show"));
    }
}
