// Stands in for the Android native sound pool plug-in (called on Android only): ids are handed out, no sound is played.
public static class AndroidNativeAudio
{
	static int lastSoundId;
	static int lastStreamId;

	public static void Initialize ()
	{
	}

	public static void makePool (int maxStreams, int maxSounds)
	{
	}

	/// <summary>
	/// Returns the id of the loaded sound.
	/// </summary>
	public static int load (string audioFile, bool usePersistentDataPath)
	{
		return ++lastSoundId;
	}

	/// <summary>
	/// Returns the id of the playing stream.
	/// </summary>
	public static int play (int soundId, float leftVolume, float rightVolume, int priority, int loop, float rate)
	{
		return ++lastStreamId;
	}

	public static void stop (int streamId)
	{
	}

	public static void pauseAll ()
	{
	}

	public static void resumeAll ()
	{
	}

	public static void setVolume (int streamId, float leftVolume, float rightVolume)
	{
	}
}
