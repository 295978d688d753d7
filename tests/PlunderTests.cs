using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using FunTileCore;
using QuareVia;
using SpriteTile;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Dungeon.Tests
{
	/// <summary>Doors, stashes, pickups, equipping and leaving a dungeon, played from the map.</summary>
	public class PlunderTests
	{
		private const string LESSONS = "1 1 1 1 1 1 1 1 0";

		private static Int2 position { get { return GameScene.instance.player.mapPosition; } }

		/// <summary>The fighter's save, then from the map into the dungeon, as a player goes; the world's
		/// dungeons after graduation, at level 3.</summary>
		private static void Enter(Game game, string dungeon, string plunders = null, string stars = LESSONS)
		{
			bool world = !dungeon.StartsWith("Academy");
			Saves.Fighter(game, plunders ?? Saves.START, stars, world, world ? "WorldMap" : "AcademyMap", world ? 5250 : 0);
			Saves.Play(game, world ? "WorldMap" : "AcademyMap");
			game.Do(dungeon + ".OnButton");
			game.RunUntilScene("Game");
			game.RunUntil(() => GameScene.instance != null && GameScene.instance.player != null);
			// The lesson's monsters are taken away: fights are the combat tests' part.
			Monster.DestroyInstances();
		}

		/// <summary>One press of a direction button, and the step to its end.</summary>
		private static void Step(Game game, Int2 dir)
		{
			string name = "Dir" + (dir.y > 0 ? "U" : dir.y < 0 ? "D" : "") + (dir.x < 0 ? "L" : dir.x > 0 ? "R" : "");
			Int2 to = position + dir;
			game.Do(name + ".DownEvent");
			game.Do(name + ".UpEvent");
			game.RunUntil(() => position == to);
			game.Frames(60);
		}

		/// <summary>The piece the action button works on.</summary>
		private static Piece Target()
		{
			return (Piece)typeof(GameScene).GetField("m_setupTarget", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GameScene.instance);
		}

		/// <summary>The action button on the chosen target, the target button pressed until it is the one.</summary>
		private static void Use(Game game, Func<Piece, bool> which)
		{
			for (int i = 0; i < 8 && !which(Target()); i++)
			{
				game.Do("MapModel.ButtonNextTarget");
			}
			Assert.True(which(Target()), "Not a target");
			game.Do("ActionModel.ButtonPerformAction");
			game.Frames(30);
		}

		/// <summary>Walks the shortest way over free cells, a step at a time, opening the doors on it.</summary>
		private static void WalkTo(Game game, Int2 goal)
		{
			Dictionary<Int2, Int2> next = new Dictionary<Int2, Int2>();
			Queue<Int2> open = new Queue<Int2>();
			next[goal] = goal;
			open.Enqueue(goal);
			while (open.Count > 0 && !next.ContainsKey(position))
			{
				Int2 cell = open.Dequeue();
				foreach (Int2 dir in new Int2[] { Int2.UP, Int2.DOWN, Int2.LEFT, Int2.RIGHT })
				{
					if (!next.ContainsKey(cell + dir) && (Tile.GetColliders(cell + dir) & ~GameScene.DOOR_COLLIDER_MASK) == 0)
					{
						next[cell + dir] = cell;
						open.Enqueue(cell + dir);
					}
				}
			}
			Assert.True(next.ContainsKey(position), "No way to " + goal);
			while (position != goal)
			{
				Int2 cell = next[position];
				if (Tile.GetColliders(cell) != 0)
				{
					Use(game, piece => piece is Door && piece.mapPosition.SquareDistanceTo(cell) <= 1);
				}
				Step(game, cell - position);
			}
		}

		private static Plunder Content(Stash stash)
		{
			return (Plunder)typeof(Stash).GetField("m_plunder", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(stash);
		}

		private static Drop DropOf(string variant)
		{
			return (Drop)Piece.shownPieces.Find(piece => piece is Drop && ((Drop)piece).plunder != null && ((Drop)piece).plunder.name == variant);
		}

		/// <summary>Opens a stash from a free cell beside it.</summary>
		private static void Open(Game game, Stash stash)
		{
			Int2 side = Array.Find(new Int2[] { Int2.UP, Int2.DOWN, Int2.LEFT, Int2.RIGHT }, dir => Tile.GetColliders(stash.mapPosition + dir) == 0);
			WalkTo(game, stash.mapPosition + side);
			Use(game, piece => piece == stash);
		}

		/// <summary>Opens the stash that holds the plunder and steps on what drops.</summary>
		private static void Loot(Game game, string variant)
		{
			Open(game, Stash.stashes.Find(stash => Content(stash) != null && Content(stash).name == variant));
			WalkTo(game, DropOf(variant).mapPosition);
		}

		/// <summary>Save and exit, to the result scene.</summary>
		private static void SaveAndExit(Game game)
		{
			game.Do("GameScene.ButtonExit");
			Assert.Contains("m_headingText: Save Progress", game.Show());
			game.Do("m_exitPopup.ButtonOptionOne");
			game.RunUntilScene("Result");
		}

		private static string Sprite(string image)
		{
			return Engine.FindAll<Image>().Find(i => i.name == image).sprite.name;
		}

		[Fact]
		public void TheActionBesideAClosedDoorOpensItAndTheWayIsFree()
		{
			using Game game = new Game();
			Enter(game, "Academy1");
			Step(game, Int2.RIGHT);
			Step(game, Int2.RIGHT);
			Assert.Contains("m_targetName: Door", game.Show());

			game.Do("ActionModel.ButtonPerformAction");
			Assert.Equal(0, Tile.GetColliders(new Int2(8, 12)));
			game.Do("DirR.DownEvent");
			game.Frames(240);
			Assert.Equal(new Int2(15, 12), position);

			// Released as the level is torn down, the closed double door frees its three cells.
			Assert.NotEqual(0, Tile.GetColliders(new Int2(11, 8)) & Tile.GetColliders(new Int2(13, 8)));
			Door.DestroyInstances();
			Assert.Equal(0, Tile.GetColliders(new Int2(11, 8)) | Tile.GetColliders(new Int2(12, 8)) | Tile.GetColliders(new Int2(13, 8)));
			Assert.Empty(game.errors);
		}

		[Fact]
		public void TheActionBesideAStashOpensItOnceAndDropsItsPlunder()
		{
			using Game game = new Game();
			Enter(game, "Academy1");
			Stash stash = Stash.stashes.Find(s => Content(s) != null && Content(s).name == "Key");
			Open(game, stash);

			TileMap.Cell[] cells = new TileMap.Cell[6];
			Tile.GetMapCells(stash.mapPosition.x, stash.mapPosition.y, ref cells);
			Assert.Equal(2u, cells[GameScene.FURNITURE_DEPTH].tile);
			Assert.DoesNotContain(stash, Stash.stashes);
			Assert.Equal(stash.mapPosition + Int2.DOWN, DropOf("Key").mapPosition);
			Assert.NotEqual(stash, Target());
			Assert.Equal(6, Stash.stashes.Count);
			Assert.Empty(game.errors);
		}

		/// <summary>Treasure goes to the purse, an item to its slot, a duplicate to gold, a potion to the
		/// potion's uses; a find with a folio key enters the folio, which leaving writes.</summary>
		[Theory]
		[InlineData("Academy1", "GoldPouch", "variant=\"TreasureEmpty\" degrade=\"0\" uses=\"0\" silver=\"50\" gold=\"20\"", "<plunders />")]
		[InlineData("Academy3", "LeatherCap", "type=\"Helmet\" variant=\"LeatherCap\"", "key=\"HelmetData:LeatherCap\"")]
		[InlineData("Academy5", "LeatherArmor", "silver=\"0\" gold=\"12\" ruby=\"0\" /><plunder version=\"1\" type=\"Armor\" variant=\"LeatherArmor\" degrade=\"0\" uses=\"0\" silver=\"0\" gold=\"0\" ruby=\"0\" /><plunder version=\"1\" type=\"Primary\"", "key=\"ArmorData:LeatherArmor\"")]
		[InlineData("Academy2", "HealingPotion", "variant=\"PotionEmpty\" degrade=\"0\" uses=\"5\"", "<plunders />")]
		public void SteppingOnPlunderPicksItUpAndLeavingWithTheKeySavesIt(string dungeon, string variant, string saved, string folio)
		{
			using Game game = new Game();
			Enter(game, dungeon);
			Loot(game, variant);
			Loot(game, "Key");
			SaveAndExit(game);

			Assert.Contains(saved, Regex.Replace(game.SaveFile("Fighter.txt"), ">\\s+<", "><"));
			Assert.Contains(folio, game.SaveFile("folio.txt"));
			Assert.Empty(game.errors);
		}

		private static string Trait(string label, int value)
		{
			return "m_labelText: " + label + "\n  m_valueText: " + value + "\n";
		}

		[Fact]
		public void EquippingAnotherItemInTheSummaryChangesTheStatsAndTheSaveKeepsIt()
		{
			using Game game = new Game();
			Enter(game, "Academy1", Saves.START + Saves.Plunder("Primary", "Spear"));
			game.Do("GameScene.ButtonShowSummary");
			Assert.Contains(Trait("Defense", 12), game.Show());
			Assert.Contains(Trait("Combat", 10), game.Show());

			game.Do("m_rightHand.OnButton");
			Assert.Contains("m_headingText: Equip Item", game.Show());
			game.Do("m_slotModels[1].OnButton");
			game.Do("ChooserModel.ButtonChoiceAccepted");
			Assert.Contains(Trait("Defense", 12), game.Show());
			Assert.Contains(Trait("Combat", 11), game.Show());
			Assert.Equal("Spear", Engine.FindAll<SpriteRenderer>().Find(r => r.name == "m_weaponHoldAboveRight").sprite.name);

			game.Do("m_headingModel.ButtonExit");
			Loot(game, "Key");
			SaveAndExit(game);
			Assert.Matches("variant=\"Spear\"[^$]*variant=\"ShortSword\"", game.SaveFile("Fighter.txt"));
			Assert.Empty(game.errors);
		}

		[Fact]
		public void AFifthItemOfASlotIsKeptOnlyByDestroyingOneForGold()
		{
			using Game game = new Game();
			Enter(game, "Academy7", Saves.START + Saves.Plunder("Primary", "Dagger") + Saves.Plunder("Primary", "Staff") + Saves.Plunder("Primary", "Mace"));
			Loot(game, "Spear");
			Assert.Contains("m_headingText: Sell One Item", game.Show());

			// The sword in hand is given up, so the spear takes its place and its stats.
			game.Do("m_slotModels[0].OnButton");
			game.Do("ChooserModel.ButtonChoiceAccepted");
			Assert.Contains("destroy Short Sword in exchange for gold?", game.Show());
			game.Do("m_convertPopup.ButtonOptionOne");
			Inventory inventory = GameScene.instance.player.inventory;
			Assert.Equal(new[] { "Spear", "Dagger", "Staff", "Mace" }, inventory.GetSlotChoices(SlotData.Kind.PRIMARY).ConvertAll(p => p.name));
			Assert.Equal(1, inventory.attributes.GetTrait(TraitInfo.Kind.COMBAT));
			Assert.Equal(10, inventory.treasure.gold);
			Assert.Empty(game.errors);
		}

		[Fact]
		public void WithoutTheKeyOnlyAbandoningIsOfferedAndItSavesNothingOfTheRun()
		{
			using Game game = new Game();
			Enter(game, "Academy1");
			string before = game.SaveFile("Fighter.txt");
			Loot(game, "GoldPouch");
			game.Do("GameScene.ButtonExit");
			Assert.Contains("m_headingText: Abandon Dungeon", game.Show());

			game.Do("m_exitPopup.ButtonOptionOne");
			game.RunUntilScene("AcademyMap");
			Assert.Equal(before, game.SaveFile("Fighter.txt"));
			Assert.Empty(game.errors);
		}

		/// <summary>A star for leaving with the key, one for no monster left (they were taken away), one for
		/// no stash left; academy stars go to their lesson's slot, and stars never go down.</summary>
		[Theory]
		[InlineData("Academy1", Saves.NONE, false, "I0=\"2\" I1=\"0\"")]
		[InlineData("Academy3", "1 1 3 0 0 0 0 0 0", false, "I2=\"3\"")]
		[InlineData("Academy1", Saves.NONE, true, "I0=\"3\" I1=\"0\"")]
		[InlineData("Crypt", Saves.ALL, false, "<dungeon version=\"1\" location=\"Crypt\" stars=\"2\" />")]
		public void LeavingWithTheKeySavesTheStarsAndTheResultShowsThemBeforeTheMap(string dungeon, string stars, bool openAll, string saved)
		{
			using Game game = new Game();
			Enter(game, dungeon, null, stars);
			if (openAll)
			{
				foreach (Stash stash in new List<Stash>(Stash.stashes))
				{
					if (Content(stash) == null || Content(stash).name != "Key")
					{
						Open(game, stash);
					}
				}
			}
			Loot(game, "Key");
			game.Do("m_tutorialModel.ButtonHideOverlay");
			Assert.Equal(openAll, game.Show().Contains("m_headingText: Dungeon Complete!"));
			SaveAndExit(game);

			Assert.Contains(saved, game.SaveFile("Fighter.txt"));
			Assert.Contains("m_playerName: Hobart", game.Show());
			Assert.Equal("ResultStarOn", Sprite("m_dungeonImage"));
			Assert.Equal("ResultStarOn", Sprite("m_monsterImage"));
			Assert.Equal(openAll ? "ResultStarOn" : "ResultStarOff", Sprite("m_treasureImage"));
			game.Do("ResultScene.ButtonDone");
			game.RunUntilScene(dungeon == "Crypt" ? "WorldMap" : "AcademyMap");
			Assert.Empty(game.errors);
		}

		/// <summary>Every kind of plunder lies in a stash of some lesson, for the one vocation or the other.</summary>
		[Fact]
		public void EveryKindOfPlunderLiesInALessonsStash()
		{
			using Game game = new Game();
			game.Boot("Title");
			Master master = Master.instance;
			HashSet<string> kinds = new HashSet<string>();
			foreach (VocationData vocation in new[] { master.playerFighter, master.playerWizard })
			{
				for (int i = 1; i <= 9; i++)
				{
					// The title clears the current save each time it starts.
					master.CreateGameSave("Hero", 0, master.playerLineage, vocation, BipedModel.Sex.MALE, BipedModel.Hand.RIGHT, 0);
					GameScene.SetDungeon(Resources.Load("Dungeon/Dungeons/Academy" + i) as DungeonData);
					InterfaceStack.PushScene("Game");
					game.RunUntilScene("Game");
					game.RunUntil(() => GameScene.instance.player != null);
					Stash.stashes.FindAll(stash => Content(stash) != null).ForEach(stash => kinds.Add(Content(stash).GetType().Name));
					InterfaceStack.PopScene();
					game.RunUntilScene("Title");
				}
			}
			Assert.Equal(new SortedSet<string> { "Armor", "Boot", "Helmet", "Key", "Potion", "Primary", "Ring", "Scroll", "Secondary", "Shield",
				"SkillAspect", "SkillAssault", "SkillBoost", "Treasure" }, new SortedSet<string>(kinds));
			Assert.Empty(game.errors);
		}
	}
}
