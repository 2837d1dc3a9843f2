/*
 * Plain data for one daily task: its type, the count to reach in mTarget, and progress in mValue,
 * which both constructors start at 0.
 */
using UnityEngine;

public class cDailyTask
{
    public enum eTaskType
    {
        questEmbark,
        questVictory,
        spellTotal,
        spellElement,
        glyphTotal,
        glyphElement,
        aftertouch,
        reversal,
        chainValue,
        damageTotal
    }
    public eTaskType mType;
    public int mTarget;
    public int mValue;
    public cGlyph.eType mElement;
    public cDailyTask(eTaskType zType, int zQuantity)
    {
        mType = zType;
        mTarget = zQuantity;
        mValue = 0;
    }
    /// <summary>
    /// For element tasks. The other constructor leaves mElement at the enum default.
    /// </summary>
    public cDailyTask(eTaskType zType, cGlyph.eType zElement, int zQuantity)
    {
        mType = zType;
        mTarget = zQuantity;
        mValue = 0;
        mElement = zElement;
    }
}
