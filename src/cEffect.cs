/*
 * Drives a one-shot visual effect that registers with the effect manager, optionally flies toward
 * a target along a sideways-bowed path, plays delayed sounds and camera shake, then settles the
 * attached attack in End. Awake and Start gather child particles, sprites, slashes, arcs and audio
 * sources. Update runs timing while active. After End, the object stays until every particle,
 * slash, arc and sound has finished, then destroys itself.
 */
using UnityEngine;

public class cEffect : MonoBehaviour
{
    public float mTimeout;
    float mTimer;
    ParticleSystem[] mParticles;
    cSlash[] mSlashes;
     cArc[] mArcs;
    GameObject mTarget;
    public float mSpeed;
    float mRatio;
    Vector3 mStartPos;
    public cAttack mAttack;
    public Vector3 mArc;
    public bool mbRandomArc;
    bool mbActive;
    cDude mDude;
    AudioSource[] mAudio;
    public float[] mAudioDelay;
    bool mbPlayAudio;

    SpriteRenderer[] mSpriteRenderer;
    bool[] mbDebug;

    public float mCameraShakeDelay;
    public float mCameraShakeMagnitude;
    public float mCameraShakeDuration;
    bool mbShaken;

    void Awake()
    {
        if( cEffectManager.Instance != null )
        {
            cEffectManager.Instance.AddEffect( this );
        }

		if( cOptions.Instance != null )
		{
			mbPlayAudio = cOptions.Instance.mbSFX;
		}
		else
		{
			mbPlayAudio = true;
		}
        mParticles = gameObject.GetComponentsInChildren<ParticleSystem>();
        mSpriteRenderer = gameObject.GetComponentsInChildren<SpriteRenderer>();
        // Records which check last found something still alive, one slot each for particles,
        // slashes and arcs.
        mbDebug = new bool[4];
    }

    void Start()
    {
        mSlashes = gameObject.GetComponentsInChildren<cSlash>();
        mArcs = gameObject.GetComponentsInChildren<cArc>();
        mAudio = gameObject.GetComponents<AudioSource>();
        // A missing or wrong-length delay array is replaced by zeros, so every source plays on the
        // first active frame.
        if( mAudio.Length != mAudioDelay.Length )
        {
            mAudioDelay = new float[mAudio.Length];
        }
        // Each axis becomes a random value between its negative and positive, e.g. an x of 2
        // becomes anything from -2 to 2.
        if( mbRandomArc )
        {
            mArc.x = Random.Range( -mArc.x, mArc.x );
            mArc.y = Random.Range( -mArc.y, mArc.y );
        }
        mbActive = true;
    }

