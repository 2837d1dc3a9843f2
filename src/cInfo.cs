using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class cInfo : MonoBehaviour {
	public Transform mTerrainHeader;
	public GameObject mHeaderTextObj;
	public Transform mInfoGrid;
	public GameObject mInfoGridObj;

	Text[] mTerrainText;

	void Awake () 
	{
		// With no cMonsterManual instance the table has no data, so the _Bootstrap scene is loaded
		// instead.
		if(cMonsterManual.Instance == null)
		{
			SceneManager.LoadScene("_Bootstrap");
		}
	}

	// Use this for initialization
	void Start () 
	{
		// Nothing is built while the _Bootstrap scene is on its way.
		if(cMonsterManual.Instance == null)
		{
			return;
		}
		mTerrainText = new Text[(int)cMonsterManual.eMonsterEnvironment.numEnvironments];

		// The first header cell sits over the row-label column, so each terrain name lines up with
		// its column below.
		GameObject zObj = GameObject.Instantiate(mHeaderTextObj) as GameObject;
		Text zText = zObj.GetComponent<Text>();
		zText.text = "Terrain";
		zObj.transform.SetParent(mTerrainHeader, false);

		for(int i = 0; i < (int)cMonsterManual.eMonsterEnvironment.numEnvironments; i++)
		{
			zObj = GameObject.Instantiate(mHeaderTextObj) as GameObject;
			zObj.transform.SetParent(mTerrainHeader, false);
			mTerrainText[i] = zObj.GetComponent<Text>();
			mTerrainText[i].text = ((cMonsterManual.eMonsterEnvironment)i).ToString();
		}

		// Rows 1 to 49. Each row adds one label cell then one cell per terrain, numEnvironments + 1 cells
		// per row.
		for(int i = 1; i < 50; i++)
		{
			//Label
			zObj = GameObject.Instantiate(mInfoGridObj) as GameObject;
			zText = zObj.GetComponent<Text>();
			zObj.transform.SetParent(mInfoGrid, false);
			zText.text = i.ToString();
			cText.Instance.SetTextColour(zText, Color.yellow);

			for(int j = 0; j < (int)cMonsterManual.eMonsterEnvironment.numEnvironments; j++)
			{
				zObj = GameObject.Instantiate(mInfoGridObj) as GameObject;
				zText = zObj.GetComponent<Text>();
				zObj.transform.SetParent(mInfoGrid, false);
				// The first index is terrain and the second is zero-based, so row i reads entry i
				// - 1.
				zText.text = cMonsterManual.Instance.mMonsterFrequency[j, i - 1].ToString();
				// Terrains with no entries for this row are shown in red.
				if(cMonsterManual.Instance.mMonsterFrequency[j, i - 1] == 0)
				{
					cText.Instance.SetTextColour(zText, Color.red);
				}
			}
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
			
	}
}
