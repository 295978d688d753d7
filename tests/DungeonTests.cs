using FunTileCore;
using QuareVia;
using SpriteTile;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Dungeon.Tests
{
	public class DungeonTests
	{
		// Academy level: the start cell, a closed door three cells to its right, walls on row 16.
		private static readonly Int2 START = new Int2(4, 12);

		/// <summary>A new fighter, current and written, sent into the dungeon as the map sends it.</summary>
		private static void EnterDungeon(Game game, string dungeon)
		{
			game.Boot("Title");
			Master master = Master.instance;
			master.CreateGameSave("Hero", 0, master.playerLineage, master.playerFighter, BipedModel.Sex.MALE, BipedModel.Hand.RIGHT, 0);
			master.WriteGameSave();
			GameScene.SetDungeon(Resources.Load("Dungeon/Dungeons/" + dungeon) as DungeonData);
			InterfaceStack.PushScene("Game");
			game.RunUntilScene("Game");
			game.RunUntil(() => GameScene.instance != null && GameScene.instance.player != null);
		}

		private static Int2 position { get { return GameScene.instance.player.mapPosition; } }

		/// <summary>Holds a direction button until the player stops, then lets go.</summary>
		private static void Hold(Game game, string direction)
		{
			game.Do(direction + ".DownEvent");
			game.Frames(120);
			game.Do(direction + ".UpEvent");
		}

		private static T Child<T>(Component parent, string name) where T : Component
		{
			for (int i = 0; i < parent.transform.childCount; i++)
			{
				Transform child = parent.transform.GetChild(i);
				if (child.name == name)
				{
					return child.GetComponent<T>();
				}
			}
			return null;
		}

		/// <summary>The fog over a cell: its alpha, or 0 where no fog is shown.</summary>
		private static float Fog(Int2 cell)
		{
			foreach (SpriteRenderer renderer in Engine.FindAll<SpriteRenderer>())
			{
				Vector3 at = renderer.transform.position;
				if (renderer.sortingLayerName == "Overlay" && (int)Mathf.Round(at.x) == cell.x && (int)Mathf.Round(at.y) == cell.y)
				{
					return renderer.color.a;
				}
			}
			return 0f;
		}

		[Theory]
		[InlineData("Academy1", 25, 17)]
		[InlineData("Crypt", 40, 32)]
		public void LevelLoadsWithThePlayerOnAStartCellWearingTheSavedEquipment(string dungeon, int width, int height)
		{
			using Game game = new Game();
			EnterDungeon(game, dungeon);

			Assert.Equal(new Int2(width, height), Tile.GetMapSize());
			Assert.Equal(0, Tile.GetColliders(position));
			if (width == 25)
			{
				Assert.Equal(START, position);
			}
			else
			{
				// Built from blocks: a ring of edge blocks (all wall) around the inner blocks.
				for (int x = 8; x < width - 8; x++)
				{
					Assert.True((Tile.GetColliders(new Int2(x, 0)) & GameScene.WALL_COLLIDER_MASK) != 0);
					Assert.True((Tile.GetColliders(new Int2(x, height - 1)) & GameScene.WALL_COLLIDER_MASK) != 0);
				}
			}
			// The player's rig; a goblin of the world's dungeons has one too.
			BipedModel model = Engine.FindAll<BipedModel>().Find(rig => rig.name == "PlayerModel(Clone)");
			Assert.Equal("ShortSword", Child<SpriteRenderer>(model, "m_weaponHoldAboveRight").sprite.name);
			Assert.Equal("LeatherArmor", Child<SpriteRenderer>(model, "m_torsoLower").sprite.name);
			Assert.Empty(game.errors);
		}

		[Fact]
		public void HoldingADirectionMovesACellAtATimeDiagonalFirstUntilAWallOrClosedDoor()
		{
			using Game game = new Game();
			EnterDungeon(game, "Academy1");

			game.Do("DirR.DownEvent");
			game.RunUntil(() => position != START);
			Assert.Equal(new Int2(5, 12), position);
			game.Frames(120);
			game.Do("DirR.UpEvent");
			// The closed door at (8, 12) stops the player.
			Assert.Equal(new Int2(7, 12), position);
			Assert.Equal(7f, game.Find<Camera>().transform.position.x);

			// Up-left: diagonally to the top wall, then left along it, as the diagonal and the
			// up step are blocked.
			game.Do("DirUL.DownEvent");
			game.RunUntil(() => position != new Int2(7, 12));
			Assert.Equal(new Int2(6, 13), position);
			game.Frames(120);
			game.Do("DirUL.UpEvent");
			Assert.Equal(new Int2(1, 15), position);
			Assert.Empty(game.errors);
		}

		[Theory]
		[InlineData("DirR.DownEvent", "DirR.UpEvent", 5, 12)]
		[InlineData("DirR.DownEvent", "DirR.ExitEvent", 5, 12)]
		[InlineData("DirR.DownEvent", "DirU.EnterEvent", 5, 15)]
		[InlineData("DirU.EnterEvent", "DirU.ExitEvent", 4, 12)]
		public void APressMovesUntilLetGoOrDraggedOffAndDraggingChangesTheDirection(string first, string second, int x, int y)
		{
			using Game game = new Game();
			EnterDungeon(game, "Academy1");

			game.Do(first);
			game.Do(second);
			game.Frames(120);
			Assert.Equal(new Int2(x, y), position);
		}

		[Fact]
		public void CellsLeaveTheFogWhenSeenAndStayGreyOnceVisited()
		{
			using Game game = new Game();
			EnterDungeon(game, "Academy1");
			Int2 visited = new Int2(7, 9);
			Int2 beyondDoor = new Int2(12, 12);
			Assert.Equal(0f, Fog(visited));
			Assert.Equal(1f, Fog(beyondDoor));

			Hold(game, "DirUL");
			Assert.Equal(new Int2(1, 15), position);
			Assert.Equal(0f, Fog(new Int2(2, 14)));
			Assert.Equal(0.5f, Fog(visited));
			Assert.Equal(1f, Fog(beyondDoor));
			Assert.True(GameScene.instance.miniMap.GetVisitedCell(visited.x, visited.y));
			Assert.False(GameScene.instance.miniMap.GetVisitedCell(beyondDoor.x, beyondDoor.y));
		}

		[Fact]
		public void TheMiniMapPopupShowsTheVisitedCells()
		{
			using Game game = new Game();
			EnterDungeon(game, "Academy1");

			game.Do("GameScene.ButtonShowMiniMap");
			MiniMapModel popup = game.Find<MiniMapModel>();
			Assert.Contains("m_headingText: Areas Visited", game.Show());
			Texture2D shown = Child<Image>(popup, "m_mapImage").sprite.texture;
			Assert.Equal(Color.gray, shown.GetPixel(START.x, START.y));
			Assert.Equal(Color.white, shown.GetPixel(START.x, 16));
			Assert.Equal(Color.clear, shown.GetPixel(12, 12));

			game.Do("m_headingModel.ButtonExit");
			Assert.Null(game.Find<MiniMapModel>());
			Assert.Empty(game.errors);
		}

		[Fact]
		public void InGameSettingsKeepTheZoomAndVolumesInPlayerPrefs()
		{
			using Game game = new Game();
			EnterDungeon(game, "Academy1");

			game.Do("GameScene.ButtonShowSettings");
			Assert.Contains("m_headingText: Settings", game.Show());
			game.Do("GameSettingsModel.ButtonZoom 20");
			game.Do("GameSettingsModel.ButtonSound 0.5");
			game.Do("GameSettingsModel.ButtonAmbient 0.25");
			game.Do("m_headingModel.ButtonExit");

			Assert.Equal(8.75f, game.Find<Camera>().orthographicSize);
			string prefs = game.SaveFile("PlayerPrefs.txt");
			Assert.Contains("Zoom\t8", prefs);
			Assert.Contains("VolumeSound\t0.5", prefs);
			Assert.Contains("VolumeAmbient\t0.25", prefs);
			Assert.Empty(game.errors);
		}

		/// <summary>A block turned as the level is built from blocks: cell (2, 0) of a 3x2 block, with its
		/// rotation, lands where the turn puts it, turned as well; turned by 90 or 270 degrees the block is
		/// two cells wide, so it fits beside the right edge of a 4x4 level.</summary>
		[Theory]
		[InlineData(TileMap.Rotation.ANGLE_0, 1, 3, 1, 90f)]
		[InlineData(TileMap.Rotation.ANGLE_90, 2, 3, 3, 180f)]
		[InlineData(TileMap.Rotation.ANGLE_180, 1, 1, 2, 270f)]
		[InlineData(TileMap.Rotation.ANGLE_270, 2, 2, 1, 0f)]
		public void ACopiedBlockTurnsWithItsCells(TileMap.Rotation turn, int px, int x, int y, float rotation)
		{
			using Game game = new Game();
			TileMap block = new TileMap("Roles", 3, 2, BoolReset.RESET);
			block.SetCell(2, 0, 1, 90f);
			TileMap level = new TileMap("Roles", 4, 4, BoolReset.RESET);

			Assert.True(level.CopyBlock(px, 1, turn, block, new IntRect(0, 0, 3, 2)));
			TileMap.Cell cell = level.GetCell(x, y);
			Assert.Equal(1u, cell.tile);
			Assert.Equal(rotation, cell.rotation);
		}
	}
}
