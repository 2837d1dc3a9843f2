/*
 * Renders a slash strip that sweeps open along a curved path from mStart to mEnd and then
 * collapses. Awake adds its own mesh components and Start builds the mesh. After mDelay seconds,
 * Update snaps vertex pairs to full width from start to end, then lerps every vertex back to the
 * centreline and clears mbActive. Each pair starts collapsed on the path bent sideways by mArc,
 * and its target is spread by mProfile times mWidth.
 */
using UnityEngine;

public class cSlash : MonoBehaviour
{
	MeshFilter mFilter;
	MeshRenderer mRenderer;
	public float mWidth;
	public int mSegments;
	public AnimationCurve mProfile;
	public AnimationCurve mArc;

	public Transform mStart;
	public Transform mEnd;
	public Material mMaterial;

	private Vector3[] mVert;
	private Vector3[] mVertTarget;
	private Vector3[] mStartVert;
	private Vector2[] mUV;
	private int[] mIndex;
	private Vector3 mDir;
	private Vector3 mRight;
	private Mesh mMesh;
	public float mSpeed;
	public float mFadeSpeed;
	public float mDelay;

	private float mAppear;
	private float mDisappear;
	private bool mbAppearing;

	public bool mbActive = false;

	private float mTimer;
	public bool mbScroll;
	public bool mbFadeEnds = false;

	void Awake()
	{
		mFilter = gameObject.AddComponent<MeshFilter>();
		mRenderer = gameObject.AddComponent<MeshRenderer>();

		mRenderer.sortingLayerName = "Effects";
	}

	void Start()
	{
		GenerateMesh();

		mbAppearing = true;

		mbActive = true;
	}

	void Update ()
	{
		if( mbActive )
		{
			mTimer += Time.deltaTime;
			if( mTimer > mDelay )
			{
				// Appear till done
				if( mbAppearing )
				{
					// mSpeed is in fractions of the strip per second, e.g. 4 reveals it in 0.25
					// seconds; pairs whose position along the strip is at most mAppear take their
					// target.
					mAppear = Mathf.Clamp01( mAppear + mSpeed * Time.deltaTime );

					for( int i = 0; i < mVert.Length; i++ )
					{
						float vRatio = (float)( i / 2 ) / (float)mSegments;

						if( vRatio <= mAppear )
						{
							mVert[i] = mVertTarget[i];
						}

						if( mbScroll )
						{
							// How much of the point is visible
							float vVisible = Mathf.Clamp01( vRatio / mAppear );

							// When scrolling, u goes from 1 at the start to 0 at the leading
							// revealed pair, stretching the texture over just the visible part.
							mUV[i].x = 1f - vVisible;
						}
					}

					if( mAppear == 1 )
					{
						mbAppearing = false;
					}
				}
				// Disappear till done
				else
				{
					// Fades over 1 / mFadeSpeed seconds, e.g. 0.5 s at 2; Clamp01 returns exactly
					// 1, so the equality check below is reached.
					mDisappear = Mathf.Clamp01( mDisappear + Time.deltaTime * mFadeSpeed );


					for( int i = 0; i < mVert.Length; i++ )
					{
						mVert[i] = Vector3.Lerp( mVertTarget[i], mStartVert[i], mDisappear );
					}
					if( mDisappear == 1 )
					{
						mbActive = false;
					}
				}


				mMesh.vertices = mVert;
				mMesh.uv = mUV;
			}
		}
	}

	void GenerateMesh()
	{
		mDir = mEnd.position - mStart.position;
		mDir.Normalize();

		// Perpendicular to the path within the XY plane, used as the sideways axis for both width
		// and arc.
		mRight = Vector3.Cross( mDir, Vector3.forward );

		mVert = new Vector3[ mSegments * 2 + 2 ];
		mVertTarget = new Vector3[ mVert.Length ];
		mStartVert = new Vector3[ mVert.Length ];
		mUV = new Vector2[ mVert.Length ];

		mMesh = mFilter.mesh;
		mMesh.MarkDynamic();


		for( int i = 0; i < mVert.Length ; i+=2 )
		{
			// i / 2 is integer division giving the pair index, e.g. with 4 segments i = 5 is pair
			// 2 at ratio 0.5.
			float vRatio = (float)( i / 2 ) / (float)mSegments;

			// Local point position
			Vector3 vCenter = transform.InverseTransformPoint( Vector3.Lerp( mStart.position, mEnd.position, vRatio ) );

			// Start all verts at the same point
			mVert[i] = vCenter + mRight * mArc.Evaluate( vRatio );
			mVert[i+1] = vCenter + mRight * mArc.Evaluate( vRatio );

			mStartVert[ i ] = new Vector3( mVert[i].x, mVert[i].y, mVert[i].z );
			mStartVert[ i+1 ] = new Vector3( mVert[i+1].x, mVert[i+1].y, mVert[i+1].z );

			mVertTarget[i] = vCenter - mRight * mProfile.Evaluate( vRatio ) * mWidth + mRight * mArc.Evaluate( vRatio );
			mVertTarget[i+1] = vCenter + mRight * mProfile.Evaluate( vRatio ) * mWidth + mRight * mArc.Evaluate( vRatio );
		}
		// Setup UV
		for( int i = 0; i < mUV.Length - 1 ; i+=2 )
		{
			if( mbScroll )
			{
				mUV[i] = Vector2.zero; // Top
				mUV[i+1] = Vector2.up; // Bottom
			}
			else
			{
				float vRatio = (float)( i / 2 ) / (float)mSegments;
				mUV[i] = new Vector2( 1 - vRatio, 0 ); // Top
				mUV[i+1] = new Vector2( 1 - vRatio, 1 ); // Bottom
			}
		}

		mIndex = new int[ mSegments * 6 ];
		int vCount = 0;
		// The triangles (v, v+2, v+1) and (v+1, v+2, v+3) join pair k to pair k+1.
		for( int i = 0; i < mIndex.Length ; i+=6 )
		{
			mIndex[i] = vCount;
			mIndex[i + 1] = vCount + 2;
			mIndex[i + 2] = vCount + 1;

			mIndex[i + 3] = vCount + 1;
			mIndex[i + 4] = vCount + 2;
			mIndex[i + 5] = vCount + 3;
			vCount += 2;
		}

		mRenderer.material = mMaterial;

		mMesh.vertices = mVert;
		mMesh.uv = mUV;
		mMesh.SetTriangles( mIndex, 0 );
	}

	/// <summary>
	/// Editor preview of the arc in world space, coloured red to yellow; the first and last points
	/// are the raw mStart and mEnd positions without the arc offset.
	/// </summary>
	void OnDrawGizmos()
	{
		Vector3 vDir = mEnd.position - mStart.position;
		vDir.Normalize();

		Vector3 vRight = Vector3.Cross( vDir, Vector3.forward );

		Vector3 vPoint = mStart.position;
		Vector3 vLastPoint = mStart.position;

		for( int i = 1; i < mSegments; i++ )
		{
			float vRatio = (float)i / (float)mSegments;
			Gizmos.color = Color.Lerp( Color.red, Color.yellow, vRatio );

			vPoint = Vector3.Lerp( mStart.position, mEnd.position, vRatio );
			vPoint += vRight * mArc.Evaluate( vRatio );

			Gizmos.DrawLine( vLastPoint, vPoint );

			vLastPoint = vPoint;

		}
		Gizmos.color = Color.yellow;
		Gizmos.DrawLine( vLastPoint, mEnd.position );
	}
}
