using System.Collections.Generic;

/// <summary>
/// The key/value save game, split into the half friends can see and the player's own half. New
/// profiles start with both dictionaries null; CloudPrefs fills in empty ones.
/// </summary>
public class cServerProfile
{
    public Dictionary<string, string> mPublicProfile;
    public Dictionary<string, string> mPrivateProfile;
}

/// <summary>
/// One friend's public profile, as returned by profiles/public.
/// </summary>
public class cPublicServerProfile
{
    public string mFBID;
    public Dictionary<string, string> mPublicProfile;
}
