/*
 * Builds and animates a ribbon mesh between two transforms, drawn as an arc. GenerateMesh
 * allocates the vertex, spine, UV and index arrays and builds the strip. Update then counts down
 * an optional delay, a lifetime timer and a jitter timer. On each jitter tick UpdateMesh reshapes
 * the same arrays with a random bow and lateral noise, and can swap the material and UV offset.
 * Start and end effect objects are spawned when the mesh is generated, and the end effect follows
 * the last spine point. Once the arc is inactive and its timer is below 0.5, the object destroys
 * itself.
 */
using UnityEngine;

public class cArc : MonoBehaviour
{
    private MeshFilter mFilter;
    private MeshRenderer mRenderer;
    public AnimationCurve mProfile;//Shape of the arc
    public float mWidth;
    /// <summary>
    /// Number of quads along the arc, so the mesh has mSegments+1 vertex pairs and mSegments+1
    /// spine points.
    /// </summary>
    public int mSegments;
    public Transform mStart;
    public Transform mEnd;
    public Material[] mMaterial;
    //Don't need to successively allocate arrays
    private Vector3[] mVert;
    private Vector3[] mSpine;
    private Vector2[] mUV;
    private int[] mIndex;
    private Vector3 mDir;
    private Vector3 mRight;
    private Mesh mMesh;
    public GameObject mStartEffectObj;
    public GameObject mEndEffectObj;
    public bool mbActive;
    public float mTimer;
    public float mJitterFrequency;
    public float mJitterVariance;
    /// <summary>
    /// Starts at zero, so the first active frame after the delay reshapes at once.
    /// </summary>
    private float mJitterTimer;
    public float mLatVariance;
    public float mWidthVariance;
    /// <summary>
    /// When set, the last spine point stays exactly on mEnd and is not bowed or jittered.
    /// </summary>
    public bool mbClampEnd;
    public float mMaxArc;
    public float mMinArc;
    public float mScrollSpeed;
    public float mDelay;//Allows the arc to be delayed
    public bool mbPermanent;
    void Awake()
    {
        mFilter = gameObject.GetComponent<MeshFilter>();
        mRenderer = gameObject.GetComponent<MeshRenderer>();
        mRenderer.sortingLayerName = "Effects";
        mRenderer.sortingOrder = 50;
    }

