/*
 * SpawnObject instantiates the effect prefab and, when it carries a cArc, hands it the two anchors
 * and builds its mesh; PlayGame loads the bootstrap scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class cSkunkworks : MonoBehaviour
{
	public GameObject mEffectObj;

	public Transform mArcStart;
	public Transform mArcEnd;

	void Start()
	{
		
	}

	void Update()
	{
		
	}

	public void SpawnObject()
	{
		GameObject tObj = Instantiate(mEffectObj);
		cArc tArc = tObj.GetComponent<cArc>();

		if (tArc != null)
		{
			tArc.mStart = mArcStart;
			tArc.mEnd = mArcEnd;

			tArc.GenerateMesh();
		}
	}

	public void PlayGame()
	{
		SceneManager.LoadScene("_Bootstrap");
	}
}
