/*
 * Plays sound effects and background music as a singleton component. Each one-shot effect gets its
 * own GameObject with an AudioSource, parented under this object and destroyed after the clip's
 * length. Every effect is recorded in _activeAudio so that PauseFX, UnpauseFX and Stop can reach
 * it, and Update prunes entries whose source is gone. Bounce and laser effects are capped by slot
 * fields that free up once Unity destroys their source. Music uses one persistent looping source,
 * reused across track changes, whose volume Update reapplies from the music flag every frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : Singleton<AudioManager>
{
    /// <summary>
    /// Bookkeeping for one tracked source; entries are created with source and defaultVolume only.
    /// </summary>
    private class ClipInfo
    {
        public AudioSource source { get; set; }

        public float defaultVolume { get; set; }

        public bool loop { get; set; }
    }

    /// <summary>
    /// Every source started by Play, PlayBounce or PlayLazer. Entries outlive their sources until
    /// UpdateActiveAudio removes them, so code that walks this list must expect destroyed sources.
    /// </summary>
    private List<ClipInfo> _activeAudio;

    /// <summary>
    /// The single music source, created by the first PlayMusic call and retargeted rather than
    /// recreated on later track changes.
    /// </summary>
    private AudioSource _activeMusic;

    /// <summary>
    /// Bounce concurrency slots. A slot counts as free once its source is destroyed, because
    /// Unity's overloaded == null is true for destroyed objects, so at most three bounce sounds
    /// overlap.
    /// </summary>
    public AudioSource bounce1;

    public AudioSource bounce2;

    public AudioSource bounce3;

    /// <summary>
    /// Same slot scheme as the bounce fields, allowing two overlapping laser sounds.
    /// </summary>
    public AudioSource Lazer1;

    public AudioSource Lazer2;

    private Transform emitter;

    /// <summary>
    /// Name of the current music track. PlayMusic compares names, not clips, to decide whether to
    /// restart, and StopMusic clears it so the same track can start again.
    /// </summary>
    public string bgmName = string.Empty;

    private GameObject soundObj;

    /// <summary>
    /// Requested music volume, kept separately because the source's own volume is overwritten with
    /// 0 while music is muted.
    /// </summary>
    private float bgmVolume;

    protected AudioManager()
    {
    }

    public void Awake()
    {
        this._activeAudio = new List<ClipInfo>();
        base.transform.position = Vector3.zero;
        // Instantiates the soundSource prefab from Resources and renames it, dropping the
        // "(Clone)" suffix Unity adds; the instance is not kept in a field.
        GameObject soundSource = UnityEngine.Object.Instantiate(Resources.Load("soundSource", typeof(GameObject))) as GameObject;
        soundSource.name = "soundSource";
        // Every one-shot sound is placed at and parented to this transform, so the play methods
        // need Awake to have run first.
        this.emitter = base.transform;
    }

    /// <summary>
    /// Returns null without playing when sound is muted (Vars.snd == 1) or when all three slots are
    /// busy. The volume argument is replaced by the first free slot's level: 0.5 for bounce1, 0.2
    /// for bounce2 and 0.1 for bounce3, so overlapping bounces get quieter as slots fill.
    /// </summary>
    public AudioSource PlayBounce(AudioClip clip, float volume)
    {
        AudioSource result;
        if (Vars.snd == 1)
        {
            volume = 0f;
            result = null;
        }
        else
        {
            if (this.bounce1 == null)
            {
                volume = 0.5f;
                GameObject gameObject = new GameObject("Audio: " + clip.name);
                gameObject.transform.position = this.emitter.position;
                gameObject.transform.parent = this.emitter;
                AudioSource audioSource = gameObject.AddComponent<AudioSource>();
                this.SetSource(ref audioSource, clip, volume, false);
                audioSource.Play();
                // The timed Destroy both cleans up the object and frees this slot for a later
                // bounce once the clip has finished.
                UnityEngine.Object.Destroy(gameObject, clip.length);
                this._activeAudio.Add(new ClipInfo
                {
                    source = audioSource,
                    defaultVolume = volume
                });
                this.bounce1 = audioSource;
                result = audioSource;
            }
            else if (this.bounce2 == null)
            {
                volume = 0.2f;
                GameObject gameObject = new GameObject("Audio: " + clip.name);
                gameObject.transform.position = this.emitter.position;
                gameObject.transform.parent = this.emitter;
                AudioSource audioSource = gameObject.AddComponent<AudioSource>();
                this.SetSource(ref audioSource, clip, volume, false);
                audioSource.Play();
                UnityEngine.Object.Destroy(gameObject, clip.length);
                this._activeAudio.Add(new ClipInfo
                {
                    source = audioSource,
                    defaultVolume = volume
                });
                this.bounce2 = audioSource;
                result = audioSource;
            }
            else if (this.bounce3 == null)
            {
                volume = 0.1f;
                GameObject gameObject = new GameObject("Audio: " + clip.name);
                gameObject.transform.position = this.emitter.position;
                gameObject.transform.parent = this.emitter;
                AudioSource audioSource = gameObject.AddComponent<AudioSource>();
                this.SetSource(ref audioSource, clip, volume, false);
                audioSource.Play();
                UnityEngine.Object.Destroy(gameObject, clip.length);
                this._activeAudio.Add(new ClipInfo
                {
                    source = audioSource,
                    defaultVolume = volume
                });
                this.bounce3 = audioSource;
                result = audioSource;
            }
            else
            {
                result = null;
            }
        }
        return result;
    }

    /// <summary>
    /// Unlike PlayBounce, muting still plays the clip at volume 0 and still takes a slot; null is
    /// returned only when both laser slots are in use.
    /// </summary>
    public AudioSource PlayLazer(AudioClip clip, float volume)
    {
        if (Vars.snd == 1)
        {
            volume = 0f;
        }
        AudioSource result;
        if (this.Lazer1 == null)
        {
            GameObject gameObject = new GameObject("Audio: " + clip.name);
            gameObject.transform.position = this.emitter.position;
            gameObject.transform.parent = this.emitter;
            AudioSource audioSource = gameObject.AddComponent<AudioSource>();
            this.SetSource(ref audioSource, clip, volume, false);
            audioSource.Play();
            UnityEngine.Object.Destroy(gameObject, clip.length);
            this._activeAudio.Add(new ClipInfo
            {
                source = audioSource,
                defaultVolume = volume
            });
            this.Lazer1 = audioSource;
            result = audioSource;
        }
        else if (this.Lazer2 == null)
        {
            GameObject gameObject = new GameObject("Audio: " + clip.name);
            gameObject.transform.position = this.emitter.position;
            gameObject.transform.parent = this.emitter;
            AudioSource audioSource = gameObject.AddComponent<AudioSource>();
            this.SetSource(ref audioSource, clip, volume, false);
            audioSource.Play();
            UnityEngine.Object.Destroy(gameObject, clip.length);
            this._activeAudio.Add(new ClipInfo
            {
                source = audioSource,
                defaultVolume = volume
            });
            this.Lazer2 = audioSource;
            result = audioSource;
        }
        else
        {
            result = null;
        }
        return result;
    }

    /// <summary>
    /// Has no slot limit: it always creates a new source, and when muted it plays at volume 0
    /// rather than skipping.
    /// </summary>
    public AudioSource Play(AudioClip clip, float volume)
    {
        if (Vars.snd == 1)
        {
            volume = 0f;
        }
        GameObject gameObject = new GameObject("Audio: " + clip.name);
        gameObject.transform.position = this.emitter.position;
        gameObject.transform.parent = this.emitter;
        AudioSource audioSource = gameObject.AddComponent<AudioSource>();
        this.SetSource(ref audioSource, clip, volume, false);
        audioSource.Play();
        UnityEngine.Object.Destroy(gameObject, clip.length);
        this._activeAudio.Add(new ClipInfo
        {
            source = audioSource,
            defaultVolume = volume
        });
        return audioSource;
    }

    /// <summary>
    /// Calling with the track already set only updates bgmVolume, which Update then applies. A
    /// different track name stops the source, swaps the clip on the same GameObject and restarts
    /// playback from the start.
    /// </summary>
    public AudioSource PlayMusic(AudioClip music, float volume)
    {
        this.bgmVolume = volume;
        if (this._activeMusic == null)
        {
            this.bgmName = music.name;
            this.soundObj = new GameObject("Audio: " + music.name);
            this.soundObj.transform.position = base.transform.position;
            this.soundObj.transform.parent = base.transform;
            AudioSource audioSource = this.soundObj.AddComponent<AudioSource>();
            this.SetSource(ref audioSource, music, volume, true);
            this._activeMusic = audioSource;
            // The first start, a track change and Update all check the music flag (bgm).
            if (Vars.bgm == 1)
            {
                this._activeMusic.volume = 0f;
            }
            else
            {
                this._activeMusic.volume = this.bgmVolume;
            }
            this._activeMusic.Play();
        }
        else if (this.bgmName != music.name)
        {
            this.bgmName = music.name;
            this._activeMusic.Stop();
            this.soundObj.name = "Audio: " + music.name;
            this.SetSource(ref this._activeMusic, music, volume, true);
            if (Vars.bgm == 1)
            {
                this._activeMusic.volume = 0f;
            }
            else
            {
                this._activeMusic.volume = this.bgmVolume;
            }
            this._activeMusic.Play();
        }
        return this._activeMusic;
    }

    /// <summary>
    /// Leaves the source and its object in place so the next PlayMusic reuses them; clearing
    /// bgmName makes that call restart even the same track.
    /// </summary>
    public void StopMusic()
    {
        if (this._activeMusic != null)
        {
            this.bgmName = string.Empty;
            this._activeMusic.Stop();
        }
    }

    /// <summary>
    /// Find returns null when toStop is not tracked, and a destroyed source throws on .gameObject;
    /// the empty catch turns both cases into no-ops. The entry itself is dropped later by
    /// UpdateActiveAudio.
    /// </summary>
    public void Stop(AudioSource toStop)
    {
        try
        {
            ClipInfo clipInfo = this._activeAudio.Find((ClipInfo s) => s.source == toStop);
            UnityEngine.Object.Destroy(clipInfo.source.gameObject);
        }
        catch
        {
        }
    }

    public void PauseFX()
    {
        foreach (ClipInfo current in this._activeAudio)
        {
            try
            {
                // Entries whose source is already destroyed throw here and are skipped by the
                // catch.
                if (current.source != this._activeMusic)
                {
                    current.source.Pause();
                }
            }
            catch
            {
            }
        }
    }

    public void UnpauseFX()
    {
        foreach (ClipInfo current in this._activeAudio)
        {
            try
            {
                // Only sources that are not currently playing are started, so effects still
                // running keep going undisturbed.
                if (current.source != this._activeMusic && !current.source.isPlaying)
                {
                    current.source.Play();
                }
            }
            catch
            {
            }
        }
    }

    public void PauseMusic()
    {
        // Uses Unity's bool conversion, so a destroyed music source is treated like a missing one.
        if (this._activeMusic)
        {
            this._activeMusic.Pause();
        }
    }

    public void UnpauseMusic()
    {
        if (this._activeMusic && !this._activeMusic.isPlaying)
        {
            this._activeMusic.Play();
        }
    }

    /// <summary>
    /// Pruning runs first, then the music volume is forced every frame. A change to Vars.bgm takes
    /// effect within one frame, and any volume set directly on the music source is overwritten.
    /// </summary>
    public void Update()
    {
        this.UpdateActiveAudio();
        if (this._activeMusic != null)
        {
            if (Vars.bgm == 1)
            {
                this._activeMusic.volume = 0f;
            }
            else
            {
                this._activeMusic.volume = this.bgmVolume;
            }
        }
    }

    /// <summary>
    /// Applies the shared 3D settings: logarithmic falloff from distance 150 up to 1500, with weak
    /// Doppler. The source is only mutated, never reassigned.
    /// </summary>
    private void SetSource(ref AudioSource source, AudioClip clip, float volume, bool isLoop)
    {
        source.rolloffMode = AudioRolloffMode.Logarithmic;
        source.dopplerLevel = 0.2f;
        source.minDistance = 150f;
        source.maxDistance = 1500f;
        source.clip = clip;
        source.loop = isLoop;
        source.volume = volume;
    }

    /// <summary>
    /// Dead entries go into a separate list first, because removing from _activeAudio while
    /// enumerating it would throw. !current.source is true for sources Unity has destroyed, such as
    /// one-shots whose timed Destroy has run.
    /// </summary>
    private void UpdateActiveAudio()
    {
        List<ClipInfo> list = new List<ClipInfo>();
        try
        {
            foreach (ClipInfo current in this._activeAudio)
            {
                if (!current.source)
                {
                    list.Add(current);
                }
            }
        }
        catch
        {
        }
        foreach (ClipInfo current in list)
        {
            this._activeAudio.Remove(current);
        }
    }
}
