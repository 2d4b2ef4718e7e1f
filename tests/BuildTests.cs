using Xunit;

public class BuildTests
{
    [Fact]
    public void RunnerRunsUnderMono()
    {
        Assert.Equal("Unix", System.Environment.OSVersion.Platform.ToString());
    }
}
