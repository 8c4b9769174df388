// Stand-in for Master Audio's PlaylistController and EventSounds components: no sound device. A
// playlist controller keeps its current playlist, whether it plays, and its volume, which
// FadeToVolume moves to the target over the fade time (unscaled time). Muting is MasterAudio's.
using UnityEngine;

namespace DarkTonic.MasterAudio
{
	public class PlaylistController : MonoBehaviour
	{
		float fadeTarget;
		float fadeSpeed;

		/// <summary>Not vendor API: the playlist last started.</summary>
		public string playlistName { get; private set; }
		/// <summary>Not vendor API: true from StartPlaylist until StopPlaylist.</summary>
		public bool isPlaying { get; private set; }
		/// <summary>Not vendor API: true while a FadeToVolume is under way.</summary>
		public bool isFading { get; private set; }
		/// <summary>Not vendor API: true while MasterAudio.MuteAllPlaylists holds.</summary>
		public bool isMuted => MasterAudio.playlistsMuted;
		public float PlaylistVolume { get; private set; } = 1f;

		public void StartPlaylist(string playlistName)
		{
			this.playlistName = playlistName;
			isPlaying = true;
		}

		public void StopPlaylist()
		{
			isPlaying = false;
			isFading = false;
		}

		public void FadeToVolume(float targetVolume, float fadeTime)
		{
			fadeTarget = targetVolume;
			if (fadeTime <= 0f)
			{
				PlaylistVolume = targetVolume;
				isFading = false;
				return;
			}
			fadeSpeed = Mathf.Abs(targetVolume - PlaylistVolume) / fadeTime;
			isFading = true;
		}

		void Update()
		{
			if (!isFading) return;
			PlaylistVolume = Mathf.MoveTowards(PlaylistVolume, fadeTarget, fadeSpeed * Time.unscaledDeltaTime);
			if (PlaylistVolume == fadeTarget) isFading = false;
		}
	}

	/// <summary>Sounds a designer attached to an object's events; the scripts only test that one is there.</summary>
	public class EventSounds : MonoBehaviour
	{
	}
}
