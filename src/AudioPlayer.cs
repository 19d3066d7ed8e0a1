/*
 * Plays game sounds by integer id on top of a static registry. Loading fills either the clip cache
 * (WWW from streaming assets) or, on Android, a table of native ids: AndroidNativeMedia handles
 * the large tracks and AndroidNativeAudio handles short sounds. Play registers a PlayingAudio,
 * starts it after a short delay, and for non-looping audio schedules DelayStop, which extends the
 * stop time by any paused time. Stop, Pause, Resume and the volume events look an audio up by id,
 * and non-Android sources are recycled through a small pool. A component instance plays its own
 * parms when enabled and stops them when disabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

public class AudioPlayer : MonoBehaviour
{
    /// <summary>
    /// Built on first non-Android load from the streaming assets path plus "Audio".
    /// </summary>
    static string audioPath;
    static GameObject player;
    /// <summary>
    /// Id returned by Play in OnEnable. It stays 0 when nothing was played, and Stop ignores 0.
    /// </summary>
    private int audioId;
    public AudioParms parms = new AudioParms();

    /// <summary>
    /// One playback in progress, together with its handle for the current platform and its pause
    /// bookkeeping.
    /// </summary>
    private class PlayingAudio
    {
        /// <summary>
        /// Shared counter, so ids start at 1 and 0 can serve as the "not playing" value.
        /// </summary>
        static int increment = 0;

        public int id;
        public string name;
        public AudioSource source;
        public AudioType type;

        /// <summary>
        /// -1 means no native handle has been assigned yet.
        /// </summary>
        public int andriodId = -1;
        public int andriodStreamId = -1;

        public PlayingAudio(AudioParms parms)
        {
            type = parms.type;
            name = parms.name;
            id = ++increment;
        }

        /// <summary>
        /// -1 means not paused; any other value is the Time.time at which the pause began.
        /// </summary>
        float mPauseTime = -1f;
        public float pauseDuration = 0f;

        public bool isPause
        {
            get { return mPauseTime != -1f; }
            set
            {
                // Setting the same state again is ignored, so a second pause does not reset the
                // start time. Unpausing adds the elapsed time, e.g. paused at 10s and resumed at
                // 13s adds 3 to pauseDuration.
                if (isPause == value)
                {
                    return;
                }

                if (value)
                {
                    mPauseTime = Time.time;
                }
                else
                {
                    pauseDuration += Time.time - mPauseTime;
                    mPauseTime = -1f;
                }
            }
        }
    }

    void Awake()
    {
        // Strips spaces from the name, so "UI Click.mp3" becomes "UIClick.mp3".
        if (!string.IsNullOrEmpty(parms.name) && parms.name.Contains(" "))
        {
            Debug.Log("Invalid audio name:"+parms.name);
            parms.name = parms.name.Replace(" ", string.Empty);
        }
    }

    void OnEnable()
    {
        // Plays only when the clip is already loaded and the game is in the Playing state.
        if (!string.IsNullOrEmpty(parms.name) && IsLoaded(parms.name) && Global.gameStatus == GameStatus.Playing)
        {
            if (parms.delay == 0f)
            {
                parms.delay = 0.02f;
            }
            audioId = Play(parms);
        }
    }

    void OnDisable()
    {
        Stop(audioId);
    }

    /// <summary>
    /// Number of LoadAudio coroutines in flight. New loads wait while it is at maxLoadCount, and
    /// Preload and LoadAll poll until it is back to 0.
    /// </summary>
    static int loadCount = 0;
    static int maxLoadCount = 10;

    static string[] preloadList = new string[] { "UIClick.mp3", "PanelShow.mp3", "PanelHide.mp3" };

    /// <summary>
    /// Starts every preload that is still missing without waiting for each one, then yields frames
    /// until all in-flight loads finish.
    /// </summary>
    public static IEnumerator Preload()
    {
        Initialize();

        foreach (string name in preloadList)
        {
            if (IsLoaded(name))
            {
                continue;
            }

            CoroutineProxy.StartWithoutStop(LoadAudio(name));
        }

        while (loadCount > 0)
        {
            yield return 0;
        }

    }

    static string[] largeAudios = new string[] { "BackgroundMusic.mp3", "Fireworks.mp3", "Confetti.mp3", "WheelWinShield.mp3", "WheelWinSpins.mp3" };

    /// <summary>
    /// Waits for each large file to finish loading before going on. Otherwise it yields one frame
    /// after every third started load, to spread the work over frames.
    /// </summary>
    public static IEnumerator LoadAll()
    {
        int count = 0;

        foreach (string name in AudioNames.List)
        {
            if (IsLoaded(name))
            {
                continue;
            }

            if (IsLargeAudio(name))
            {
                yield return CoroutineProxy.StartWithoutStop(LoadAudio(name));
                count = 0;
            }

            CoroutineProxy.StartWithoutStop(LoadAudio(name));

            ++count;
            if (count >= 3)
            {
                yield return 0;
                count = 0;
            }
        }


        // Hands the large track list to the native media player after loading, in the same order
        // whose indices LoadAudio stores as ids.
        if (isAndriod)
        {
            yield return CoroutineProxy.StartWithoutStop(AndroidNativeMedia.Initialize(largeAudios));
        }

        while (loadCount > 0)
        {
            yield return 0;
        }
    }

    /// <summary>
    /// Waits for a free load slot, then records the asset under its name. On a WWW error it frees
    /// the slot and stores nothing, so IsLoaded stays false for that name.
    /// </summary>
    public static IEnumerator LoadAudio(string name)
    {
        while (loadCount >= maxLoadCount)
        {
            yield return 0;
        }

        loadCount++;

        if (isAndriod)
        {
            int andriodId;
            if (IsLargeAudio(name))
            {
                // A large track's id is its index in largeAudios, e.g. "Fireworks.mp3" gives 1.
                andriodId = System.Array.IndexOf(largeAudios, name);
            }
            else
            {
                andriodId = AndroidNativeAudio.load("Audio/" + name, false);
            }
            // On Android, IsLoaded checks this table.
            andriodIds[name] = andriodId;
        }
        else
        {
            if (string.IsNullOrEmpty(audioPath))
            {
                audioPath = System.IO.Path.Combine(Utils.GetStreamingAssetsPath(), "Audio");
            }
            string url = System.IO.Path.Combine(audioPath, name);

            WWW www = new WWW(url);
            yield return www;

            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogError("Load clip error:" + www.error);
                loadCount--;
                yield break;
            }

            clips[name] = www.audioClip;
        }

        loadCount--;
    }

    static Dictionary<string, int> andriodIds = new Dictionary<string, int>();
    static Dictionary<int, PlayingAudio> audios = new Dictionary<int, PlayingAudio>();
    static Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();

    /// <summary>
    /// Disabled AudioSource components on the player object that are kept for reuse. RecycleSource
    /// caps the pool at sourcePoolSize.
    /// </summary>
    static List<AudioSource> sourcePool = new List<AudioSource>();

    /// <summary>
    /// Music plays at this fraction of the music setting, e.g. a setting of 1 gives volume 0.75.
    /// </summary>
    static float musicVolumeRate = 0.75f;

    static int sourcePoolSize = 5;

    /// <summary>
    /// Creates the persistent host object only once. On Android it also builds a native pool with
    /// room for every name except the large tracks.
    /// </summary>
    public static void Initialize()
    {
        if (player == null)
        {
            player = new GameObject(typeof(AudioPlayer).Name);
            GameObject.DontDestroyOnLoad(player);

            if (isAndriod)
            {
                AndroidNativeAudio.Initialize();
                AndroidNativeAudio.makePool(sourcePoolSize, AudioNames.List.Length - largeAudios.Length);
            }
        }
        EventCenter.AddListener("AudioSoundVoice", OnSoundChange);
        EventCenter.AddListener("AudioMusicVoice", OnMusicChange);
    }

    public static int Play(string name)
    {
        return Play(new AudioParms(name));
    }

    /// <summary>
    /// Returns 0 for an empty name, or on Android for a name that was never loaded. Otherwise it
    /// registers the audio before playback starts, so Stop works during the delay.
    /// </summary>
    public static int Play(AudioParms parms)
    {
        if (string.IsNullOrEmpty(parms.name))
        {
            return 0;
        }

        PlayingAudio audio = new PlayingAudio(parms);
        if (isAndriod)
        {
            int avdId;
            if (!andriodIds.TryGetValue(parms.name, out avdId))
            {
                return 0;
            }
            audio.andriodId = avdId;

        }

        audios.Add(audio.id, audio);


        // A zero or negative delay is raised to 0.02s, so playback always goes through DelayPlay.
        if (parms.delay <= 0f)
        {

            parms.delay = 0.02f;


        }
        if (parms.delay > 0f)
        {

            CoroutineProxy.StartWithoutStop(DelayPlay(audio.id, parms));

        }
        else
        {

            PlayInternal(audio, parms);

        }

        return audio.id;
    }

    /// <summary>
    /// Picks the sound or scaled music volume, then starts playback on the platform's backend and
    /// schedules a stop for non-looping audio.
    /// </summary>
    static void PlayInternal(PlayingAudio audio, AudioParms parms)
    {
        if (player == null)
        {
            Initialize();
        }
        float volume = parms.type == AudioType.Sound ? Settings.sound : Settings.music * musicVolumeRate;
        if (isAndriod)
        {
            if (IsLargeAudio(parms.name))
            {
                AndroidNativeMedia.play(audio.andriodId, volume, -1f, parms.loop);
                if (!parms.loop)
                {
                    // A positive duration overrides the track's native length when timing the
                    // stop.
                    float l = parms.duration > 0f ? parms.duration : AndroidNativeMedia.getDuration(andriodIds[parms.name]);
                    CoroutineProxy.StartWithoutStop(DelayStop(audio.id, l));
                }
            }
            else
            {
                audio.andriodStreamId = AndroidNativeAudio.play(audio.andriodId, volume, -1f, 1, parms.loop ? -1 : 0, 1f);
                // Non-looping short sounds are dropped from the registry right away, so Stop,
                // Pause and volume changes no longer reach them.
                if (!parms.loop && audios.ContainsKey(audio.id))
                {
                    audios.Remove(audio.id);
                }
            }
        }
        else
        {
            AudioClip clip;
            clips.TryGetValue(parms.name, out clip);
            // A clip that was never loaded unregisters the id instead of playing.
            if (clip == null)
            {
                Stop(audio.id);
                return;
            }
            AudioSource source = RetriveSource();
            source.clip = clip;
            source.loop = parms.loop;
            source.volume = volume;
            source.enabled = true;
            source.Play();

            audio.source = source;
            if (!parms.loop)
            {
                // A 1.2s clip with no duration set is stopped after 1.2s.
                float delay = parms.duration > 0f ? parms.duration : clip.length;
                CoroutineProxy.StartWithoutStop(DelayStop(audio.id, delay));
            }
        }
    }

    /// <summary>
    /// Plays only if the id is still registered after the wait, so a Stop during the delay cancels
    /// the playback.
    /// </summary>
    static IEnumerator DelayPlay(int id, AudioParms parms)
    {
        if (parms.delay > 0f)
        {
            yield return new WaitForSeconds(parms.delay);
        }

        PlayingAudio audio;
        if (audios.TryGetValue(id, out audio))
        {
            PlayInternal(audio, parms);
        }
    }

    /// <summary>
    /// Ids of 0 or less and unknown ids are ignored. A known id is stopped on its backend and then
    /// removed.
    /// </summary>
    public static void Stop(int id)
    {
        if (id <= 0)
        {
            return;
        }

        PlayingAudio audio;
        if (audios.TryGetValue(id, out audio))
        {
            if (isAndriod)
            {
                if (IsLargeAudio(audio.name) && audio.andriodId >= 0)
                {
                    AndroidNativeMedia.stop(audio.andriodId);
                }
                else if (audio.andriodStreamId >= 0)
                {
                    AndroidNativeAudio.stop(audio.andriodStreamId);
                }
            }
            else
            {
                RecycleSource(audio.source);
            }
            audios.Remove(id);
        }
    }

    /// <summary>
    /// On Android only the large tracks can be paused; short sound streams are left running. The
    /// isPause flag lets DelayStop hold off while the audio is paused.
    /// </summary>
    public static void Pause(int id)
    {
        if (id <= 0)
        {
            return;
        }

        PlayingAudio audio;
        if (audios.TryGetValue(id, out audio))
        {
            if (isAndriod)
            {
                if (IsLargeAudio(audio.name) && audio.andriodId >= 0)
                {
                    AndroidNativeMedia.pause(audio.andriodId);
                    audio.isPause = true;
                }
            }
            else
            {
                if (audio.source != null)
                {
                    audio.source.Pause();
                    audio.isPause = true;
                }
            }
        }
    }

    public static void Resume(int id)
    {
        if (id <= 0)
        {
            return;
        }

        PlayingAudio audio;
        if (audios.TryGetValue(id, out audio))
        {

            if (isAndriod)
            {
                if (IsLargeAudio(audio.name) && audio.andriodId >= 0)
                {
                    AndroidNativeMedia.resume(audio.andriodId);
                    audio.isPause = false;
                }
            }
            else
            {
                if (audio.source != null)
                {
                    audio.source.UnPause();
                    audio.isPause = false;
                }
            }
        }
    }

    /// <summary>
    /// Pauses or resumes every native channel, but only on Android while the game is in the Playing
    /// state.
    /// </summary>
    public static void OnApplicationPause(bool pause)
    {
        if (isAndriod && Global.gameStatus == GameStatus.Playing)
        {
            if (pause)
            {
                foreach (PlayingAudio audio in audios.Values)
                {
                    if (IsLargeAudio(audio.name))
                    {
                        AndroidNativeMedia.pause(audio.andriodId);
                    }
                }
                AndroidNativeAudio.pauseAll();
            }
            else
            {
                foreach (PlayingAudio audio in audios.Values)
                {
                    if (IsLargeAudio(audio.name))
                    {
                        AndroidNativeMedia.resume(audio.andriodId);
                    }
                }
                AndroidNativeAudio.resumeAll();
            }
        }
    }

    /// <summary>
    /// After the first wait, it yields frames while the audio is paused, then waits again for the
    /// pause time that built up. For example, a 3s clip paused for 1s stops after 3s plus 1s.
    /// </summary>
    static IEnumerator DelayStop(int id, float delay)
    {
        yield return new WaitForSeconds(delay);

        PlayingAudio audio;
        if (audios.TryGetValue(id, out audio))
        {
            while (true)
            {
                if (audio.isPause)
                {
                    yield return 0;
                    continue;
                }

                if (audio.pauseDuration <= 0f)
                {
                    break;
                }

                float t = audio.pauseDuration;
                audio.pauseDuration = 0f;

                yield return new WaitForSeconds(t);
            }

        }

        Stop(id);
    }

    /// <summary>
    /// The keys are copied first because Stop removes entries from the dictionary during the loop.
    /// </summary>
    public static void StopAll()
    {
        List<int> ids = new List<int>();

        foreach (int id in audios.Keys)
        {
            ids.Add(id);
        }

        foreach (int id in ids)
        {
            Stop(id);
        }
    }

    static bool IsLoaded(string name)
    {
        if (isAndriod)
        {
            return andriodIds.ContainsKey(name);
        }
        else
        {
            return clips.ContainsKey(name);
        }
    }

    static bool IsLargeAudio(string name)
    {
        return System.Array.IndexOf(largeAudios, name) >= 0;
    }

    /// <summary>
    /// Reuses the oldest pooled source, or adds a new disabled one; PlayInternal enables it.
    /// </summary>
    static AudioSource RetriveSource()
    {
        AudioSource source;
        if (sourcePool.Count > 0)
        {
            source = sourcePool[0];
            sourcePool.RemoveAt(0);
        }
        else
        {
            source = player.AddComponent<AudioSource>();
            source.enabled = false;
        }

        return source;
    }

    /// <summary>
    /// Sources beyond the pool cap are destroyed rather than kept.
    /// </summary>
    static void RecycleSource(AudioSource source)
    {
        if (source == null)
        {
            return;
        }

        if (sourcePool.Count >= sourcePoolSize)
        {
            Destroy(source);
            return;
        }

        source.enabled = false;
        sourcePool.Add(source);
    }

    /// <summary>
    /// Applies the new volume only to audio still in the registry; removed short sounds keep their
    /// volume.
    /// </summary>
    static void OnSoundChange(object args)
    {
        float volume = Settings.sound;
        foreach (PlayingAudio audio in audios.Values)
        {
            if (audio.type == AudioType.Sound)
            {
                SetAudioVolume(audio, volume);
            }
        }
    }

    static void OnMusicChange(object args)
    {
        float volume = Settings.music * musicVolumeRate;
        foreach (PlayingAudio audio in audios.Values)
        {
            if (audio.type == AudioType.Music)
            {
                SetAudioVolume(audio, volume);
            }
        }
    }

    /// <summary>
    /// On Android, short streams are only updated when a positive stream id was returned.
    /// </summary>
    static void SetAudioVolume(PlayingAudio audio, float volume)
    {
        if (isAndriod)
        {
            if (IsLargeAudio(audio.name))
            {
                AndroidNativeMedia.setVolume(audio.andriodId, volume, -1f);
            }
            else if (audio.andriodStreamId > 0)
            {
                AndroidNativeAudio.setVolume(audio.andriodStreamId, volume, -1f);
            }
        }
        else
        {
            if (audio.source != null)
            {
                audio.source.volume = volume;
            }
        }
    }

    static bool isAndriod
    {
        get { return Application.platform == RuntimePlatform.Android; }
    }
}
