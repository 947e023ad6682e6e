using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Sound channels numbered from 1; 0 is no channel. A clip is played on the channel asked for or,
/// with 0, on the first free channel (stopped, or not looping and past its clip's end), else on a
/// new one. What each channel plays, its volume and loop flag are kept to be read back.
/// </summary>
public class SoundManager : MonoBehaviour {
	public class Channel {
		public AudioClip clip;
		public bool loop;
		public float volume = 1f;
		public float startTime;
		public bool playing;
	}

	static SoundManager instance;
	List<Channel> channels = new List<Channel>();

	public static SoundManager GetSingleton() {
		if (instance == null) {
			GameObject go = new GameObject("SoundManager");
			DontDestroyOnLoad(go);
			instance = go.AddComponent<SoundManager>();
		}
		return instance;
	}

	bool IsFree(Channel c) {
		return !c.playing || (!c.loop && Time.time > c.startTime + (c.clip == null ? 0f : c.clip.length));
	}

	public int PlayClip(AudioClip clip, bool loop, int channel = 0) {
		if (channel <= 0) {
			channel = channels.FindIndex(IsFree) + 1;
			if (channel == 0) {
				channels.Add(new Channel());
				channel = channels.Count;
			}
		}
		while (channels.Count < channel) channels.Add(new Channel());
		Channel c = channels[channel - 1];
		c.clip = clip;
		c.loop = loop;
		c.volume = 1f;
		c.startTime = Time.time;
		c.playing = true;
		return channel;
	}

	public Channel GetChannel(int channel) {
		return channel > 0 && channel <= channels.Count ? channels[channel - 1] : null;
	}

	public void StopChannel(int channel) {
		Channel c = GetChannel(channel);
		if (c != null) c.playing = false;
	}

	public void StopOthers() {
		foreach (Channel c in channels) c.playing = false;
	}

	public void SetVolume(int channel, float volume) {
		Channel c = GetChannel(channel);
		if (c != null) c.volume = volume;
	}
}
