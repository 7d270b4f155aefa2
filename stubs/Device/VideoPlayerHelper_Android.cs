// Stand-in for the Android device's native media player: loads a local media file, reads its length (and picture size) from the file's header, and reports its state, advancing the position with the frames' game time until REACHED_END; takes play/pause/stop/seek/volume and position queries.
using System;
using System.IO;
using System.Text;
using UnityEngine;

public class VideoPlayerHelper_Android : AVideoPlayerHelper
{
	// Length of a file whose header gives none (an MP3, an OGG, anything unknown).
	const float DefaultLength = 1f;

	bool initialized;
	MediaState state = MediaState.NOT_READY;
	float length;
	float position;
	float volume = 1f;
	int videoWidth, videoHeight;
	int textureID;
	// Game time up to which the position has been advanced.
	float clock;

	public VideoPlayerHelper_Android() { }

	public override void SetFilename(string filename) { mFilename = filename ?? string.Empty; }

	public override bool Init() { initialized = true; return true; }

	public override bool Deinit()
	{
		Unload();
		initialized = false;
		return true;
	}

	protected override bool LoadPlatform(string filename, MediaType requestedType, bool playOnTextureImmediately, float seekPosition)
	{
		Unload();
		mFilename = filename ?? string.Empty;
		string path = mFilename.StartsWith("file://") ? mFilename.Substring("file://".Length) : mFilename;
		if (!initialized || !File.Exists(path))
		{
			Debug.LogError("VideoPlayerHelper_Android: cannot load \"" + mFilename + "\"");
			state = MediaState.ERROR;
			return false;
		}
		try
		{
			ReadHeader(path);
		}
		catch (Exception e)
		{
			Debug.LogError("VideoPlayerHelper_Android: unreadable media \"" + mFilename + "\": " + e.Message);
			state = MediaState.ERROR;
			return false;
		}
		if (requestedType == MediaType.FULLSCREEN) mFullScreenFilename = mFilename;
		position = Mathf.Clamp(seekPosition, 0f, length);
		state = MediaState.READY;
		if (playOnTextureImmediately) Play(false, seekPosition);
		return true;
	}

	public override bool Unload()
	{
		state = MediaState.NOT_READY;
		length = position = 0f;
		videoWidth = videoHeight = 0;
		return true;
	}

	bool Loaded { get { return state != MediaState.NOT_READY && state != MediaState.ERROR; } }
	bool Playing { get { return state == MediaState.PLAYING || state == MediaState.PLAYING_FULLSCREEN; } }

	public override bool IsPlayableOnTexture() { return Loaded; }
	public override bool IsPlayableFullscreen() { return Loaded; }

	public override bool SetVideoTextureID(int textureID)
	{
		// Only stored and nothing is ever drawn into this texture, unlike the device player, which
		// renders the video's frames into the texture with this ID.
		this.textureID = textureID;
		return Loaded;
	}

	public override MediaState GetStatus()
	{
		Advance();
		return state;
	}

	public override int GetVideoWidth() { return videoWidth; }
	public override int GetVideoHeight() { return videoHeight; }
	public override float GetLength() { return length; }

	public override bool Play(bool fullScreen, float seekPosition)
	{
		if (!Loaded) return false;
		if (seekPosition >= 0f) position = Mathf.Clamp(seekPosition, 0f, length);
		if (position >= length) position = 0f;
		state = fullScreen ? MediaState.PLAYING_FULLSCREEN : MediaState.PLAYING;
		clock = Time.time;
		return true;
	}

	public override bool Pause()
	{
		Advance();
		if (!Playing) return state == MediaState.PAUSED;
		state = MediaState.PAUSED;
		return true;
	}

	public override bool Stop()
	{
		if (!Loaded) return false;
		state = MediaState.STOPPED;
		position = 0f;
		return true;
	}

	public override MediaState UpdateVideoData()
	{
		Advance();
		return state;
	}

	public override bool SeekTo(float position)
	{
		if (!Loaded) return false;
		Advance();
		this.position = Mathf.Clamp(position, 0f, length);
		return true;
	}

	public override float GetCurrentPosition()
	{
		Advance();
		return position;
	}

	public override bool SetVolume(float value)
	{
		if (!Loaded) return false;
		// Only the number is kept and this stub plays no sound, whereas the device player applies
		// the volume to the audio it outputs.
		volume = Mathf.Clamp01(value);
		return true;
	}

