/*
 * Draws an expanding flat ring as a strip of quads between an inner and an outer circle. Start
 * builds the mesh once. Update then moves the vertices each frame by sampling the radius and width
 * curves over mLife seconds. When time is up it hides the renderer, without destroying the object.
 */
using UnityEngine;
using System.Collections.Generic;

public class cRing : MonoBehaviour
{
	private Vector3[] mVerts;
	private Vector3[] mVertsBase;
	private Vector2[] mUVs;
	private int[] mIndeces;
	private List<Vector3> mVertList;
	public float mTile;
	public int mNumSegments;
	private Mesh mMesh;

	public AnimationCurve mRadiusOverTime;
	public AnimationCurve mWidthOverTime;

	public float mLife;
	public float mRadius;
	public float mWidth;

	private float mTimer;
	private float mRatio;

	MeshFilter mMeshFilter;
	MeshRenderer mMeshRenderer;

	void Start()
	{
		mMeshFilter = GetComponent<MeshFilter>();
		mMeshRenderer = GetComponent<MeshRenderer>();

		mMeshRenderer.sortingLayerName = "Effects";
		mMeshRenderer.sortingOrder = 50;


		mVertList = new List<Vector3>();

		GenerateMesh();
	}

	void Update ()
	{
		if( mTimer < mLife )
		{
			mTimer += Time.deltaTime;

			UpdateVerts();

			if( mTimer >= mLife )
			{
				mMeshRenderer.enabled = false;
			}
		}
	}

	void UpdateVerts()
	{
		// Normalized time, so the curves' values at 0 and 1 give the ring's start and end shape.
		mRatio = Mathf.Clamp01( mTimer / mLife );

		mRadius = mRadiusOverTime.Evaluate( mRatio );
		mWidth = mWidthOverTime.Evaluate( mRatio );

		for( int i = 0 ; i < mVerts.Length / 2 ; i++ )
		{
			mVerts[ i * 2 ] = mVertsBase[i] * mRadius;

			mVerts[ i * 2 + 1 ] = mVertsBase[i] * ( mRadius + mWidth );

			mMesh.vertices = mVerts;
		}
	}

	void GenerateMesh()
	{
		mMesh = mMeshFilter.mesh;

		mMeshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		mMeshRenderer.receiveShadows = false;

		// Each base point is (0,1,0) rotated by i * 2π / mNumSegments, going counter-clockwise
		// from the top; the extra point repeats the first so the seam gets its own UVs.
		float vDiv = Mathf.PI * 2f/(float)mNumSegments;

		mVertsBase = new Vector3[mNumSegments + 1];
		for( int i = 0; i < mVertsBase.Length; i++ )
		{
			float vSin = Mathf.Sin( vDiv * i );
			float vCos = Mathf.Cos( vDiv * i );
			
			Vector3 vPoint = new Vector3( 0, 1, 0 );
			
			float vTX = vPoint.x;
			float vTY = vPoint.y;
			vPoint.x = ( vCos * vTX ) - (vSin * vTY);
			vPoint.y = ( vCos * vTY ) + (vSin * vTX);
			
			mVertsBase[i] = vPoint;
		}
		mVertsBase[ mVertsBase.Length - 1 ] = mVertsBase[0];

		mRadius = mRadiusOverTime.Evaluate( 0 );
		mWidth = mWidthOverTime.Evaluate( 0 );

		// Even indices are inner vertices and odd ones outer; e.g. 4 segments give 5 base points
		// and 10 vertices.
		mVerts = new Vector3[ ( mNumSegments + 1 ) * 2 ];
		for( int i = 0; i < mVertsBase.Length; i++ )
		{
			mVerts[ i * 2 ] = mVertsBase[i] * mRadius;
			
			mVerts[ i * 2 + 1 ] = mVertsBase[i] * ( mRadius + mWidth );
		}
		mMesh.vertices = mVerts;


		mUVs = new Vector2[mVerts.Length];

		if( mTile == 0 )
		{
			mTile = 1;
		}

		// u runs from 0 to mTile around the ring, with v 0 on the inside and 1 on the outside; a
		// zero mTile is treated as 1.
		float vUVDiv = mTile/(float)mNumSegments;
		float vUVX = 0;
		for( int i = 0; i < mVerts.Length; i+=2 )
		{
			mUVs[i] = new Vector2( vUVX,0 );
			mUVs[i+1] = new Vector2( vUVX,1 );
			vUVX += vUVDiv;
		}
		mMesh.uv = mUVs;
		

		mIndeces = new int[ mNumSegments * 6 ];
		int vCount = 0;
		// Each segment joins pair k to pair k+1 with the triangles (v, v+1, v+3) and (v, v+3,
		// v+2).
		for( int i = 0; i < mIndeces.Length; i+=6 )
		{
			mIndeces[ i ] = vCount;
			mIndeces[ i + 1] = vCount + 1;
			mIndeces[ i + 2] = vCount + 3;
			
			mIndeces[ i + 3] = vCount;
			mIndeces[ i + 4] = vCount + 3;
			mIndeces[ i + 5] = vCount + 2;
			vCount += 2;
		}
		mMesh.triangles = mIndeces;
		
		mMesh.RecalculateNormals();
	}

}
