/*
 * Plays sound effects from a pool of sources and runs music on two layered sources: background 0
 * and foreground 1. PlayMusic sets a track's clips. Update restarts a stopped track and moves the
 * splash intro to its loop. It also ties the battle filter and layer volumes to the game's threat
 * level, and fades each layer toward its target times the option volume. An effect can mute the
 * music until it ends. The volume setters keep the option flags in step with the volumes.
 */
using UnityEngine;

public class cAudio : MonoBehaviour
{
    public static cAudio Instance;

    public AudioClip[] mClip;
    public AudioSource[] mFXAudioSource;

    public enum eMusic
    {
        map,
        inGame,
        results,
        obvitix,
        splashIntro,
        splashLoop,
        numMusicClips
    }

    public AudioClip[] mMusicClip;
    public AudioSource[] mMusicAudioSource; //0 is BG, 1 is FG
    /// <summary>
    /// numMusicClips means nothing is playing; Awake and StopMusic set it.
    /// </summary>
    eMusic mCurrentlyPlaying;

    public enum eSound
    {
        backfire,
        glyphSelect,
        button,
        death,
        inventory,
        equipHelm,
        equipRobes,
        equipStaff,
        equipTrinket,
        lowSwoosh,
        menuIn,
        menuOut,
        gold,
        buttonNope,
        fanfare,
        powerUp,
        create,
        materialGet,
        obvitixSign,
        stamp,
        gems,
        bossFight,
        defeat,
        xp,
        menuInSmall,
        menuOutSmall,
        shopIn,
        shopOut,
        achievement,
        doom,
        toBattle,
        toMap,
        toObvitix,
        patronMode,
        criticalHit,
        poorAttack
    }

    public AudioClip[] mObvitixMusic;
    public AudioClip[] mBattleMusic;

    bool mbInside = false;

    /// <summary>
    /// While this is set, music fading in Update is paused. It is cleared once the source stops,
    /// and fading then raises the muted layers again.
    /// </summary>
    AudioSource mWaitingForAudio;

    bool mbResumingMusic = false;

    /// <summary>
    /// Per-layer targets from 0 to 1, indexed like mMusicAudioSource and multiplied by the music
    /// option volume when fading.
    /// </summary>
    public float[] mTargetMusicVolume;

    AudioLowPassFilter mLowPassFilter;

    public float mMinCutoff, mMaxCuttoff;

    /// <summary>
    /// Seconds the splash intro plays before Update switches to the loop.
    /// </summary>
    float mTitleLoopDelay;

    // Use this for initialization
    void Awake()
    {
        Instance = this;
        mCurrentlyPlaying = eMusic.numMusicClips;
        // The filter sits only on the background source.
        mLowPassFilter = mMusicAudioSource[0].GetComponent<AudioLowPassFilter>();
    }

    void Start ()
    {
        mTargetMusicVolume = new float[2];
        mTargetMusicVolume[0] = cOptions.Instance.mMusicVolume;
        mTargetMusicVolume[1] = cOptions.Instance.mMusicVolume;

        mTitleLoopDelay = 2.9f;
    }