    void Update()
    {
        if( mbActive )
        {
            
            mTimer += Time.deltaTime;
            // End does not stop this frame's audio below, which still runs once after timing out;
            // the flight stops, so an arrival in the same frame does not end the effect again.
            if (mTimer >= mTimeout)
            {
                Debug.Log("Effect " + this.name + " timed out");
                End();
            }

            if( !mbShaken && mCameraShakeMagnitude > 0 && mTimer >= mCameraShakeDelay )
            {
                Shake();
            }

            // Runs only after SetTarget gave a target; with mSpeed 2 the ratio reaches 1 after
            // half a second.
            if (mbActive && mTarget != null && mRatio < 1)
            {
                mRatio += Time.deltaTime * mSpeed;
                if( mRatio >= 1 )
                {
                    // Arrival snaps onto the target, stops emitting and hides sprites;
                    // already-emitted particles can still keep the object alive after End.
                    transform.position = mTarget.transform.position - Vector3.forward;
                    foreach (ParticleSystem P in mParticles)
                    {
                        P.Stop();
                    }
                    foreach (SpriteRenderer S in mSpriteRenderer)
                    {
                        S.enabled = false;
                    }
                    End();
                }
                else
                {
                    Vector3 vPos = Vector3.Lerp( mStartPos, mTarget.transform.position - Vector3.forward, mRatio );
                    // The sine is zero at both ends and peaks at ratio 0.5, so the path bows out
                    // by exactly mArc at mid-flight.
                    vPos.x += Mathf.Sin( mRatio * Mathf.PI ) * mArc.x;
                    vPos.y += Mathf.Sin( mRatio * Mathf.PI ) * mArc.y;
                    transform.position = vPos;
                }
            }

            if( mAudio.Length > 0 && mbPlayAudio )
            {
                for( int i = 0; i < mAudio.Length; i++ )
                {
                    if( mAudioDelay[i] <= mTimer && mAudio[i] != null )
                    {
                        float tScale = Random.Range( 0.9f, 1.1f );
                        // Pitch and volume are multiplied onto the source's current values,
                        // varying pitch by up to ten percent.
                        mAudio[i].pitch *= tScale;
                        if (cOptions.Instance != null)
                        {
                            mAudio[i].volume *= cOptions.Instance.mSFXVolume;
                        }

                        mAudio[i].Play();
                        // Pushes the delay far beyond the timer so the source does not replay on
                        // later frames.
                        mAudioDelay[i] = 999;
                    }
                }
            }
        }
        else if( !AreParticlesActive() && !IsAnimationPlaying() && !AreSlashesActive() && !AreArcsActive() && !IsAudioPlaying() )
        {
            Destroy( gameObject );
        }
    }

    public bool IsActive()
    {
        return mbActive;
    }

    bool AreParticlesActive()
    {
        if( mParticles != null )
        {
            foreach( ParticleSystem P in mParticles )
            {
                if( P.IsAlive() )
                {
                    mbDebug[0] = true;
                    return true;
                }
            }
        }
        mbDebug[0] = false;
        return false;
    }

    bool AreSlashesActive()
    {
        if( mSlashes != null )
        {
            foreach( cSlash S in mSlashes )
            {
                if( S.mbActive )
                {
                    mbDebug[1] = true;
                    return true;
                }
            }
        }
        mbDebug[1] = false;
        return false;
    }

    bool AreArcsActive()
    {
        if( mArcs != null )
        {
            foreach( cArc A in mArcs )
            {
                // Unity's null check is true for destroyed objects, so this holds until every arc
                // has been destroyed.
                if( A != null )
                {
                    mbDebug[2] = true;
                    return true;
                }
            }
        }
        mbDebug[2] = false;
        return false;
    }

    bool IsAnimationPlaying()
    {
        return false;
    }

    bool IsAudioPlaying()
    {
        foreach( AudioSource A in mAudio )
        {
            if( A.isPlaying )
            {
                return true;
            }
        }
        return false;
    }

    public void PlayParticleEffect( ParticleSystem zParticle )
    {
        zParticle.Play();
    }

    public void SetTarget( GameObject zTarget, cDude zDude = null )
    {
        mDude = zDude;
        mTarget = zTarget;
        // Taken one unit down on z, matching the offset applied to the target's position during
        // flight.
        mStartPos = transform.position - Vector3.forward;
    }
    
    public void SetTarget( cDude zDude )
    {
        mDude = zDude;
    }

    public void End()
    {
        if( cEffectManager.Instance != null )
        {
            cEffectManager.Instance.RemoveEffect( this );
        }
        mbActive = false;
        if( mAttack != null )
        {
            if (mTarget != null)
            {
                mAttack.CreateHitEffect(mDude);
            }
            else if (mDude != null)
            {
                mAttack.Hit(mDude);
            }
            else
            {
                mAttack.Charged();
            }
        }
        if( mCameraShakeMagnitude > 0 && !mbShaken )
        {
            Shake();
        }
    }

    void Shake()
    {
        cCamera.Instance.SetShake( mCameraShakeMagnitude, mCameraShakeDuration );
        mbShaken = true;
    }
}