    // Start is called before the first frame update
    void Start()
    {
        // With a delay, mesh generation is left to Update until the delay runs out. An inactive
        // arc waits for an explicit GenerateMesh call, which is how cAttack starts one.
        if(mbActive && mDelay == 0.0f)
        {
            GenerateMesh();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if(mbActive)
        {
            if(mDelay > 0.0f)
            {
                mDelay -= Time.deltaTime;
                if(mDelay <= 0.0f)
                {
                    GenerateMesh();
                }
            }
            else
            {
                mTimer -= Time.deltaTime;
                // A permanent arc keeps jittering even after its timer goes negative.
                if(mTimer <= 0.0f && !mbPermanent)
                {
                    mbActive = false;
                }
                else
                {
                    mJitterTimer -= Time.deltaTime;
                    if(mJitterTimer <= 0.0f)
                    {
                        UpdateMesh();
                        // Adding rather than assigning carries any overshoot into the next
                        // interval: a timer of -0.02 with a frequency of 0.1 and no variance gives
                        // 0.08.
                        mJitterTimer += mJitterFrequency + Random.Range(-mJitterVariance, mJitterVariance);
                    }
                    if(mScrollSpeed != 0.0f)
                    {
                        ScrollUVs();
                    }
                }
                if(mEndEffectObj != null)
                {
                    // mEndEffectObj is the spawned copy here (see GenerateMesh), placed at the
                    // last spine point converted back to world space.
                    mEndEffectObj.transform.position = transform.TransformPoint(mSpine[mSpine.Length - 1]);
                }
            }
        }
        else if(mTimer < 0.5f)
        {
            // This is reached after the timer runs out. An arc that never became active and has a
            // larger timer stays alive.
            Destroy(gameObject);
        }
    }

    public void GenerateMesh()
    {
        mRenderer.sortingLayerName = "Effects";
        mDir = mEnd.position - mStart.position;
        mDir.Normalize();
        // The cross product with the Z axis gives a sideways direction in the XY plane,
        // perpendicular to the arc, which is used to widen the strip.
        mRight = Vector3.Cross(mDir, Vector3.forward);
        mVert = new Vector3[mSegments*2+2];
        mSpine = new Vector3[mSegments+1];
        mUV = new Vector2[mVert.Length];
        mMesh = mFilter.mesh;
        mMesh.MarkDynamic();
        for(int i=0;i<mVert.Length;i+=2)
        {
            // The divisor is the pair count mSegments+1 rather than mSegments, so the last pair
            // stops short of mEnd: with 4 segments the pairs sit at 0, 0.2, 0.4, 0.6 and 0.8.
            // UpdateMesh divides by mSegments and reaches 1.0.
            float ratio = (float)(i/2) / (float)(mVert.Length/2);
            Vector3 middle = transform.InverseTransformPoint(Vector3.Lerp(mStart.position, mEnd.position, ratio));
            mVert[i] = middle - mRight*mWidth*mProfile.Evaluate(ratio);
            mVert[i+1] = middle + mRight*mWidth*mProfile.Evaluate(ratio);
        }
        SetUVS();
        // Each segment joins vertex pairs k and k+1 with two triangles, (k0,k2,k1) and (k1,k2,k3),
        // which takes six indices per segment.
        mIndex = new int[mSegments*6];
        int index = 0;
        for(int i=0;i<mIndex.Length;i+=6)
        {
            mIndex[i] = index;
            mIndex[i+1] = index+2;
            mIndex[i+2] = index+1;
            mIndex[i+3] = index+1;
            mIndex[i+4] = index+2;
            mIndex[i+5] = index+3;
            index += 2;
        }
        mRenderer.material = mMaterial[0];
        mMesh.vertices = mVert;
        mMesh.uv = mUV;
        mMesh.SetTriangles(mIndex, 0);
        mbActive = true;
        if(mStartEffectObj != null)
        {
            GameObject obj = (GameObject)Instantiate(mStartEffectObj, mStart.position, Quaternion.identity);
            // The start effect is parented to mStart so it moves with it.
            obj.transform.SetParent(mStart);
        }
        if(mEndEffectObj != null)
        {
            // The prefab reference is replaced by the spawned copy, which Update then moves each
            // frame.
            mEndEffectObj = (GameObject)Instantiate(mEndEffectObj, mEnd.position, Quaternion.identity);
        }
    }

    private void UpdateMesh()
    {
        mDir = mEnd.position - mStart.position;
        mDir.Normalize();
        mRight = Vector3.Cross(mDir, Vector3.forward);
        // One bow height is drawn per reshape and shared by every point.
        float arcHeight = Random.Range(mMinArc, mMaxArc);
        for(int i=0;i<mSpine.Length;i++)
        {
            float ratio = (float)i / (float)mSegments;
            float vari = Random.Range(-mLatVariance, mLatVariance);
            mSpine[i] = transform.InverseTransformPoint(Vector3.Lerp(mStart.position, mEnd.position, ratio));
            // The first point never moves, and the last moves too unless mbClampEnd is set. The
            // sine bow is zero at both ends and peaks in the middle, so ratio 0.5 gets the full
            // arcHeight.
            if(i != 0 && (!mbClampEnd || i != mSpine.Length-1))
            {
                mSpine[i] += mRight*(Mathf.Sin(ratio * Mathf.PI) * arcHeight);
                mSpine[i] += mRight*vari;
            }
        }
        int spineIndex = 0;
        for(int i=0;i<mVert.Length;i+=2)
        {
            float ratio = (float)(i/2) / (float)mSegments;
            // Width only grows, from mWidth up to mWidth+mWidthVariance, and is drawn fresh for
            // each pair.
            float vari = mWidth + Random.Range(0.0f, mWidthVariance);
            mVert[i] = mSpine[spineIndex] - mRight*vari*mProfile.Evaluate(ratio);
            mVert[i+1] = mSpine[spineIndex] + mRight*vari*mProfile.Evaluate(ratio);
            spineIndex++;
        }
        // With more than one material, each reshape picks one at random and rebuilds the UVs with
        // a random U offset in 0..1, which drops any scroll built up by ScrollUVs.
        if(mMaterial.Length > 1)
        {
            mRenderer.material = mMaterial[Random.Range(0, mMaterial.Length)];
            float offset = Random.value;
            SetUVS(offset);
            mMesh.uv = mUV;
        }
        mMesh.vertices = mVert;
    }

    private void SetUVS(float zOffset = 0.0f)
    {
        // U runs from 1 down along the arc, plus zOffset, and V is 0 on one edge and 1 on the
        // other. As in GenerateMesh the divisor is the pair count, so with 4 segments U goes 1.0,
        // 0.8, 0.6, 0.4, 0.2.
        for(int i=0;i<mUV.Length-1;i+=2)
        {
            float ratio = (float)(i/2) / (float)(mUV.Length/2);
            mUV[i] = new Vector2(1.0f-ratio+zOffset, 0.0f);
            mUV[i+1] = new Vector2(1.0f-ratio+zOffset, 1.0f);
        }
    }

    private void ScrollUVs()
    {
        for(int i=0;i<mUV.Length;i++)
        {
            // The scroll accumulates every frame until SetUVS resets it.
            mUV[i].x += mScrollSpeed * Time.deltaTime;
        }
        mMesh.uv = mUV;
    }
}
