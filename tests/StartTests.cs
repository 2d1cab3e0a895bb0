using System.IO;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void NewPlayerStartsSavesOnPauseAndLoadsOnNextStart()
	{
		Start();
		Assert.Equal(9, Game.Plots.Count);
		Assert.Equal(1, Player.SessionNumber.Value);
		Player.Gems.Value = 42;
		Run("pause");
		Assert.True(File.Exists(Path.Combine(DataPath, "saveGame.idl")));

		Start();
		Assert.Equal(42, Player.Gems.Value.ToInt());
		Assert.Equal(2, Player.SessionNumber.Value);
	}
}
