/*
 * Tests the grid path search on a 5 by 6 map with a wall across most of one column. A path that is
 * found must keep to open cells and go round the wall. A goal that is fully walled off, or a cost
 * cap below the cheapest route, must give null.
 */
using QuareVia;
using Xunit;

namespace Dungeon.Tests
{
	public class PathListTests
	{
		// A wall on x = 2 from y = 0 to y = 3; the way round is above it.
		private static bool Open(PathStep step)
		{
			Int2 pos = ((MapPathStep)step).pos;
			return pos.x >= 0 && pos.y >= 0 && pos.x < 5 && pos.y < 6 && !(pos.x == 2 && pos.y <= 3);
		}

		private static PathList Find(Int2 from, Int2 to, float maxCost, PathList.ValidStep valid)
		{
			return PathList.FindPath(new MapPathStep(from, null, 0), new MapPathStep(to, null, 0), maxCost, valid, 1.0f);
		}

		[Fact]
		public void PathGoesRoundTheWall()
		{
			PathList path = Find(new Int2(0, 0), new Int2(4, 0), 15, Open);
			Assert.NotNull(path);
			int steps = 0;
			// The start step has no previous step, so the loop counts only the moves and never
			// checks the start cell.
			for (PathStep step = path.lastStep; step.previous != null; step = step.previous)
			{
				Assert.True(Open(step));
				steps++;
			}
			Assert.True(((MapPathStep)path.lastStep).pos.DistanceTo(new Int2(4, 0)) <= 1.0f);
			Assert.Equal(7, steps);
			// Three straight moves plus four diagonals of about 1.414 each give about 8.66.
			Assert.Equal(3 + 4 * 1.41421356f, path.totalCost, 3);
		}

		[Fact]
		public void NoPathWhenTheGoalIsWalledOffOrPastTheCostLimit()
		{
			Assert.Null(Find(new Int2(0, 0), new Int2(4, 0), 15, step => Open(step) && ((MapPathStep)step).pos.x != 2));
			// A cap of 5 is under that 8.66, so the same open map yields no path.
			Assert.Null(Find(new Int2(0, 0), new Int2(4, 0), 5, Open));
		}
	}
}
