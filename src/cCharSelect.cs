/*
 * Drives the character-selection screen: a ring of grounds and avatars turned by a pivot, an info
 * card for the highlighted character, and a confirm-then-name flow that commits the choice. Start
 * dresses the UI avatars and fills the card for index 0. SelectChar and the private NextChar
 * change mCharIndex and refresh the card, while Update eases the pivot toward
 * mTargetPivotOrientation and shows the card once after a short delay. Next raises a confirmation
 * requester, ConfirmCharacter switches to name entry, and EnterNameComplete writes the choice into
 * the player, gear, progress and quest singletons before loading the Game scene. mCharIndex is the
 * state all of these read.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class cCharSelect : MonoBehaviour
{
    /// <summary>
    /// Set in Awake so other objects can reach this screen; it is assigned even when Awake has just
    /// asked for the bootstrap scene.
    /// </summary>
    public static cCharSelect Instance;

    /// <summary>
    /// Stage of the flow; SetMode stores the new value only after running that stage's setup, so
    /// its switch still sees the old mode.
    /// </summary>
    public enum eMode
    {
        selectChar,
        selectFamiliar,
        enterName
    }

    public Button                       mNextButton;

    public TextMeshProUGUI              mTitleText;
    public TextMeshProUGUI              mInfoText;
    public TextMeshProUGUI              mNextText;

    public TextMeshProUGUI              mSpecialityText;

    public Animator                     mAnimator;
    public Animator                     mCardAnimator;
    /// <summary>
    /// Animator trigger hashes computed once in Start and shared by mAnimator and mCardAnimator.
    /// </summary>
    private int                         mAppearHash;
    private int                         mDisappearHash;
    private int                         mSwapHash;

    /// <summary>
    /// Spawned dudes, sized to MaxCharacters in Start; CreateAvatars fills empty slots, and
    /// SetMode(selectFamiliar) kills and clears slots 0, 1, 3 and 4.
    /// </summary>
    private cDude[]                     mDude;
    public cGround[]                    mGround;
    public GameObject                   mPlayerObj;
    /// <summary>
    /// Start takes these from mCharSelectBase's children; the spawning methods overwrite entries
    /// with the avatars of newly instantiated player objects.
    /// </summary>
    private cAvatar[]                   mAvatar;

    /// <summary>
    /// Zero-based index of the highlighted character; card text uses index+1 as the avatar type and
    /// the index itself as the glyph type.
    /// </summary>
    private int                         mCharIndex;

    public Image[]                      mElementImage;
    /// <summary>
    /// Null until UpdateElementIcons runs; DisplayCharInfo skips the specialty tap tip while it is
    /// null.
    /// </summary>
    private cStartingElements           mStartingElements;

    private bool                        mbScrolling;
    private Vector3                     mTargetPos;

    public Transform                    mGroundAnchor;

    public GameObject                   mFamiliarSelectButtons;
    public GameObject                   mElementIcons;

    private float                       mSwipeDist;

    private List<cGround>               mGroundList;
    /// <summary>
    /// Angle between neighbouring grounds, 360 divided by MaxCharacters; set by CreateGrounds and
    /// used by NextChar as its turn size.
    /// </summary>
    private float                       mAngleStep;
    public GameObject                   mGroundObj;
    public Transform                    mGroundPivot;
    /// <summary>
    /// Helper transform rotated by NextChar; only its up vector is used to build
    /// mTargetPivotOrientation.
    /// </summary>
    public Transform                    mTargetOrientation;
    private Quaternion                  mTargetPivotOrientation;
    public cCharSelectInfo              mCharSelectInfo;
    public Image                        mSpecialtyIcon;
    public RectTransform                mCharSelectBase;

    public cCharSelectButton[]          mCharSelectButton;

    public eMode                        mMode;

    /// <summary>
    /// Seconds left before the card first appears; Update pushes it far below zero once the card is
    /// shown.
    /// </summary>
    private float                       mInitialDelay;

    private void Awake()
    {
        // Without a player the bootstrap scene is requested, but execution continues and still
        // sets Instance and the ground list.
        if (cPlayer.Instance == null)
        {
            SceneManager.LoadScene("_Bootstrap");
        }

        Instance = this;
      
        mGroundList = new List<cGround>();
    }

    private void Start()
    {
        cText.Instance.SetString(mNextText, cText.Instance.Translate("uiNext"));
        cText.Instance.SetString(mTitleText, cText.Instance.Translate("screenCharSelect"));

        mAppearHash = Animator.StringToHash("Appear");
        mDisappearHash = Animator.StringToHash("Disappear");
        mSwapHash = Animator.StringToHash("Swap");

        mDude = new cDude[cConstants.MaxCharacters];

        mAvatar = mCharSelectBase.GetComponentsInChildren<cAvatar>();
        
        // Starts at 1 so button 0 stays selected, matching the initial mCharIndex of 0.
        for (int i = 1; i < mCharSelectButton.Length; i++)
        {
            mCharSelectButton[i].Deselect();
        }

        mCharIndex = 0;
        // DressAvatars already calls DisplayCharInfo, but mStartingElements is still null then, so
        // the specialty tap tip is filled only by the DisplayCharInfo call after
        // UpdateElementIcons.
        DressAvatars();
        UpdateElementIcons();
        DisplayCharInfo();
        mFamiliarSelectButtons.SetActive(false);
        
        // The division is on integers before the float store: a 1080-pixel-wide screen gives 270.
        mSwipeDist = Screen.width / 4;

        cTutorial.Instance.AddTutorial(cTutorial.eType.Intro01);
        cTutorial.Instance.AddTutorial(cTutorial.eType.Intro02);
        cTutorial.Instance.AddTutorial(cTutorial.eType.Intro03);
        cTutorial.Instance.AddTutorial(cTutorial.eType.Intro04);

        mInitialDelay = 1.0f;

    }

    private void Update()
    {
        // Runs every frame, so the avatar buttons hide while any dialogue is open and reappear as
        // soon as it closes.
        if (cMessageDisplay.Instance.mbDialogue)
        {
            HideAvatars(true);
        }
        else
        {
            HideAvatars(false);
        }

        if (mMode == eMode.selectChar)
        {
            // Moves 20% of the remaining rotation each frame, so the easing speed depends on frame
            // rate.
            mGroundPivot.rotation = Quaternion.Slerp(mGroundPivot.rotation, mTargetPivotOrientation, 0.2f);

            // Snapping within 0.1 degrees ends the slerp instead of letting it creep toward the
            // target indefinitely.
            if (Quaternion.Angle(mGroundPivot.rotation, mTargetPivotOrientation) < 0.1f)
            {
                mGroundPivot.rotation = mTargetPivotOrientation;
                mbScrolling = false;
            }

            // The 1.0 second countdown reaches zero after about a second; the card then appears on
            // the first frame with no dialogue open, and -10000 fails the -999 test so it never
            // appears again from here.
            if (mInitialDelay > 0.0f)
            {
                mInitialDelay -= Time.deltaTime;
            }
            else if (mInitialDelay > -999.0f && !cMessageDisplay.Instance.mbDialogue)
            {
                DisplayCharSelect();
                mInitialDelay = -10000.0f;
            }
        }
    }

    /// <summary>
    /// Wraps the index both ways, so zDelta -1 at index 0 gives MaxCharacters-1, and turns the ring
    /// target by one angle step per unit in the direction opposite to zDelta.
    /// </summary>
    private void NextChar(int zDelta)
    {
        mCharIndex += zDelta;

        if(mCharIndex >= cConstants.MaxCharacters)
        {
            mCharIndex = 0;
        }
        else if(mCharIndex < 0)
        {
            mCharIndex = cConstants.MaxCharacters - 1;
        }

        mTargetOrientation.Rotate(Vector3.forward * mAngleStep * -zDelta);
        mTargetPivotOrientation = Quaternion.LookRotation(Vector3.forward, mTargetOrientation.up);

        DisplayCharInfo();
        mCharSelectInfo.SwapElements();
        cAudio.Instance.PlayClip(cAudio.eSound.lowSwoosh);
    }

    /// <summary>
    /// Both selection modes raise the same confirmChar requester and lock the button until
    /// ConfirmCharacter or CancelConfirmCharacter is called; enterName does nothing.
    /// </summary>
    public void Next()
    {
        switch (mMode)
        {
            case eMode.selectChar:
                cMessageManager.Instance.AddRequester(cMessageDisplay.eRequesterType.confirmChar);
                mNextButton.interactable = false;
                break;
            case eMode.selectFamiliar:
                cMessageManager.Instance.AddRequester(cMessageDisplay.eRequesterType.confirmChar);
                mNextButton.interactable = false;
                break;
            case eMode.enterName:
                break;
        }
    }

    /// <summary>
    /// Fills mGround.Length slots centred on mCharIndex: slot i shows avatar mCharIndex-2+i wrapped
    /// into 0..7, so slot 2 is the current character, and with index 0 the first five slots show 6,
    /// 7, 0, 1, 2. Slots already holding a dude are kept.
    /// </summary>
    private void CreateAvatars()
    {
        Debug.Log("Creating avatars");
        for (int i = 0; i < mGround.Length; i++)
        {

            int iIndex = mCharIndex - 2 + i;

            if (iIndex < 0)
            {
                iIndex += 8;
            }
            else if(iIndex > 7)
            {
                iIndex -= 8;
            }

            if (mDude[i] == null)
            {
                GameObject cObj = Instantiate(mPlayerObj);
                mDude[i] = cObj.GetComponent<cDude>();
                mDude[i].SetGround(mGround[i]);

                mAvatar[i] = cObj.GetComponent<cAvatar>();
                mAvatar[i].CopyAvatar(cAvatarManager.Instance.mAvatar[iIndex]);
                mAvatar[i].EquipRobes(cAvatarManager.Instance.mAvatar[iIndex]);
                mAvatar[i].EquipStaff(cAvatarManager.Instance.mAvatar[iIndex]);
                mAvatar[i].EquipOffhand(cAvatarManager.Instance.mAvatar[iIndex]);
                mAvatar[i].EquipHelm(cAvatarManager.Instance.mAvatar[iIndex]);
            }

            // Every ground's component is disabled, whether or not a dude was spawned on it.
            mGround[i].enabled = false;
        }
    }

    /// <summary>
    /// Dresses each UI avatar from the manager's avatar with the same index and sets its sprite
    /// layers to HUD; the manager needs at least as many avatars as there are here.
    /// </summary>
    public void DressAvatars()
    {
        for (int i = 0; i < mAvatar.Length; i++)
        {
            mAvatar[i].CopyAvatar(cAvatarManager.Instance.mAvatar[i]);
            mAvatar[i].EquipRobes(cAvatarManager.Instance.mAvatar[i]);
            mAvatar[i].EquipStaff(cAvatarManager.Instance.mAvatar[i]);
            mAvatar[i].EquipOffhand(cAvatarManager.Instance.mAvatar[i]);
            mAvatar[i].EquipHelm(cAvatarManager.Instance.mAvatar[i]);
            cMonsterManual.Instance.SetSpriteLayers(mAvatar[i].gameObject, "HUD");
        }

        mbScrolling = false;
        DisplayCharInfo();
    }

    /// <summary>
    /// Fills the card from mCharIndex: the translated name, its name+Info text, the glyph sprite
    /// cast straight from the index, and a specialty line made of the translated label, a newline
    /// and the glyph name.
    /// </summary>
    private void DisplayCharInfo()
    {
        string sName = cAvatarManager.Instance.GetCharName((cAvatarManager.eType)(mCharIndex + 1));
        
        cText.Instance.SetString(mTitleText, cText.Instance.Translate(sName));
        cText.Instance.SetString(mInfoText, cText.Instance.Translate(sName + "Info"));

        mSpecialtyIcon.sprite = cGlyphManager.Instance.GetSprite((cGlyph.eType)mCharIndex);

        string sText = cText.Instance.Translate("uiSpecialty") + "\n" + cGlyphManager.Instance.GetGlyphName((cGlyph.eType)mCharIndex);

        cText.Instance.SetString(mSpecialityText, sText);

        if (mStartingElements != null)
        {
            cTapTip cTip = mSpecialtyIcon.GetComponent<cTapTip>();
            cTip.mIcon = mSpecialtyIcon.sprite;
            // The key uses a two-digit index+1, so index 0 reads tipGlyph01.
            cTip.mName = cText.Instance.Translate("tipGlyph" + ((mCharIndex + 1).ToString("D2")));
        }
    }

    /// <summary>
    /// Caches the starting elements for mCharIndex and sets one image and tap tip per element;
    /// mElementImage needs at least that many entries, and any images past the count keep their old
    /// sprites.
    /// </summary>
    public void UpdateElementIcons()
    {
        mStartingElements = cAvatarManager.Instance.mStartingElements[mCharIndex];

        for (int i = 0; i < mStartingElements.mElement.Length; i++)
        {
            mElementImage[i].sprite = cGlyphManager.Instance.GetSprite(mStartingElements.mElement[i]);
            cTapTip cTip = mElementImage[i].GetComponent<cTapTip>();
            cTip.mIcon = mElementImage[i].sprite;
            // Element value 0 maps to tipGlyph01, so element tips share the glyph tip numbering.
            cTip.mName = cText.Instance.Translate("tipGlyph" + (((int)mStartingElements.mElement[i] + 1).ToString("D2")));
        }
    }

    /// <summary>
    /// Runs the incoming mode's setup. selectFamiliar needs dudes in slots 0, 1, 3 and 4, as
    /// CreateAvatars leaves them, and keeps slot 2, the current character.
    /// </summary>
    private void SetMode(eMode zMode)
    {
        switch(zMode)
        {
            case eMode.selectChar:
                mNextText.transform.parent.gameObject.SetActive(true);
                CreateAvatars();
                mElementIcons.SetActive(true);
                DisplayCharInfo();
                break;

            case eMode.selectFamiliar:
                mDude[0].SetState(cDude.eState.dying);
                mDude[0] = null;
                mDude[1].SetState(cDude.eState.dying);
                mDude[1] = null;
                mDude[3].SetState(cDude.eState.dying);
                mDude[3] = null;
                mDude[4].SetState(cDude.eState.dying);
                mDude[4] = null;
                mElementIcons.SetActive(false);
                cText.Instance.SetString(mInfoText, cText.Instance.Translate("charSelectFamiliarInfo"));
                cText.Instance.SetString(mTitleText, cText.Instance.Translate("charSelectFamiliar"));
                break;

            // Hides the screen with the disappear trigger and opens name input prefilled with the
            // default name.
            case eMode.enterName:
                mAnimator.SetTrigger(mDisappearHash);
                string sDefaultName = GetDefaultCharName();
                cMessageManager.Instance.AddNameInput(sDefaultName);
                break;

        }

        mMode = zMode;
    }

    /// <summary>
    /// Index 0, and any index outside 1 to 7, falls back to the charHeka text.
    /// </summary>
    private string GetDefaultCharName()
    {
        string sName = cText.Instance.Translate("charHeka");

        switch (mCharIndex)
        {
            case 1:
                sName = cText.Instance.Translate("charMystic");
                break;
            case 2:
                sName = cText.Instance.Translate("charNeried");
                break;
            case 3:
                sName = cText.Instance.Translate("charWarlock");
                break;
            case 4:
                sName = cText.Instance.Translate("charWiccan");
                break;
            case 5:
                sName = cText.Instance.Translate("charShaman");
                break;
            case 6:
                sName = cText.Instance.Translate("charPyromancer");
                break;
            case 7:
                sName = cText.Instance.Translate("charSummoner");
                break;
        }

        return sName;
    }

    /// <summary>
    /// Commits the selection: an empty name becomes the default, the character type is index+1,
    /// that character's four gear levels become 1, and every gear slot points at the index.
    /// </summary>
    public void EnterNameComplete()
    {
        if (cPlayer.Instance.mName.Length == 0)
        {
            cPlayer.Instance.mName = GetDefaultCharName();
        }

        cPlayer.Instance.mCharacterType = (cAvatarManager.eType)(mCharIndex + 1);

        cGearManager.Instance.mHelmLevel[mCharIndex] = 1;
        cGearManager.Instance.mRobeLevel[mCharIndex] = 1;
        cGearManager.Instance.mStaffLevel[mCharIndex] = 1;
        cGearManager.Instance.mOffhandLevel[mCharIndex] = 1;

        for (int i = 0; i < cPlayer.Instance.mGearIndex.Length; i++)
        {
            cPlayer.Instance.mGearIndex[i] = mCharIndex;
        }

        // Progress, the tutorial quest and the glyph pouch are set up before the starting
        // materials are added.
        cProgressManager.Instance.CharSelect(mCharIndex, -1);

        cQuestManager.Instance.CreateTutorialQuest();
        cPlayer.Instance.SetGlyphPouch();

        // give the player some materials to start with
        int iIndex = mCharIndex + 1;
        // Starting materials come from the helm of the next character, wrapping past the last, so
        // the final index MaxCharacters-1 uses character 0.
        if (iIndex >= cConstants.MaxCharacters)
        {
            iIndex = 0;
        }

        cGear cHelm = cGearManager.Instance.GetGear(cGear.eType.helm, iIndex);
        for (int i = 0; i < cHelm.mMaterials.Length; i++)
        {
            // Each material entry adds its amount to the player's total at that material's enum
            // index.
            cPlayer.Instance.mMaterials[(int)cHelm.mMaterials[i].mMaterial] += cHelm.mMaterials[i].mAmount;
        }

        // Embark runs before StartQuest, and the card's disappear trigger fires before the Game
        // scene starts loading.
        cQuestManager.Instance.Embark();

        // A name that matches this text exactly, case included, turns on mbCheatMode.
        if(string.Compare(cPlayer.Instance.mName, "Shinvincible") == 0)
        {
            cPlayer.Instance.mbCheatMode = true;
        }

        cProgressManager.Instance.StartQuest();

        mCardAnimator.SetTrigger(mDisappearHash);
        cTransitionManager.Instance.LoadLevel("Game");
    }

    public void ConfirmCharacter()
    {
        // Answer to the confirm requester: moves to name entry.
        SetMode(eMode.enterName);
    }

    public void CancelConfirmCharacter()
    {
        // Unlocks the Next button that Next locked.
        mNextButton.interactable = true;
    }

    /// <summary>
    /// Lays out MaxCharacters grounds around the pivot: each spawns 6 units below it along its up
    /// axis, then the pivot turns one step, so after the loop it is back where it began. With 8
    /// characters each step is 45 degrees. A dude dressed as avatar i stands on ground i.
    /// </summary>
    private void CreateGrounds()
    {
        mGroundList.Clear();
        mAngleStep = 360.0f / cConstants.MaxCharacters;

        for (int i = 0; i < cConstants.MaxCharacters; i++)
        {
            GameObject cGroundObj = (GameObject)Instantiate(mGroundObj, mGroundPivot.position + (mGroundPivot.up * -6.0f), Quaternion.identity);
            cGround cGround = cGroundObj.GetComponent<cGround>();
            mGroundList.Add(cGround);
            cGround.Appear();
            mGroundPivot.Rotate(Vector3.forward * mAngleStep);

            cGroundObj = Instantiate(mPlayerObj);
            mDude[i] = cGroundObj.GetComponent<cDude>();
            mDude[i].SetGround(mGroundList[i]);

            mAvatar[i] = cGroundObj.GetComponent<cAvatar>();
            mAvatar[i].CopyAvatar(cAvatarManager.Instance.mAvatar[i]);
            mAvatar[i].EquipRobes(cAvatarManager.Instance.mAvatar[i]);
            mAvatar[i].EquipStaff(cAvatarManager.Instance.mAvatar[i]);
            mAvatar[i].EquipOffhand(cAvatarManager.Instance.mAvatar[i]);
            mAvatar[i].EquipHelm(cAvatarManager.Instance.mAvatar[i]);
            
        }

        // Grounds are parented only after the loop, because grounds parented during it would be
        // moved by the pivot's turns; once parented and immobile, later pivot rotation carries the
        // whole ring.
        foreach (cGround cGround in mGroundList)
        {
            cGround.transform.SetParent(mGroundPivot);
            cGround.mbImmobile = true;
        }
    }

    /// <summary>
    /// Plays the swap trigger only when the index changes, deselects every other button, then
    /// stores the index and refreshes the card.
    /// </summary>
    public void SelectChar(int zIndex)
    {
        if (zIndex != mCharIndex)
        {
            mAnimator.SetTrigger(mSwapHash);
        }

        for (int i = 0; i < mCharSelectButton.Length; i++)
        {
            if (i != zIndex)
            {
                mCharSelectButton[i].Deselect();
            }
        }

        mCharIndex = zIndex;

        cAudio.Instance.PlayClip(cAudio.eSound.button);
        DisplayCharInfo();
    }

    public void DisplayCharSelect()
    {
        // Fires the appear trigger on both the screen animator and the card animator.
        mAnimator.SetTrigger(mAppearHash);
        mCardAnimator.SetTrigger(mAppearHash);
    }

    public void HideAvatars(bool zbHide)
    {
        foreach (cCharSelectButton cButton in mCharSelectButton)
        {
            cButton.HideAvatar(zbHide);
        }
    }
}
