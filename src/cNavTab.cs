/*
 * Handles the navigation tab buttons, moving between screens through cTransitionManager.LoadLevel
 * and using each screen's static Instance to tell which one is open. When the map is open, every
 * handler except ToMap first calls its LeaveMap. ToObvitix also picks a sound and a cleanup step
 * for the current screen before loading.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class cNavTab : MonoBehaviour
{
    public static cNavTab Instance;

    Button[] mButton;

    public ParticleSystem mPediaHighlight;
    public ParticleSystem mShopHighlight;

    public TextMeshProUGUI mObvitixText;

	// Use this for initialization
	void Awake () {
        Instance = this;
	}

    void Start()
    {
        mButton = GetComponentsInChildren<Button>();

        if (mObvitixText != null)
            cText.Instance.SetString(mObvitixText, cText.Instance.Translate("uiObvitix"));
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    public void ToPlayer()
    {
        if (cMapScreen.Instance != null)
            cMapScreen.Instance.LeaveMap();

        // Loads the player screen only when it is not already the current screen.
        if(cPlayerScreen.Instance == null)
            cTransitionManager.Instance.LoadLevel("Player Screen");
    }

    /// <summary>
    /// On the map, this button starts the game instead of reloading the map.
    /// </summary>
    public void ToMap()
    {
        if (cMapScreen.Instance == null)
        {
            cTransitionManager.Instance.LoadLevel("Map");
        }
        else
        {
            cMapScreen.Instance.StartGame();
        }
    }

    public void ToBestiary()
    {
        if (cMapScreen.Instance != null)
            cMapScreen.Instance.LeaveMap();

        cTransitionManager.Instance.LoadLevel("Pedia");
    }

    public void ToSpellBook()
    {
        if (cMapScreen.Instance != null)
            cMapScreen.Instance.LeaveMap();

        cTransitionManager.Instance.LoadLevel("SpellBook");
    }

    public void ToShop()
    {
        if (cMapScreen.Instance != null)
            cMapScreen.Instance.LeaveMap();

        Debug.Log("NavTab To Shop");
        cTransitionManager.Instance.LoadLevel("Store");
    }

    public void ToObvitix()
    {
        if (cMapScreen.Instance != null)
        {
            cAudio.Instance.PlayClip(cAudio.eSound.toObvitix);
            cMapScreen.Instance.LeaveMap();
        }
        else if (cMenagerie.Instance != null)
        {
            cAudio.Instance.PlayClip(cAudio.eSound.shopOut);
            // Leaving the menagerie plays its menu hide animation before the transition.
            cMenagerie.Instance.HideMenu();
        }
        else if (cStore.Instance != null)
        {
            cAudio.Instance.PlayClip(cAudio.eSound.shopOut);
            // Stores the store's vertical scroll position under shopPos before leaving.
            CloudPrefs.SetFloat("shopPos", cStore.Instance.mScrollRect.verticalNormalizedPosition);
        }
        // Any other screen plays shopOut; each branch above has played its own sound.
        else
            cAudio.Instance.PlayClip(cAudio.eSound.shopOut);

        cTransitionManager.Instance.LoadLevel("Obvitix");
    }
}
