/*
 * Boots straight into the Title scene, then checks that Master is initialized, that the version is
 * shown and that no errors were logged.
 */
using Xunit;

namespace Dungeon.Tests
{
	public class BootTests
	{
		[Fact]
		public void BootReachesTheTitleWithMasterInitialized()
		{
			using Game game = new Game();
			game.Boot("Title");
			Assert.True(Master.initialized);
			Assert.Contains("m_version: v1.0.1", game.Show());
			Assert.Empty(game.errors);
		}
	}
}
