using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The game's sounds, on the "soundControl" object, played through SoundManager: effects by id
/// from SE_Clips at Memory's SE volume; voices from Memory's clip tables (harvest, dot, story) at
/// the voice volume; music from BGM_Clips at the BGM volume, either as the main BGM on
/// Memory.MainBGM_Chanel or as a screen's own BGM played over it.
/// </summary>
public class System_Sound : MonoBehaviour {
	public enum SE_LIST { SE_POPUP_CLOSE = 1, SE_SEED_COMPLETE = 3, SE_POPUP_OPEN = 9 }

	public AudioClip[] SE_Clips = new AudioClip[0];
	public AudioClip[] BGM_Clips = new AudioClip[0];

	int bgmChannel;
	int talkChannel;
	AudioClip talkClip;

	int Play(AudioClip clip, bool loop, int channel, float volume) {
		SoundManager sound = SoundManager.GetSingleton();
		channel = sound.PlayClip(clip, loop, channel);
		sound.SetVolume(channel, volume);
		return channel;
	}

	// A name with no clip (not loaded, "-" or "null") plays nothing and gives channel 0.
	int PlayVoice(Dictionary<string, AudioClip> clips, string name) {
		AudioClip clip;
		if (clips == null || name == null || !clips.TryGetValue(name, out clip)) return 0;
		return Play(clip, false, 0, Memory.Instance.VolumeVOICE);
	}

	public void PlaySE_ID(int id) {
		Play(SE_Clips[id], false, 0, Memory.Instance.VolumeSE);
	}

	public void PlaySE_Mandrake(string voice) {
		PlayVoice(Memory.Instance.VoiceHarvest, voice);
	}

	public void PlaySE_VoiceDot(string voice) {
		PlayVoice(Memory.Instance.VoiceDot, voice);
	}

	/// <summary>
	/// A story page's voice; the previous page's voice stops.
	/// </summary>
	public void PlaySE_Talk(string voice) {
		PlaySE_TalkStop();
		talkChannel = PlayVoice(Memory.Instance.VoiceStory, voice);
		talkClip = talkChannel == 0 ? null : SoundManager.GetSingleton().GetChannel(talkChannel).clip;
	}

	public void PlaySE_TalkStop() {
		SoundManager.Channel c = SoundManager.GetSingleton().GetChannel(talkChannel);
		if (c != null && c.clip == talkClip) c.playing = false;
		talkChannel = 0;
	}

	/// <summary>
	/// Plays BGM id as the main BGM, in place of the one before; MainBGM_Prev keeps the id.
	/// </summary>
	public void PlayBGM_Main(int id) {
		Memory.Instance.MainBGM_Chanel = Play(BGM_Clips[id], true, Memory.Instance.MainBGM_Chanel, Memory.Instance.VolumeBGM);
		Memory.Instance.MainBGM_Prev = id;
	}

	/// <summary>
	/// A screen's own BGM, on a channel of its own beside the main BGM.
	/// </summary>
	public void PlayBGM_ID(int id) {
		bgmChannel = Play(BGM_Clips[id], true, bgmChannel, Memory.Instance.VolumeBGM);
	}

	public void PlayBGM_Stop() {
		SoundManager.GetSingleton().StopChannel(bgmChannel);
		bgmChannel = 0;
	}

	/// <summary>
	/// Stops the screen's BGM and gives the main BGM back its volume.
	/// </summary>
	public void PlayBGM_ResumeMain() {
		PlayBGM_Stop();
		SetVolume(Memory.Instance.MainBGM_Chanel, Memory.Instance.VolumeBGM, 0f);
	}

	/// <summary>
	/// Sets a channel's volume, at once or fading over time seconds.
	/// </summary>
	public void SetVolume(int channel, float volume, float time) {
		if (time <= 0f) SoundManager.GetSingleton().SetVolume(channel, volume);
		else StartCoroutine(Fade(SoundManager.GetSingleton().GetChannel(channel), volume, time));
	}

	IEnumerator Fade(SoundManager.Channel c, float volume, float time) {
		float from = c.volume;
		for (float t = 0f; t < time; t += Time.deltaTime) {
			c.volume = from + (volume - from) * t / time;
			yield return null;
		}
		c.volume = volume;
	}
}
