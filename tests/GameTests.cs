using Xunit;

public class GameTests
{
    [Fact]
    public void Launch_PreparesSystemsInOrderAndOpensMain()
    {
        string o = Play.Run("wait 0.5");
        Assert.Contains("app inited.", o);
        int config = o.IndexOf("ConfigSystem prepare ok"), ui = o.IndexOf("UISystem prepare ok");
        Assert.True(config > 0 && ui > config);
        Assert.Contains("app started.", o);
    }
}
