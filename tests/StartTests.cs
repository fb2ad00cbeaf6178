using Xunit;

public class StartTests
{
    [Fact]
    public void OpensTheTitleWithTheCheckIn()
    {
        using (var game = new GameRun())
        {
            string screen = game.Look();
            Assert.Contains("scene title", screen);
            Assert.Contains("popup attendance", screen);
        }
    }
}
