/*
 * Saves writes a Fighter.txt from plunder entries, lesson stars, a diploma flag, the last map and
 * experience. Play then boots and presses play until the expected map loads. MapTests checks which
 * lesson or dungeon buttons push the Game scene, reading InterfaceStack's private next scene and
 * GameScene's private static dungeon, so the dungeon itself is never loaded. They also cover the
 * headings a refused visit shows, the star sprites, graduation, and the potion and gear warnings
 * set by PlayerPrefs lines.
 */
using System.IO;
using System.Reflection;
using QuareVia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Dungeon.Tests
{
	/// <summary>Saves written as a player's files are, and the way to a map from the title.</summary>
	internal static class Saves
	{
		/// <summary>
		/// Nine space-separated star counts, one for each lesson attribute I0 to I8.
		/// </summary>
		public const string NONE = "0 0 0 0 0 0 0 0 0";
		public const string ALL = "1 2 1 3 1 1 1 1 1";

		/// <summary>
		/// Silver and ruby are always written as 0; only gold is set.
		/// </summary>
		public static string Plunder(string type, string variant, int degrade = 0, int uses = 0, int gold = 0)
		{
			return "<plunder version=\"1\" type=\"" + type + "\" variant=\"" + variant + "\" degrade=\"" + degrade + "\" uses=\"" + uses
				+ "\" silver=\"0\" gold=\"" + gold + "\" ruby=\"0\" />";
		}

		/// <summary>
		/// The short sword and leather armor the dungeon tests expect the player to wear.
		/// </summary>
		public static readonly string START = Plunder("Primary", "ShortSword") + Plunder("Armor", "LeatherArmor");

		public static void Fighter(Game game, string plunders, string stars = NONE, bool diploma = false, string lastMap = "WorldMap", int experience = 0)
		{
			// Stars "1 2 3" become I0="1" I1="2" I2="3"; a string with more or fewer counts writes
			// that many attributes.
			string academy = "";
			string[] star = stars.Split(' ');
			for (int i = 0; i < star.Length; i++)
			{
				academy += " I" + i + "=\"" + star[i] + "\"";
			}
			// Overwrites any Fighter.txt already in the folder; the diploma is written as True or
			// False.
			File.WriteAllText(Path.Combine(game.saveFolder, "Fighter.txt"),
				"<save version=\"1\"><player version=\"1\" name=\"Hobart\" lineage=\"Human\" sex=\"MALE\" hand=\"RIGHT\" vocation=\"Fighter\" experience=\""
				+ experience + "\"><plunders>" + plunders + "</plunders></player><academy diploma=\"" + (diploma ? "True" : "False") + "\"" + academy
				+ " /><dungeons lastMap=\"" + lastMap + "\" /></save>");
		}

		/// <summary>Boots and plays the fighter from the title, to the map that opens.</summary>
		public static void Play(Game game, string map)
		{
			game.Boot();
			game.Do("TitleScene.ButtonPlayFighter");
			game.RunUntilScene(map);
		}

		/// <summary>The scene the stack is on its way to (the map's pushes are checked without loading
		/// scenes other branches make).</summary>
		public static string NextScene()
		{
			// Null when nothing has been pushed, which the refused-visit test relies on.
			return (string)typeof(InterfaceStack).GetField("m_nextScene", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(InterfaceStack.instance);
		}
	}

	public class MapTests
	{
		private static DungeonData GameDungeon()
		{
			// Set when a map button chooses a dungeon, so the choice can be checked before the
			// Game scene loads.
			return (DungeonData)typeof(GameScene).GetField("s_dungeon", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		}

		private static bool ArrowEnabled(string navigate)
		{
			// First InputButton whose parent bears the arrow's name; whether it can be pressed is
			// read from its UI button.
			return Engine.FindAll<InputButton>().Find(b => b.transform.parent.name == navigate).uiButton.interactable;
		}

		[Fact]
		public void NewCharacterVisitSavesTheAcademyAsLastMapAndOpensTheFirstLesson()
		{
			using Game game = new Game();
			Saves.Fighter(game, Saves.START);
			Saves.Play(game, "AcademyMap");
			// The save named WorldMap by default, yet a fighter with no stars opens the academy,
			// and that visit rewrites lastMap.
			Assert.Contains("lastMap=\"AcademyMap\"", game.SaveFile("Fighter.txt"));
			Assert.False(ArrowEnabled("ToWorldMap"));

			game.Do("Academy1.OnButton");
			Assert.Equal("Game", Saves.NextScene());
			Assert.Equal("Academy1", GameDungeon().name);
			Assert.Empty(game.errors);
		}

		[Fact]
		public void EachLessonLightsOneStarForEachStarEarned()
		{
			using Game game = new Game();
			// Stars 1, 2 and 3 for the first three lessons, so the lit pattern reads "*-- **- ***
			// ".
			Saves.Fighter(game, Saves.START, "1 2 3 0 0 0 0 0 0", false, "AcademyMap");
			Saves.Play(game, "AcademyMap");
			string lit = "";
			foreach (string dungeon in new[] { "Academy1", "Academy2", "Academy3" })
			{
				DungeonView view = Engine.FindAll<DungeonView>().Find(v => v.name == dungeon);
				foreach (string star in new[] { "m_star1", "m_star2", "m_star3" })
				{
					Image image = (Image)typeof(DungeonView).GetField(star, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view);
					// A star counts as lit when its private image holds the map's on sprite.
					lit += image.sprite == Master.instance.mapStarOnSprite ? "*" : "-";
				}
				lit += " ";
			}
			Assert.Equal("*-- **- *** ", lit);
		}

		/// <summary>
		/// Lesson 1 has a star and lesson 2 is the first without one, so both open; lesson 3 shows
		/// Finish Lessons and pushes nothing.
		/// </summary>
		[Theory]
		[InlineData("1 0 0 0 0 0 0 0 0", "Academy1", null)]
		[InlineData("1 0 0 0 0 0 0 0 0", "Academy2", null)]
		[InlineData("1 0 0 0 0 0 0 0 0", "Academy3", "Finish Lessons")]
		public void BeforeGraduationOnlyStarredLessonsAndTheFirstStarlessOneOpen(string stars, string dungeon, string heading)
		{
			using Game game = new Game();
			Saves.Fighter(game, Saves.START, stars, false, "AcademyMap");
			Saves.Play(game, "AcademyMap");
			game.Do(dungeon + ".OnButton");
			if (heading == null)
			{
				Assert.Equal("Game", Saves.NextScene());
				Assert.Equal(dungeon, GameDungeon().name);
			}
			else
			{
				Assert.Contains("Heading: " + heading, game.Show());
				Assert.Null(Saves.NextScene());
			}
			Assert.Empty(game.errors);
		}

		/// <summary>
		/// With 0 experience the Crypt asks for level 3, with 5250 it opens, and an academy lesson
		/// still opens at 0 experience.
		/// </summary>
		[Theory]
		[InlineData(0, "Crypt", "Need Level", "reach level 3 ")]
		[InlineData(5250, "Crypt", null, null)]
		[InlineData(0, "Academy9", null, null)]
		public void AfterGraduationADungeonAboveThePlayersLevelSaysNeedLevel(int experience, string dungeon, string heading, string message)
		{
			using Game game = new Game();
			// lastMap matches the map that holds the dungeon's button, because Play waits for that
			// map to load.
			Saves.Fighter(game, Saves.START, Saves.ALL, true, dungeon.StartsWith("Academy") ? "AcademyMap" : "WorldMap", experience);
			Saves.Play(game, dungeon.StartsWith("Academy") ? "AcademyMap" : "WorldMap");
			game.Do(dungeon + ".OnButton");
			if (heading == null)
			{
				Assert.Equal(dungeon, GameDungeon().name);
			}
			else
			{
				Assert.Contains("Heading: " + heading, game.Show());
				Assert.Contains(message, game.Show());
			}
			Assert.Empty(game.errors);
		}

		[Fact]
		public void TheVisitThatCompletesTheAcademyGraduatesOnceAndOpensTheWorldMap()
		{
			using Game game = new Game();
			// All stars but no diploma, so this visit graduates and writes the diploma at once.
			Saves.Fighter(game, Saves.START, Saves.ALL, false, "AcademyMap");
			Saves.Play(game, "AcademyMap");
			Assert.Contains("Heading: Graduation!", game.Show());
			Assert.Contains("diploma=\"True\"", game.SaveFile("Fighter.txt"));
			Assert.True(ArrowEnabled("ToWorldMap"));

			game.Do("Graduation.ButtonOptionOne");
			game.Do("ToWorldMap.OnButton");
			game.RunUntilScene("WorldMap");
			Assert.Contains("lastMap=\"WorldMap\"", game.SaveFile("Fighter.txt"));
			// Going back after the world map shows no second graduation, since the diploma is
			// already saved.
			game.Do("ToAcademy.OnButton");
			game.RunUntilScene("AcademyMap");
			Assert.DoesNotContain("Graduation!", game.Show());
			Assert.Empty(game.errors);
		}

		/// <summary>
		/// Each row sets one limit: 4 potions under a limit of 5, degrade 11 under a repair setting
		/// of 50, and 0 potions with 10 gold.
		/// </summary>
		[Theory]
		[InlineData("WarningPotion\t5", 4, 0, 0, "minimum potion limit")]
		[InlineData("WarningRepair\t50", 5, 11, 0, "maximum degradation limit")]
		[InlineData("WarningPotion\t0", 0, 0, 10, "zero potions")]
		public void LowPotionsOrWornGearWarnOnceAVisitAndLeadToTheStore(string setting, int potions, int degrade, int gold, string warning)
		{
			using Game game = new Game();
			// Tab-separated key and value, the same form the settings test finds in
			// PlayerPrefs.txt, written before boot.
			File.WriteAllText(Path.Combine(game.saveFolder, "PlayerPrefs.txt"), setting + "\n");
			Saves.Fighter(game, Saves.Plunder("Potion", "PotionEmpty", 0, potions) + Saves.Plunder("Primary", "ShortSword", degrade)
				+ Saves.Plunder("Treasure", "TreasureEmpty", 0, 0, gold), Saves.ALL, true);
			Saves.Play(game, "WorldMap");
			Assert.Contains("Heading: Warning!", game.Show());
			Assert.Contains(warning, game.Show());

			game.Do("Warning.ButtonOptionOne");
			game.RunUntilScene("Store");
			game.Do("Exit.ButtonExit");
			game.RunUntilScene("WorldMap");
			// Coming back from the store in the same visit shows no second warning.
			Assert.DoesNotContain("Warning!", game.Show());
			Assert.Empty(game.errors);
		}

		[Fact]
		public void EnoughPotionsAndSoundGearGiveNoWarning()
		{
			using Game game = new Game();
			// Against the first test's rows: 5 potions at a limit of 5 and degrade 10 under a
			// setting of 50 raise no warning.
			File.WriteAllText(Path.Combine(game.saveFolder, "PlayerPrefs.txt"), "WarningPotion\t5\nWarningRepair\t50\n");
			Saves.Fighter(game, Saves.Plunder("Potion", "PotionEmpty", 0, 5) + Saves.Plunder("Primary", "ShortSword", 10), Saves.ALL, true);
			Saves.Play(game, "WorldMap");
			Assert.DoesNotContain("Warning!", game.Show());
			Assert.Empty(game.errors);
		}
	}
}
