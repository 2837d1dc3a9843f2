using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Debug screen for setting the quest level and player level before loading the game.
/// </summary>
public class cDebugSelect : MonoBehaviour
{
    public Dropdown             mEnvironmentSelect;
    
    public Text                 mLevelText;
    public Text                 mPlayerLevelText;

    private int                 mLevel;
    private int                 mPlayerLevel = 1;


    void Start()
    {
        mEnvironmentSelect.options.Clear();
        // Fills the dropdown with every environment name.
        for (int i = 0; i < (int)cMonsterManual.eMonsterEnvironment.numEnvironments; i++)
        {
            mEnvironmentSelect.options.Add(new Dropdown.OptionData(((cMonsterManual.eMonsterEnvironment)i).ToString()));
        }
        // Setting the caption to itself forces the dropdown to redraw its caption.
        mEnvironmentSelect.captionText = mEnvironmentSelect.captionText;            // forces caption refresh

        UpdateText();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Any player level above 1 goes through the level-up scene first; otherwise a quest of the
    /// chosen level, at least 1, and environment starts.
    /// </summary>
    public void StartGame()
    {
        if (mPlayerLevel > 1)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene("Level Up Screen");
        }
        else
        {
            cQuestManager.Instance.CreateQuest(Mathf.Max(mLevel, 1), (cMonsterManual.eMonsterEnvironment)mEnvironmentSelect.value, false, false, false, cMonsterManual.eMonsterType.chimera);
            cPlayer.Instance.SetGlyphPouch();
            UnityEngine.SceneManagement.SceneManager.LoadScene("Game");
        }
    }

    /// <summary>
    /// The quest level stays within 0 to 50 and the player level within 1 to 50.
    /// </summary>
    public void ChangeLevel(int zDelta)
    {
        mLevel += zDelta;
        mLevel = Mathf.Clamp(mLevel, 0, 50);

        UpdateText();
        
    }

    public void PlayerLevel(int zDelta)
    {
        mPlayerLevel += zDelta;
        mPlayerLevel = Mathf.Clamp(mPlayerLevel, 1, 50);
        UpdateText();
    }
    private void UpdateText()
    {
        mLevelText.text = "Quest Level " + mLevel;
        mPlayerLevelText.text = "Player Level " + mPlayerLevel;
    }

}
