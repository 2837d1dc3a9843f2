using System.Collections.Generic;

/// <summary>
/// One leaderboard as returned by the server, e.g. "A002Q2" or "Challenge".
/// </summary>
public class cServerLeaderboard
{
    public string mName;
    public List<cLeaderboardScore> mScores;
}

public class cLeaderboardScore
{
    public string mFBID;
    public string mName;
    public long mScore;
}