    // Update is called once per frame
    void Update()
    {
        // When the background stops: results hands over to map music, the two looped tracks
        // restart both layers together, and other tracks restart only the background.
        if (mCurrentlyPlaying != eMusic.numMusicClips && !mMusicAudioSource[0].isPlaying)
        {
            if (mCurrentlyPlaying == eMusic.results)
            {
                PlayMusic(eMusic.map);
            }
            else if (mCurrentlyPlaying == eMusic.obvitix || mCurrentlyPlaying == eMusic.inGame) //Looped music
            {
                mMusicAudioSource[0].Play();
                mMusicAudioSource[1].Play(); //Unpause the Foreground
            }
            else
            {
                mMusicAudioSource[0].Play();
            }
            
        }
        //Play the looped intro track
        if (mCurrentlyPlaying == eMusic.splashIntro) 
        {
            // After 2.9 seconds the background, which already holds the loop clip, restarts at
            // full target. The state becomes splashLoop, so this branch runs once.
            mTitleLoopDelay -= Time.deltaTime;
            if (mTitleLoopDelay <= 0.0f)
            {
                mMusicAudioSource[0].Stop();
                mTargetMusicVolume[0] = 1.0f;
                mCurrentlyPlaying = eMusic.splashLoop;
                mMusicAudioSource[0].Play();
            }
        }
        

        //Music control
        if (cGame.Instance != null)
        {
            // At a threat of 0.5 the cutoff is halfway between min and max, the background targets
            // 0.75 and the foreground 0.5. At a threat of 0 they target 0.5 and 1.
            float threatLevel = cGame.Instance.GetThreatLevel();
            mLowPassFilter.cutoffFrequency = mMinCutoff + (mMaxCuttoff - mMinCutoff) * threatLevel;
            mTargetMusicVolume[0] = threatLevel * 0.5f + 0.5f;
            mTargetMusicVolume[1] = 1.0f - threatLevel;
        }

        if (cOptions.Instance.mbMusic)
        {
            if (mWaitingForAudio == null)
            {
                //Fade in and out 
                for (int i = 0; i < mMusicAudioSource.Length; i++)
                {
                    // Volume moves by Time.deltaTime per frame, so going from 0 to 1 takes about a
                    // second. Min and Max stop it at the target.
                    if (mMusicAudioSource[i].volume < mTargetMusicVolume[i] * cOptions.Instance.mMusicVolume)
                    {
                        mMusicAudioSource[i].volume = Mathf.Min(mMusicAudioSource[i].volume + Time.deltaTime, mTargetMusicVolume[i] * cOptions.Instance.mMusicVolume);
                    }
                    else if (mMusicAudioSource[i].volume > mTargetMusicVolume[i] * cOptions.Instance.mMusicVolume)
                    {
                        mMusicAudioSource[i].volume = Mathf.Max(mMusicAudioSource[i].volume - Time.deltaTime, mTargetMusicVolume[i] * cOptions.Instance.mMusicVolume);
                    }
                }
            }
            else if (!mWaitingForAudio.isPlaying)
            {
                mWaitingForAudio = null;
            }
        }
    }
    /// <summary>
    /// Indexes mClip by the enum value, so mClip must follow eSound order.
    /// </summary>
    public void PlayClip(eSound zClipIndex, bool zbPauseMusic = false)
    {
        if (!cOptions.Instance.mbSFX)
        {
            return;
        }
        PlayClip(mClip[(int)zClipIndex], zbPauseMusic);
    }
    public void PlayClip(AudioClip zClip, bool zbPauseMusic = false)
    {
        if (!cOptions.Instance.mbSFX)
        {
            return;
        }
        // When every effect source is busy, the sound is dropped.
        AudioSource source = FindFreeAudioSource();
        if (source != null)
        {
            source.clip = zClip;
            // A random pitch from 0.9 to 1.1 varies repeated sounds. The fixed-pitch overload
            // below does not do this.
            source.pitch = Random.Range(0.9f, 1.1f);
            source.Play();
            if (zbPauseMusic)
            {
                mMusicAudioSource[0].volume = 0.0f;
                mMusicAudioSource[1].volume = 0.0f;
                mWaitingForAudio = source;
            }
        }
    }

    public void PlayClip(eSound zClipIndex, float zPitch)
    {
        if (!cOptions.Instance.mbSFX)
        {
            return;
        }
        AudioSource source = FindFreeAudioSource();
        if (source != null)
        {
            source.clip = mClip[(int)zClipIndex];
            source.pitch = zPitch;
            source.Play();
        }
    }

    public void PlayMusic(eMusic zClip)
    {
        if (!cOptions.Instance.mbMusic)
        {
            return;
        }
        // Asking for the track already playing does nothing, so it is not restarted.
        if (zClip != mCurrentlyPlaying)
        {
            mCurrentlyPlaying = zClip;
            // Clips come from mMusicClip in enum order. Obvitix and inGame then replace them with
            // their two-layer pairs.
            mMusicAudioSource[0].clip = mMusicClip[(int)zClip];
            mLowPassFilter.enabled = false;
            mMusicAudioSource[0].volume = cOptions.Instance.mMusicVolume;
            mTargetMusicVolume[0] = 1.0f;
            if (zClip == eMusic.obvitix) 
            {
                mMusicAudioSource[0].Stop();
                mMusicAudioSource[1].Stop();
                mMusicAudioSource[0].clip = mObvitixMusic[0];
                mMusicAudioSource[1].clip = mObvitixMusic[1];
                // The foreground targets 0 here, so Update fades it out until a later call raises
                // the target.
                mTargetMusicVolume[1] = 0.0f;
                mMusicAudioSource[1].Play();
            }
            else if (zClip == eMusic.inGame)
            {
                mMusicAudioSource[0].Stop();
                mMusicAudioSource[1].Stop();
                mMusicAudioSource[0].clip = mBattleMusic[0];
                mMusicAudioSource[1].clip = mBattleMusic[1];
                mTargetMusicVolume[1] = 0.0f;
                mLowPassFilter.enabled = true;
                // Starts at mMaxCuttoff until Update sets the cutoff from the threat level.
                mLowPassFilter.cutoffFrequency = mMaxCuttoff;
                mMusicAudioSource[1].Play();
            }
            else if (zClip == eMusic.map)
            { //Turn off the foreground track
                mMusicAudioSource[1].Stop();
            }
            else if (zClip == eMusic.results) 
            {
                mMusicAudioSource[1].Stop();
            }
            else if (zClip == eMusic.splashIntro)
            {
                // The loop starts silent on the background while the intro plays on the
                // foreground.
                mMusicAudioSource[0].clip = mMusicClip[(int)eMusic.splashLoop];
                mMusicAudioSource[0].volume = 0.0f;
                mTargetMusicVolume[0] = 0.0f;
                mMusicAudioSource[0].Play();
                mMusicAudioSource[1].clip = mMusicClip[(int)eMusic.splashIntro];
                mMusicAudioSource[1].volume = 1.0f;
                mTargetMusicVolume[1] = 1.0f;
                mMusicAudioSource[1].Play();
                mTitleLoopDelay = 2.9f;
            }
            // Every new track ends by starting the background source.
            mMusicAudioSource[0].Play();
        }
    }

