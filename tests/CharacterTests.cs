/*
 * Drives character creation through the test Game: Do sends a command by name, and Frames or
 * RunUntilScene advance the game until the effect shows. ChooseCharacter takes a booted game from
 * Title to the Character scene with vocation, sex and hand picked, and CreateCharacter goes on to
 * name and create. Results are checked in the save files of the game's save folder, read as text
 * or parsed by GameSave, and in what Show prints.
 */
using System.IO;
using System.Xml;
using QuareVia;
using UnityEngine;
using Xunit;

namespace Dungeon.Tests
{
	public class CharacterTests
	{
		/// <summary>From Title, a new character made on the Character scene, until the academy map is loaded.</summary>
		internal static void CreateCharacter(Game game, string vocation = "Fighter", string name = "Hobart")
		{
			ChooseCharacter(game, vocation, "Male", "Right");
			game.Do("OnNameUpdate \"" + name + "\"");
			game.Do("ButtonCreate");
			// Waits for the academy map, which the blank-name test shows does not load while
			// Create is refused.
			game.RunUntilScene("AcademyMap");
		}

		/// <summary>From Title to the Character scene, with vocation, sex and hand chosen.</summary>
		private static void ChooseCharacter(Game game, string vocation, string sex, string hand)
		{
			game.Do("ButtonNewCharacter");
			game.RunUntilScene("Character");
			game.Do("Button" + vocation);
			game.Do("Button" + sex);
			game.Do("Button" + hand);
		}

		private static GameSave ReadSave(Game game, string vocation)
		{
			XmlDocument doc = new XmlDocument();
			// Each vocation has its own save file named after it, such as Fighter.txt, in the
			// game's save folder.
			doc.LoadXml(game.SaveFile(vocation + ".txt"));
			return GameSave.ParseXml(doc.DocumentElement);
		}

		private static bool CreateAvailable(Game game)
		{
			return Engine.FindAll<InputButton>().Find(b => b.name == "m_buttonCreate").uiButton.interactable;
		}

		[Fact]
		public void CreatingACharacterWritesItsSaveAndLoadsTheAcademyMap()
		{
			using Game game = new Game();
			game.Boot();
			ChooseCharacter(game, "Wizard", "Female", "Left");
			game.Do("OnNameUpdate \"  Ada  \"");
			game.Do("ButtonCreate");
			game.RunUntilScene("AcademyMap");

			string save = game.SaveFile("Wizard.txt");
			// The padded name is saved trimmed as Ada, with sex and hand in capitals and no
			// experience yet.
			Assert.Contains("name=\"Ada\" lineage=\"Human\" sex=\"FEMALE\" hand=\"LEFT\" vocation=\"Wizard\" experience=\"0\"", save);
			Assert.Contains("variant=\"Staff\"", save);
			Assert.Contains("variant=\"FireScroll\"", save);
			Assert.Contains("Player: Ada", game.Show());
			Assert.Empty(game.errors);
		}

		[Theory]
		[InlineData("")]
		[InlineData("   ")]
		public void ABlankNameLeavesCreateUnavailable(string name)
		{
			using Game game = new Game();
			game.Boot();
			ChooseCharacter(game, "Fighter", "Male", "Right");
			game.Do("OnNameUpdate \"Hobart\"");
			// Create is confirmed available first, so the later check proves the blank name turns
			// it off again.
			Assert.True(CreateAvailable(game));

			game.Do("OnNameUpdate \"" + name + "\"");
			game.Do("ButtonCreate");
			// Sixty frames give a scene change that must not happen time to show.
			game.Frames(60);
			Assert.False(CreateAvailable(game));
			Assert.Equal("Character", game.scene);
			Assert.False(File.Exists(Path.Combine(game.saveFolder, "Fighter.txt")));
		}

		[Theory]
		[InlineData("m_overwritePopup.ButtonOptionOne", "Ada", "AcademyMap")]
		[InlineData("m_overwritePopup.ButtonOptionTwo", "Hobart", "Character")]
		[InlineData("m_headingModel.ButtonExit", "Hobart", "Character")]
		public void AnExistingSaveIsReplacedOnlyByTheOverwriteOption(string option, string savedName, string scene)
		{
			using Game first = new Game();
			first.Boot();
			// Hobart's Fighter save stays in first's folder, which the second game then opens, so
			// the new Fighter collides with it.
			CreateCharacter(first);

			using Game game = new Game(first.saveFolder);
			game.Boot();
			ChooseCharacter(game, "Fighter", "Female", "Left");
			game.Do("OnNameUpdate Ada");
			game.Do("ButtonCreate");
			Assert.Contains("m_detailText: Do you wish to restart your saved Fighter progress with a new character?", game.Show());
			Assert.Contains("m_tutorialText: A hero of this vocation already exists.", game.Show());
			// Showing the popup alone leaves the old save untouched.
			Assert.Contains("name=\"Hobart\"", game.SaveFile("Fighter.txt"));

			// Option one overwrites the save with Ada and moves on to the map, while option two or
			// the exit keeps Hobart and stays on the Character scene.
			game.Do(option);
			game.Frames(60);
			Assert.Equal(scene, game.scene);
			Assert.Contains("name=\"" + savedName + "\"", game.SaveFile("Fighter.txt"));
		}

		[Theory]
		[InlineData(1f, 1, 100, false, 5)]
		[InlineData(7.6f, 7, 2300, true, 9)]
		public void DebugCreateMakesACharacterOfTheChosenLevel(float slider, int level, int gold, bool graduated, int stars)
		{
			using Game game = new Game();
			game.Boot();
			ChooseCharacter(game, "Fighter", "Male", "Right");
			game.Do("OnNameUpdate Hobart");
			// The slider moves, then tells its handler, as a drag does.
			game.Do("m_debugLevelSlider.set_value " + slider);
			game.Do("DebugSliderLevel " + slider);
			// The display drops the fraction: a slider value of 7.6 shows level 7, and 1.0 shows
			// level 1.
			Assert.Contains("m_debugLevelDisplay: " + level, game.Show());
			game.Do("DebugCreateLevel");

			GameSave save = ReadSave(game, "Fighter");
			Assert.Equal(level, save.player.CalculateLevel());
			Assert.Contains("gold=\"" + gold + "\"", game.SaveFile("Fighter.txt"));
			Assert.Equal(graduated, save.graduated);
			// Stars are the academy entries equal to 1: five at level 1, and nine at level 7,
			// which also graduates.
			Assert.Equal(stars, System.Array.FindAll(save.academy, s => s == 1).Length);
			Assert.Empty(game.errors);
		}
	}
}
