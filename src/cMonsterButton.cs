/*
 * Bestiary entry that passes its index to the bestiary when tapped and shows or hides a new-marker
 * image. At start it nudges its button by a small random sideways offset.
 */
using UnityEngine;
using UnityEngine.UI;

public class cMonsterButton : MonoBehaviour 
{
	public int mIndex;
	public Image mNewSprite;

	Button mButton;
	void Start () {
		mButton = GetComponentInChildren<Button>();
		mButton.transform.Translate(Vector3.right * Random.Range(-0.1f, .1f));
	}
	
	void Update () {
	
	}

	public void Select()
	{
		cBestiary.Instance.SelectMonster(mIndex);
	}

	public void SetNew(bool zbNew)
	{
		if (zbNew)
		{
			mNewSprite.gameObject.SetActive(zbNew);
		}
		else
		{
			mNewSprite.gameObject.SetActive(zbNew);
		}
	}


}
