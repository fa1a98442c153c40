/*
 * Holds one finished abyss run as plain data: hero id and level, the real and virtual stage
 * reached, a recorded time, two integer version fields and a backup string. Progress chooses which
 * stage count to report from the global GameStatus.CurrentAbyssPlayMode, so the same record reads
 * differently depending on the mode active when it is read.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.IO;//文件流引用
using System;


public class AbyssResult
{
    public int heroId;
    public int heroLv;
    public int reachedStage;
    public int reachedStage_virtual;
    public float recordTime;
    public int startVersion_x1000;
    public int endVersion_x1000;
    public string backupStr;

    public AbyssResult(int newHeroId, int newHeroLv, int newReachedStage, int newReachedStage_virtual, float newRecordTime, int version1, int version2, string backupStr1)
    {
        heroId = newHeroId;
        heroLv = newHeroLv;
        reachedStage = newReachedStage;
        reachedStage_virtual = newReachedStage_virtual;
        recordTime = newRecordTime;
        startVersion_x1000 = version1;
        endVersion_x1000 = version2;
        backupStr = backupStr1;
    }
    /// <summary>
    /// Example with reachedStage 10 and reachedStage_virtual 3: normal mode returns 3, endless
    /// returns 10, any other mode returns 13. In normal mode a virtual value of 0 or below falls
    /// back to 10.
    /// </summary>
    public int Progress
    {
        get
        {
            if (GameStatus.CurrentAbyssPlayMode == AbyssPlayMode.normal)
            {
                if (reachedStage_virtual > 0)
                {
                    return reachedStage_virtual;
                }
                else
                {
                    return reachedStage;
                }
            }
            else if (GameStatus.CurrentAbyssPlayMode == AbyssPlayMode.endless)
            {
                return reachedStage;
            }
            else
            {
                return reachedStage + reachedStage_virtual;
            }
        }
    }
}
