/*
 * Drives the settings scene through the test harness. A fresh fighter is created, settings are
 * opened, and sliders are set by command. The effects are checked on screen, on the audio buses
 * and playlists, and in the preferences file written on leaving. A second Game on the same save
 * folder checks that the values are read back at the next start. Other tests cover clamping,
 * delayed sound previews, the tutorial reset prompt and the credits round trip.
 */
using System.IO;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Dungeon.Tests
{
	public class SettingTests
	{
		/// <summary>A new fighter's academy map, then its settings.</summary>
		internal static void OpenSettings(Game game)
		{
			// Booting and creating a character reaches the academy map, which has the settings
			// button.
			game.Boot();
			CharacterTests.CreateCharacter(game);
			game.Do("SettingsModel.ButtonSettings");
			game.RunUntilScene("Setting");
		}

		[Fact]
		public void SettingsAreShownKeptOnLeavingAndReadAgainAtTheNextStart()
		{
			using Game game = new Game();
			OpenSettings(game);
			Assert.Contains("m_potionDisplay: OFF", game.Show());
			game.Do("SliderPotion 5");
			game.Do("SliderRepair 7");
			game.Do("SliderUi 0.5");
			game.Do("SliderSound 0.8");
			game.Do("SliderAmbient 0.4");
			game.Do("SliderCombat 0.2");
			game.Do("SliderMusic 0");
			Assert.Contains("m_potionDisplay: 5", game.Show());
			// Repair reads five percent a step: 7 shows 35%, and the clamp test's 12 shows the 50%
			// top.
			Assert.Contains("m_repairDisplay: 35%", game.Show());
			// The UI slider at 0.5 gives a bus volume of 0.0625, which is 0.5 to the fourth power.
			Assert.Equal(0.0625f, MasterAudio.GetBusVolume("UI"));
			Assert.Equal(0f, MasterAudio.GetPlaylistVolume("MusicController"));
			// Nothing is written while the scene is open; the file appears only after the exit
			// below.
			Assert.False(File.Exists(Path.Combine(game.saveFolder, "PlayerPrefs.txt")));
			game.Do("Exit.ButtonExit");
			game.RunUntilScene("AcademyMap");
			Assert.Contains("VolumeSound\t0.8", game.SaveFile("PlayerPrefs.txt"));

			using Game next = new Game(game.saveFolder);
			next.Boot();
			Assert.Equal(0.0625f, MasterAudio.GetBusVolume("UI"));
			// The ambient slider was 0.4, and the playlist gets its fourth power, about 0.0256.
			Assert.Equal(0.4f * 0.4f * 0.4f * 0.4f, MasterAudio.GetPlaylistVolume("AmbientController"));
			next.Do("ButtonPlayFighter");
			next.RunUntilScene("AcademyMap");
			next.Do("SettingsModel.ButtonSettings");
			next.RunUntilScene("Setting");
			Assert.Contains("m_potionDisplay: 5", next.Show());
			Assert.Contains("m_repairDisplay: 35%", next.Show());
			// The slider keeps the raw 0.2 and not the curved volume.
			Assert.Equal(0.2f, Engine.FindAll<Slider>().Find(s => s.name == "m_combatSlider").value);
			Assert.Empty(next.errors);
		}
	
		/// <summary>
		/// Potion tops out at 16 and shows OFF at zero, repair at 50%, and music at 1. The music
		/// slider has no display line, so its row only checks that the scene is still Setting.
		/// </summary>
		[Theory]
		[InlineData("SliderPotion 20", "m_potionDisplay: 16", "WarningPotion\t16")]
		[InlineData("SliderPotion 0", "m_potionDisplay: OFF", "WarningPotion\t0")]
		[InlineData("SliderRepair 12", "m_repairDisplay: 50%", "WarningRepair\t50")]
		[InlineData("SliderMusic 1.5", "Scene: Setting", "VolumeMusic\t1")]
		public void SliderValuesAreClamped(string slider, string shown, string kept)
		{
			using Game game = new Game();
			OpenSettings(game);
			game.Do(slider);
			Assert.Contains(shown, game.Show());
			game.Do("Exit.ButtonExit");
			game.RunUntilScene("AcademyMap");
			Assert.Contains(kept, game.SaveFile("PlayerPrefs.txt"));
		}

		[Theory]
		[InlineData("SliderUi 0.5", "UiButton", null, null)]
		[InlineData("SliderSound 0.5", "UiClick", null, null)]
		[InlineData("SliderAmbient 0.5", null, "AmbientController", "Ambient")]
		[InlineData("SliderCombat 0.5", null, "CombatController", "Combat")]
		[InlineData("SliderMusic 0.5", null, "MusicController", "Title")]
		public void ASliderPreviewsItsSoundAfterAMomentAndMusicForTenSeconds(string slider, string sound, string controller, string playlist)
		{
			using Game game = new Game();
			OpenSettings(game);
			game.Do(slider);
			// No sound plays at the moment of the change.
			Assert.Empty(MasterAudio.playedSounds);
			// The preview comes after this 0.2 second wait.
			game.Do("wait 0.2");
			if (sound != null)
			{
				Assert.Equal(new[] { sound }, MasterAudio.playedSounds);
			}
			else
			{
				Assert.Equal(playlist, MasterAudio.GetPlaylist(controller));
				// After ten seconds the music preview ends and the controller has no playlist.
				game.Do("wait 10");
				Assert.Null(MasterAudio.GetPlaylist(controller));
			}
		}

		[Theory]
		[InlineData("m_confirmPopup.ButtonOptionOne", false)]
		[InlineData("m_confirmPopup.ButtonOptionTwo", true)]
		public void ResetTutorialsAsksAndOnlyTheEnableOptionClearsTheRecord(string option, bool kept)
		{
			using Game game = new Game();
			OpenSettings(game);
			string record = Path.Combine(game.saveFolder, "tutorial.txt");
			// The record already exists here, and in the kept case NewCharacter stays marked as
			// done.
			Assert.True(File.Exists(record));
			game.Do("ButtonTutorial");
			Assert.Contains("m_detailText: Do you wish for all completed tutorials to be enabled again?", game.Show());
			game.Do(option);
			Assert.DoesNotContain("m_detailText", game.Show());
			// Option one removes the record file and the completed flag; option two keeps both.
			Assert.Equal(kept, File.Exists(record));
			Assert.Equal(kept, QuareVia.TutorialSave.CheckCompleted("NewCharacter"));
		}

		[Fact]
		public void CreditsPlayAndReturnToSettingsByExit()
		{
			using Game game = new Game();
			OpenSettings(game);
			game.Do("ButtonCredit");
			game.RunUntilScene("Credit");
			// The credits bring their own playlist, and returning to settings leaves none playing.
			Assert.Equal("Credit", MasterAudio.GetPlaylist("MusicController"));
			Assert.Contains("Thank you for playing.", game.Show());
			game.Do("CreditScene.ButtonExit");
			game.RunUntilScene("Setting");
			Assert.Null(MasterAudio.GetPlaylist("MusicController"));
			Assert.Empty(game.errors);
		}
	}
}
