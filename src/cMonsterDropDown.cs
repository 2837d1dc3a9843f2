/*
 * Once at start, appends one dropdown option per monster in the manual, holding that monster's
 * translated name, in the same order as the manual's list.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class cMonsterDropDown : MonoBehaviour 
{

	public Dropdown mDropdown;
	List<Dropdown.OptionData> mMonsterName;
	void Start () 
	{
		GenerateMonsterList();
	}

	void Update () {
	
	}

	void GenerateMonsterList()
	{
		mMonsterName = new List<Dropdown.OptionData>();

		foreach (cDudeInfo dude in cMonsterManual.Instance.mAllMonsters)
		{
			Dropdown.OptionData op = new Dropdown.OptionData(cText.Instance.Translate(dude.mName));
			mMonsterName.Add(op);
		}

		mDropdown.AddOptions(mMonsterName);
	}
}
