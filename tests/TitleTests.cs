/*
 * Tests the title screen: continuing a saved character on its last map, and pressing play with no
 * save. It also tests renaming with trimming and the refusal of blanks, the two outside links, and
 * quitting by the back button. Most tests start from a save folder left by an earlier run that
 * created a fighter.
 */
using DarkTonic.MasterAudio;
using QuareVia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Dungeon.Tests
{
	public class TitleTests
	{
		/// <summary>A run on the save folder of an earlier run that made a fighter named Hobart.</summary>
		private static Game WithFighter()
		{
			// The first Game is disposed before the second opens on its folder, so the second
			// reads the save from disk as a fresh start would.
			string folder;
			using (Game first = new Game())
			{
				first.Boot();
				CharacterTests.CreateCharacter(first);
				folder = first.saveFolder;
			}
			Game game = new Game(folder);
			game.Boot();
			return game;
		}

		[Fact]
		public void PlayContinuesTheSavedCharacterOnItsLastMap()
		{
			using Game game = WithFighter();
			Assert.Contains("m_nameFighter: Hobart", game.Show());
			game.Do("ButtonPlayFighter");
			game.RunUntilScene("AcademyMap");
			Assert.Equal("Hobart", Master.instance.gameSave.player.playerName);
			Assert.Contains("Player: Hobart", game.Show());
			Assert.Empty(game.errors);
		}

		[Fact]
		public void PlayWithoutASaveDoesNothing()
		{
			using Game game = new Game();
			game.Boot();
			game.Do("ButtonPlayWizard");
			game.Frames(60);
			Assert.Equal("Title", game.scene);
			Assert.Null(Master.instance.gameSave);
			// With no wizard saved, the press logs this one error and stays on the title, so the
			// test expects it instead of none.
			Assert.Equal(new[] { "Set save vocation empty: Wizard" }, game.errors);
		}

		[Fact]
		public void RenameRewritesTheSaveWithTheTrimmedName()
		{
			using Game game = WithFighter();
			// Leading and trailing spaces are trimmed, and the inner spaces are kept.
			game.Do("OnRenameFighter \"  Hobart the Bold \"");
			Assert.Contains("name=\"Hobart the Bold\"", game.SaveFile("Fighter.txt"));
		}

		[Fact]
		public void ABlankRenameIsRefusedAndTheFieldShowsTheOldName()
		{
			using Game game = WithFighter();
			// The player empties the field and leaves it.
			Engine.FindAll<InputField>().Find(f => f.name == "m_nameFighter").text = "  ";
			// A blank name leaves the save as it was, and the field is set back to the old name.
			game.Do("OnRenameFighter \"  \"");
			Assert.Contains("m_nameFighter: Hobart", game.Show());
			Assert.Contains("name=\"Hobart\"", game.SaveFile("Fighter.txt"));
		}

		[Theory]
		[InlineData("ButtonRateApp", "OpenURL market://details?id=com.renvalorgames.academy")]
		[InlineData("ButtonRenvaLor", "OpenURL http://renvalorgames.com")]
		public void LinksOpenTheirAddresses(string button, string log)
		{
			using Game game = new Game();
			game.Boot();
			game.Do(button);
			// The opened address is read from the last log line.
			Assert.Equal(log, game.logs[game.logs.Count - 1]);
		}

		[Fact]
		public void BackFromTitleStopsTheAudioAndQuits()
		{
			using Game game = new Game();
			game.Boot();
			Assert.Equal("Title", MasterAudio.GetPlaylist(Master.instance.musicController));
			game.Do("Exit.ButtonExit");
			// The quit request can take frames to arrive, so the run goes on until the engine
			// flags it.
			game.RunUntil(() => Engine.quitRequested);
			Assert.Contains("Interface app quit", game.logs);
			Assert.Null(MasterAudio.GetPlaylist(Master.instance.musicController));
		}
	}
}