    /// <summary>
    /// Only changes targets, so Update fades the change in. While a game is running, Update
    /// overwrites these targets every frame from the threat level.
    /// </summary>
    public void SetInside(bool zbInside)
    {
        if (zbInside)
        {
            mTargetMusicVolume[0] = 0.3f;
            mTargetMusicVolume[1] = 1.0f;
        }
        else
        {
            mTargetMusicVolume[0] = 1.0f;
            mTargetMusicVolume[1] = 0.4f;
        }
    }

    public void StopMusic()
    {
        mMusicAudioSource[0].Stop();
        mMusicAudioSource[1].Stop();
        // Resetting this stops Update from restarting music. It also lets PlayMusic start any
        // track, even the one that was just playing.
        mCurrentlyPlaying = eMusic.numMusicClips;
    }

    AudioSource FindFreeAudioSource()
    {
        for (int i = 0; i < mFXAudioSource.Length; i++)
        {
            if (mFXAudioSource[i].isPlaying == false)
            {
                return mFXAudioSource[i];
            }
        }
        return null;
    }

    public void SetMusicVolume(float zVolume)
    {
        // Obvitix music sets only the layer targets, so the fade in Update applies the new
        // volume. Other music sets the volume on source 0 directly.
        if (mCurrentlyPlaying == eMusic.obvitix) 
        { //Special setting for obvitix
            if(cObvitix.Instance!=null)
            { //At Obvitix, flip music loop
                mTargetMusicVolume[0] = 1.0f;
                mTargetMusicVolume[1] = 0.4f;
            }
            else
            {
                mTargetMusicVolume[0] = 0.3f;
                mTargetMusicVolume[1] = 1.0f;
            }
        }
        else
        {
            mMusicAudioSource[0].volume = zVolume;
        }
        

        // A volume of exactly 0 clears mbMusic, which makes PlayMusic return early until a
        // non-zero volume is set.
        if (zVolume == 0.0f)
        {
            StopMusic();
            cOptions.Instance.mbMusic = false;
        }
        else
        {
            cOptions.Instance.mbMusic = true;
            // Restarts playback only if the background was stopped. The foreground starts only if
            // it has a clip.
            if (!mMusicAudioSource[0].isPlaying)
            {
                mMusicAudioSource[0].Play();
                if (mMusicAudioSource[1].clip != null)
                {
                    mMusicAudioSource[1].Play();
                }
            }
        }
        // Stored last; Update multiplies the targets by this value.
        cOptions.Instance.mMusicVolume = zVolume;
    }

    public void SetSFXVolume(float zVolume)
    {
        foreach (AudioSource audioSource in mFXAudioSource)
        {
            audioSource.volume = zVolume;
        }
        // Zero disables effects through the option flag, and the sources are left at volume 0.
        if (zVolume == 0.0f)
        {
            cOptions.Instance.mbSFX = false;
        }
        else
        {
            //Play a sound from the dummy audio source
            cOptions.Instance.mbSFX = true;
            // Played after mbSFX is set to true, because PlayClip returns early while that flag is
            // false.
            Instance.PlayClip(eSound.lowSwoosh);
        }
        cOptions.Instance.mSFXVolume = zVolume;
    }
}
