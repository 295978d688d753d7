/*
 * Tests the tutorial popups. The new-character tutorial shows on a first start and not again. The
 * popup and overlay hide buttons advance or end a tutorial. A scene change or a newly started
 * tutorial stops the running one. Every tutorial name found in scene data or listed in code starts
 * and shows text. Later Game instances reuse the first one's save folder and so act as restarts.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using QuareVia;
using UnityEngine;
using Xunit;

namespace Dungeon.Tests
{
	public class TutorialTests
	{
		private const string NEW_CHARACTER = "m_tutorialText: Welcome to the Academy!";

		[Fact]
		public void TheNewCharacterTutorialShowsOnTheFirstStartOnlyUntilReset()
		{
			using Game game = new Game();
			game.Boot();
			Assert.Contains(NEW_CHARACTER, game.Show());
			game.Do("m_tutorialModel.ButtonHidePopup");
			// One frame lets the hide take effect before the in-progress flag is read.
			game.Frames(1);
			Assert.False(InterfaceStack.tutorialInProgress);

			using Game second = new Game(game.saveFolder);
			second.Boot();
			// The record from the first start is on disk, so no tutorial text shows.
			Assert.DoesNotContain("m_tutorialText", second.Show());
			CharacterTests.CreateCharacter(second);
			second.Do("SettingsModel.ButtonSettings");
			second.RunUntilScene("Setting");
			second.Do("ButtonTutorial");
			// Option one is the choice that clears the tutorial record, as the settings tests
			// check.
			second.Do("m_confirmPopup.ButtonOptionOne");
			second.Do("Exit.ButtonExit");
			second.RunUntilScene("AcademyMap");

			// With no character saved again, the start is a first start.
			File.Delete(Path.Combine(game.saveFolder, "Fighter.txt"));
			using Game third = new Game(game.saveFolder);
			third.Boot();
			Assert.Contains(NEW_CHARACTER, third.Show());
		}

		/// <summary>
		/// The popup button turns to the next page, which needs a second press to end; the overlay
		/// button ends the tutorial at once.
		/// </summary>
		[Theory]
		[InlineData("m_tutorialModel.ButtonHidePopup", "m_tutorialText: Tap Create when all are chosen.")]
		[InlineData("m_tutorialModel.ButtonHideOverlay", null)]
		public void HidingThePopupMovesOnAndHidingTheOverlayEnds(string button, string nextPage)
		{
			using Game game = new Game();
			game.Boot();
			game.Do("ButtonNewCharacter");
			game.RunUntilScene("Character");
			Assert.Contains("m_tutorialText: Pick a vocation", game.Show());
			game.Do(button);
			if (nextPage != null)
			{
				Assert.Contains(nextPage, game.Show());
				Assert.True(InterfaceStack.tutorialInProgress);
				game.Do(button);
			}
			game.Frames(1);
			Assert.DoesNotContain("m_tutorialText", game.Show());
			Assert.False(InterfaceStack.tutorialInProgress);
			Assert.Empty(game.errors);
		}

		[Fact]
		public void ASceneChangeStopsARunningTutorial()
		{
			using Game game = new Game();
			game.Boot();
			Assert.True(InterfaceStack.tutorialInProgress);
			game.Do("ButtonPlunderFolio");
			game.RunUntilScene("PlunderFolio");
			Assert.False(InterfaceStack.tutorialInProgress);
			// The stop is logged, and the tutorial text is gone from the new scene.
			Assert.Contains("Interface tutorial stopped", game.logs);
			Assert.DoesNotContain("m_tutorialText", game.Show());
		}

		[Fact]
		public void ATutorialStartedOverARunningOneReplacesItsText()
		{
			using Game game = new Game();
			game.Boot();
			Assert.Contains(NEW_CHARACTER, game.Show());
			// Starting over a running tutorial still returns true, replaces its text and logs the
			// interruption.
			Assert.True(TutorialDataModel.StartTutorial("RateUs"));
			Assert.Contains("m_tutorialText: You graduated from the Academy!", game.Show());
			Assert.Contains("TutorialModel interrupting tutorial: NewCharacter", game.logs);
			Assert.Empty(game.errors);
		}

		/// <summary>The string values of every scene's fields named m_...Tutorial, at any depth.</summary>
		private static void SceneTutorialNames(JsonElement json, HashSet<string> names)
		{
			// Walks the parsed scene depth first through every object value and array item. A
			// matching property is collected and then walked too, which adds nothing for a string.
			if (json.ValueKind == JsonValueKind.Object)
			{
				foreach (JsonProperty property in json.EnumerateObject())
				{
					// Only string values count, so a field of that name holding an object or null
					// adds no name.
					if (property.Name.StartsWith("m_") && property.Name.EndsWith("Tutorial") && property.Value.ValueKind == JsonValueKind.String)
					{
						names.Add(property.Value.GetString());
					}
					SceneTutorialNames(property.Value, names);
				}
			}
			else if (json.ValueKind == JsonValueKind.Array)
			{
				foreach (JsonElement item in json.EnumerateArray())
				{
					SceneTutorialNames(item, names);
				}
			}
		}

		[Fact]
		public void EveryTutorialTheScenesAndTheCodeNameStartsWithItsText()
		{
			using Game game = new Game();
			game.Boot();
			// The two the level-up popup names in code.
			HashSet<string> names = new HashSet<string> { "ShowWeakSkills", "ShowStrongSkills" };
			// Every .json file in the data folder's Scenes directory is scanned.
			foreach (string scene in Directory.GetFiles(Path.Combine(Engine.dataPath, "Scenes"), "*.json"))
			{
				SceneTutorialNames(JsonDocument.Parse(File.ReadAllText(scene)).RootElement, names);
			}
			// With fewer than eight names the test fails, as when no scene files are read.
			Assert.True(names.Count >= 8);
			foreach (string name in names)
			{
				// Each name is started and then ended by the overlay button before the next one,
				// so each check sees only its own text.
				Assert.True(TutorialDataModel.StartTutorial(name), name);
				Assert.Contains("m_tutorialText: ", game.Show());
				game.Do("m_tutorialModel.ButtonHideOverlay");
			}
			Assert.Empty(game.errors);
		}
	}
}
