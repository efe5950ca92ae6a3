/*
 * Checks a fresh start: the main menu appears with its expected label, no continue button and no
 * error lines in the output.
 */
using Xunit;

public class StartTests
{
	[Fact]
	public void SceneComesUpToTheMainMenuAfterTheSavedDataLoads()
	{
		using Game game = new Game();
		
		Assert.NotNull(Game.Object("goMainButtons/ButtonNewGame"));
		Assert.Equal("开始", Game.Text("NewGameSmallButtonLabel"));
		Assert.Null(Game.Object("goContinueButton"));
		Assert.DoesNotContain(game.output, line => line.StartsWith("error:"));
	}
}