	/// <summary>
	/// A fixed value: any loaded file counts as fully buffered here, whereas the device player
	/// reports how much of the media it has buffered so far.
	/// </summary>
	public override int GetCurrentBufferingPercentage() { return Loaded ? 100 : 0; }

	public override void OnPause() { Pause(); }

	// The device plays on whether polled or not: the position follows the game time passed since it was last advanced.
	void Advance()
	{
		if (!Playing)
		{
			clock = Time.time;
			return;
		}
		// Time.time is scaled game time, so a Time.timeScale of 0 freezes playback here and a
		// larger scale speeds it up, while the device player runs on its own clock.
		position += Time.time - clock;
		clock = Time.time;
		if (position >= length)
		{
			position = length;
			state = MediaState.REACHED_END;
		}
	}

	// The length (and picture size) from the header: MP4 mvhd duration/timescale and tkhd width/height, WAV data size/byte rate.
	void ReadHeader(string path)
	{
		// Only MP4 and WAV headers give a length here, whereas the device player reports the real
		// duration of any format it can decode.
		length = DefaultLength;
		using (var reader = new BinaryReader(File.OpenRead(path)))
		{
			long size = reader.BaseStream.Length;
			if (size >= 12)
			{
				byte[] head = reader.ReadBytes(12);
				if (Ascii(head, 0) == "RIFF" && Ascii(head, 8) == "WAVE") { ReadWav(reader, size); return; }
				if (Ascii(head, 4) == "ftyp") { reader.BaseStream.Position = 0; ReadMp4Boxes(reader, 0, size); }
			}
		}
		if (length <= 0f) length = DefaultLength;
	}

	void ReadWav(BinaryReader reader, long size)
	{
		uint byteRate = 0;
		while (reader.BaseStream.Position + 8 <= size)
		{
			string id = Ascii(reader.ReadBytes(4), 0);
			uint chunkSize = reader.ReadUInt32();
			long next = reader.BaseStream.Position + chunkSize + (chunkSize & 1);
			if (id == "fmt " && chunkSize >= 12)
			{
				reader.ReadBytes(8);
				byteRate = reader.ReadUInt32();
			}
			else if (id == "data" && byteRate > 0)
			{
				length = chunkSize / (float)byteRate;
				return;
			}
			reader.BaseStream.Position = next;
		}
	}

	void ReadMp4Boxes(BinaryReader reader, long start, long end)
	{
		long at = start;
		while (at + 8 <= end)
		{
			reader.BaseStream.Position = at;
			long boxSize = BigEndian(reader.ReadBytes(4));
			string type = Ascii(reader.ReadBytes(4), 0);
			long body = at + 8;
			if (boxSize == 1) { boxSize = BigEndian(reader.ReadBytes(8)); body += 8; }
			else if (boxSize == 0) boxSize = end - at;
			if (boxSize < body - at) return;
			long boxEnd = Math.Min(at + boxSize, end);
			reader.BaseStream.Position = body;
			switch (type)
			{
				case "moov":
				case "trak":
					ReadMp4Boxes(reader, body, boxEnd);
					break;
				case "mvhd":
				{
					int version = reader.ReadByte();
					reader.ReadBytes(3);
					reader.ReadBytes(version == 1 ? 16 : 8);
					long timescale = BigEndian(reader.ReadBytes(4));
					long duration = BigEndian(reader.ReadBytes(version == 1 ? 8 : 4));
					if (timescale > 0) length = duration / (float)timescale;
					break;
				}
				case "tkhd":
				{
					int version = reader.ReadByte();
					reader.ReadBytes(3);
					reader.ReadBytes(version == 1 ? 32 : 20);
					reader.ReadBytes(8 + 2 + 2 + 2 + 2 + 36);
					int width = (int)(BigEndian(reader.ReadBytes(4)) >> 16);
					int height = (int)(BigEndian(reader.ReadBytes(4)) >> 16);
					if (videoWidth == 0 && width > 0 && height > 0) { videoWidth = width; videoHeight = height; }
					break;
				}
			}
			at = at + boxSize;
		}
	}

	static long BigEndian(byte[] bytes)
	{
		long value = 0;
		foreach (byte b in bytes) value = (value << 8) | b;
		return value;
	}

	static string Ascii(byte[] bytes, int offset)
	{
		return bytes.Length < offset + 4 ? string.Empty : Encoding.ASCII.GetString(bytes, offset, 4);
	}
}
