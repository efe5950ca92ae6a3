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
	
	[Fact]
	public void InputLinesWithoutTheirNumberAreRefusedAndTheSessionGoesOn()
	{
		using Game game = new Game();
		
		string said = game.Said("slide", "slide sliderMusic", "slide sliderMusic loud", "wait", "wait soon");
		Assert.Equal(3, said.Split("error: slide needs a slider and a number").Length - 1);
		Assert.Equal(2, said.Split("error: wait needs a number of seconds").Length - 1);
	}
}
