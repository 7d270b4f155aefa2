// Stand-in for the Unity engine: AudioClip (length only), AudioSource (playback position that advances with the frames, no sound), AudioListener.
using System;
using System.Text;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		// Length given to clips whose data is not a readable WAV (mp3, ogg, unknown).
		internal static float DefaultLength = 1f;

		public float length { get; set; }
		public int frequency { get; set; } = 44100;
		public int channels { get; set; } = 1;
		public int samples { get { return (int)Math.Round(length * frequency); } }

		internal static AudioClip FromBytes(string name, byte[] data)
		{
			var clip = new AudioClip { name = name ?? "", length = DefaultLength };
			if (data != null && data.Length >= 12 && Encoding.ASCII.GetString(data, 0, 4) == "RIFF" && Encoding.ASCII.GetString(data, 8, 4) == "WAVE")
			{
				int channelCount = 0, rate = 0, bits = 0;
				long dataSize = -1;
				for (int at = 12; at + 8 <= data.Length;)
				{
					string id = Encoding.ASCII.GetString(data, at, 4);
					long size = BitConverter.ToUInt32(data, at + 4);
					if (id == "fmt " && at + 24 <= data.Length)
					{
						channelCount = BitConverter.ToUInt16(data, at + 10);
						rate = (int)BitConverter.ToUInt32(data, at + 12);
						bits = BitConverter.ToUInt16(data, at + 22);
					}
					else if (id == "data") dataSize = Math.Min(size, data.Length - at - 8);
					long next = at + 8L + size + (size & 1);
					if (next > data.Length) break;
					at = (int)next;
				}
				if (channelCount > 0 && rate > 0 && bits > 0 && dataSize >= 0)
				{
					clip.channels = channelCount;
					clip.frequency = rate;
					clip.length = dataSize / (channelCount * (bits / 8f)) / rate;
				}
			}
			return clip;
		}
	}

	public sealed class AudioSource : Behaviour
	{
		bool playing, paused;
		float delay, oneShotLeft;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float time { get; set; }
		public bool isPlaying { get { return playing || oneShotLeft > 0f; } }

		// Unity 4: Play after Pause resumes; otherwise it starts the clip from the beginning.
		public void Play()
		{
			delay = 0f;
			if (clip == null) { playing = paused = false; return; }
			if (!paused) time = 0f;
			paused = false;
			playing = true;
		}
		public void PlayDelayed(float delay)
		{
			Play();
			if (playing) this.delay = Mathf.Max(0f, delay);
		}
		public void Pause()
		{
			if (!playing) return;
			playing = false;
			paused = true;
		}
		public void Stop()
		{
			playing = paused = false;
			time = delay = oneShotLeft = 0f;
		}
		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		/// <summary>
		/// volumeScale is ignored in this stub, whereas Unity scales the one-shot's volume by it;
		/// only the remaining duration is tracked.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip == null) return;
			float p = Mathf.Abs(pitch);
			oneShotLeft = Mathf.Max(oneShotLeft, p > 0f ? clip.length / p : clip.length);
		}

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { PlayClipAtPoint(clip, position, 1f); }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
		{
			if (clip == null) return;
			var go = new GameObject("One shot audio");
			go.transform.position = position;
			AudioSource source = go.AddComponent<AudioSource>();
			source.clip = clip;
			source.volume = volume;
			source.Play();
			Destroy(go, clip.length * (Time.timeScale < 0.01f ? 0.01f : Time.timeScale));
		}

		internal override void EngineEnable()
		{
			if (playOnAwake && clip != null) Play();
		}

		internal override void EngineDisable() { Stop(); }

		internal override void EngineUpdate(float deltaTime)
		{
			if (oneShotLeft > 0f) oneShotLeft = Mathf.Max(0f, oneShotLeft - deltaTime);
			if (!playing) return;
			if (delay > 0f)
			{
				delay -= deltaTime;
				if (delay > 0f) return;
				deltaTime = -delay;
				delay = 0f;
			}
			if (clip == null) { playing = false; return; }
			time += deltaTime * Mathf.Abs(pitch);
			float len = clip.length;
			if (time < len) return;
			if (loop && len > 0f) time = Mathf.Repeat(time, len);
			else { playing = false; time = 0f; }
		}
	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		/// <summary>
		/// Plain settable values in this stub that no AudioSource reads, whereas in Unity pause
		/// halts all audio and volume scales all output.
		/// </summary>
		public static bool pause { get; set; }
	}
}
