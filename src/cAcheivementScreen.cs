using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Achievement screen; without a player object it reloads the bootstrap scene instead of building
/// anything.
/// </summary>
public class cAcheivementScreen : MonoBehaviour {

	public static cAcheivementScreen Instance;

	public TextMeshProUGUI mTitleText;
	public GameObject mAchievementPanelObj;
	public RectTransform mAchievementMenuBase;

	List<cAchievementPanel> mButtonList;

	// Use this for initialization
	void Awake () {
		Instance = this;

		// Load if needed
		if (cPlayer.Instance == null) {
			UnityEngine.SceneManagement.SceneManager.LoadScene("_Bootstrap");
		}
		else {
			// Initialise variables
			mButtonList = new List<cAchievementPanel>();

			cText.Instance.SetString(mTitleText,cText.Instance.Translate("screenAchievements"));
			// -1 marks that no adventure is selected while this screen is open.
			cPlayer.Instance.mCurrentAdventure = -1;
		}


	}

	// Use this for initialization
	void Start () {
		// Nothing is built while the bootstrap scene is on its way.
		if (cPlayer.Instance == null) {
			return;
		}
			// Create Buttons
			CreateButtons();

		// Opening the screen counts as seeing the achievements reminder.
		cReminder.Instance.ClearReminder(cReminder.eReminderType.Achievements);

		// Tutorial
		cTutorial.Instance.AddTutorial(cTutorial.eType.Achievements01);
		cTutorial.Instance.AddTutorial(cTutorial.eType.Achievements02);

		// Title is set again here as well as in Awake.
		cText.Instance.SetString(mTitleText,cText.Instance.Translate("screenAchievements"));
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	private void CreateButtons() {
		// Panels are built from the progress manager's data as children of the menu base.
		cProgressManager.Instance.CreatePediaInfo(mAchievementPanelObj,mAchievementMenuBase);
	}

}
