// Stand-in for DarkTonic's MasterAudio package, which no registry serves: it keeps the volumes and the
// playing playlists that the game sets, logs each sound it is asked to play, and makes no sound.
using System;
using System.Collections.Generic;

namespace DarkTonic.MasterAudio
{
	public class PlaySoundResult
	{
		public bool SoundPlayed { get; set; }
	}

	public static class MasterAudio
	{
		private static readonly Dictionary<string, float> s_busVolumes = new Dictionary<string, float>();
		private static readonly Dictionary<string, float> s_playlistVolumes = new Dictionary<string, float>();
		private static readonly Dictionary<string, string> s_playlists = new Dictionary<string, string>();

		/// <summary>Names of the sounds played, in order, for whoever wants to know what was heard.</summary>
		public static readonly List<string> playedSounds = new List<string>();

		public static float GetBusVolume(string busName)
		{
			float volume;
			return s_busVolumes.TryGetValue(busName ?? "", out volume) ? volume : 1f;
		}

		public static float GetPlaylistVolume(string playlistControllerName)
		{
			float volume;
			return s_playlistVolumes.TryGetValue(playlistControllerName ?? "", out volume) ? volume : 1f;
		}

		/// <summary>The playlist the controller is playing, or null.</summary>
		public static string GetPlaylist(string playlistControllerName)
		{
			string playlist;
			return s_playlists.TryGetValue(playlistControllerName ?? "", out playlist) ? playlist : null;
		}

		public static PlaySoundResult PlaySound(string sType)
		{
			bool played = !string.IsNullOrEmpty(sType);
			if (played)
			{
				playedSounds.Add(sType);
				Console.WriteLine("[Audio] sound " + sType);
			}
			return new PlaySoundResult { SoundPlayed = played };
		}

		public static bool PlaySoundAndForget(string sType)
		{
			return PlaySound(sType).SoundPlayed;
		}

		public static void FadeBusToVolume(string busName, float newVolume, float fadeTime)
		{
			s_busVolumes[busName ?? ""] = newVolume;
		}

		public static void FadePlaylistToVolume(string playlistControllerName, float targetVolume, float fadeTime)
		{
			s_playlistVolumes[playlistControllerName ?? ""] = targetVolume;
		}

		public static void StartPlaylist(string playlistControllerName, string playlistName)
		{
			s_playlists[playlistControllerName ?? ""] = playlistName;
			Console.WriteLine("[Audio] playlist " + playlistControllerName + " " + playlistName);
		}

		public static void StopPlaylist(string playlistControllerName)
		{
			s_playlists.Remove(playlistControllerName ?? "");
		}

		public static void StopAllPlaylists()
		{
			s_playlists.Clear();
		}

		public static void StopEverything()
		{
			s_playlists.Clear();
		}
	}
}
