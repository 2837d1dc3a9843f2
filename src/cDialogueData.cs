/*
 * Holds one dialogue line: the text plus an optional speaker name, icon sprite, character object,
 * item and tutorial. Each constructor fills a different mix of these. Item and tutorial default to
 * the enum count members numItemTypes and numTutorials, which are past-the-end values matching no
 * real entry.
 */
using UnityEngine;

public class cDialogueData {
    public string mText = null;
    public string mName = null;
    public Sprite mIcon = null;
    public GameObject mCharObj = null;
    public cItem.eType mItem = cItem.eType.numItemTypes;
    public cTutorial.eType mTutorial = cTutorial.eType.numTutorials;

    public cDialogueData(string zText, cTutorial.eType zTutorial = cTutorial.eType.numTutorials) {
        mText = zText;
        mItem = cItem.eType.numItemTypes;
        mTutorial = zTutorial;
        mIcon = null;
        mCharObj = null;
    }

    /// <summary>
    /// The name and character object are not set here and keep their field defaults of null.
    /// </summary>
    public cDialogueData(string zText, Sprite zIcon, cTutorial.eType zTutorial = cTutorial.eType.numTutorials) {
        mText = zText;
        mIcon = zIcon;
        mItem = cItem.eType.numItemTypes;
        mTutorial = zTutorial;
    }

    /// <summary>
    /// This is the only constructor that attaches a real item to the line.
    /// </summary>
    public cDialogueData(string zText, Sprite zIcon, cItem.eType zItem, cTutorial.eType zTutorial = cTutorial.eType.numTutorials) {
        mText = zText;
        mIcon = zIcon;
        mItem = zItem;
        mTutorial = zTutorial;
    }

    public cDialogueData(string zText, string zName, Sprite zIcon, cTutorial.eType zTutorial = cTutorial.eType.numTutorials) {
        mText = zText;
        mName = zName;
        mIcon = zIcon;
        mTutorial = zTutorial;
        mItem = cItem.eType.numItemTypes;
    }

    /// <summary>
    /// A character object is given in place of an icon, and the icon is set to null.
    /// </summary>
    public cDialogueData(string zText, string zName, GameObject zCharObj, cTutorial.eType zTutorial = cTutorial.eType.numTutorials) {
        mText = zText;
        mName = zName;
        mCharObj = zCharObj;
        mTutorial = zTutorial;
        mItem = cItem.eType.numItemTypes;
        mIcon = null;
    }
}
