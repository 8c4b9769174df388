// Stand-in for Master Audio's MasterAudio static API: no sound device. It keeps the master volume,
// the playlist mute, bus volumes and pitches, the sound groups playing or paused, and a log of
// every sound played, for the host and tests to read.
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
	public static class MasterAudio
	{
		static readonly List<string> played = new List<string>();
		static readonly List<string> playing = new List<string>();
		static readonly HashSet<string> paused = new HashSet<string>();
		static readonly Dictionary<string, float> busVolumes = new Dictionary<string, float>();
		static readonly Dictionary<string, float> busPitches = new Dictionary<string, float>();

		static MasterAudio()
		{
			EngineLoop.resetHandlers += Reset;
		}

		public static float MasterVolumeLevel { get; set; } = 1f;

		/// <summary>Not vendor API: every sound group played, in order.</summary>
		public static IReadOnlyList<string> playedSounds => played;
		/// <summary>Not vendor API: one entry per sound started and not yet stopped or faded out.</summary>
		public static IReadOnlyList<string> playingSounds => playing;
		/// <summary>Not vendor API: the sound groups paused.</summary>
		public static IReadOnlyCollection<string> pausedSoundGroups => paused;
		/// <summary>Not vendor API: true while MuteAllPlaylists holds.</summary>
		public static bool playlistsMuted { get; private set; }
		/// <summary>Not vendor API: the sound group -> bus routing that the host's mixer setup holds (StopBus stops these).</summary>
		public static Dictionary<string, string> groupBuses { get; } = new Dictionary<string, string>();

		/// <summary>Not vendor API: the volume last set on a bus (1 if never set).</summary>
		public static float GetBusVolume(string busName) => busVolumes.TryGetValue(busName, out float v) ? v : 1f;
		/// <summary>Not vendor API: the pitch last set on a bus (1 if never set).</summary>
		public static float GetBusPitch(string busName) => busPitches.TryGetValue(busName, out float p) ? p : 1f;

		public static void PlaySound(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f,
			string variationName = null, double? timeToSchedulePlay = null, bool isChaining = false, bool isSingleSubscribedPlay = false)
		{
			if (string.IsNullOrEmpty(sType)) return;
			played.Add(sType);
			playing.Add(sType);
		}

		public static void StopAllOfSound(string sType) => playing.RemoveAll(s => s == sType);

		/// <summary>The fade is not timed here: the group counts as silent at once.</summary>
		public static void FadeOutAllOfSound(string sType, float fadeTime) => StopAllOfSound(sType);

		public static void PauseSoundGroup(string sType) => paused.Add(sType);

		public static void UnpauseSoundGroup(string sType) => paused.Remove(sType);

		public static void SetBusVolumeByName(string busName, float newVolume) => busVolumes[busName] = newVolume;

		public static void ChangeBusPitch(string busName, float pitch) => busPitches[busName] = pitch;

		public static void StopBus(string busName) => playing.RemoveAll(s => groupBuses.TryGetValue(s, out string bus) && bus == busName);

		public static void MuteAllPlaylists() => playlistsMuted = true;

		public static void UnmuteAllPlaylists() => playlistsMuted = false;

		static void Reset()
		{
			played.Clear(); playing.Clear(); paused.Clear(); busVolumes.Clear(); busPitches.Clear(); groupBuses.Clear();
			MasterVolumeLevel = 1f;
			playlistsMuted = false;
		}
	}
}
