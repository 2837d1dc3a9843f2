/*
 * Keeps game progress as string pairs in two in-memory dictionaries, a private one and a public
 * one. The first read, delete or HasKey loads them from two compressed files in the persistent
 * data folder, or migrates base64 copies still held in PlayerPrefs. A key found in neither
 * dictionary is read from PlayerPrefs. Setters only mark the store as changed, and SaveIfChanged
 * compresses and writes both files. UploadToCloud stamps a save time, saves and sends the whole
 * profile. DownloadFromCloud swaps in the cloud profile only when its level, or its XP at equal
 * level, is higher, then has the game managers reload.
 */
using System;
using System.Collections.Generic;
using System.IO;

using UnityEngine;
using UnityEngine.Analytics;

/// <summary>
/// Key/value store that replaces PlayerPrefs for progress data. It is loaded lazily on the first
/// GetString, HasKey or delete, kept in memory, and written to disk only when SaveIfChanged runs and something has
/// changed.
/// </summary>
public static class CloudPrefs
{
    /// <summary>
    /// Every getter, setter and delete calls Load before it touches this object, and Load replaces
    /// the object, so those calls never read or write these empty dictionaries.
    /// </summary>
    static cServerProfile profile = new cServerProfile
    {
        mPublicProfile = new Dictionary<string, string>(),
        mPrivateProfile = new Dictionary<string, string>(),
    };

    /// <summary>
    /// Set by every setter and by the delete methods. It is cleared once both files are written, so
    /// a failed write is tried again on the next SaveIfChanged.
    /// </summary>
    static bool profileChanged = false;
    /// <summary>
    /// Checked by GetString, HasKey and both delete methods. Nothing here sets it back to false, so
    /// Load runs at most once.
    /// </summary>
    static bool isLoaded = false;

    /// <summary>
    /// Both paths are rebuilt from Application.persistentDataPath on each access. Each dictionary
    /// is compressed and written to its own file.
    /// </summary>
    static string publicProfilePath
    {
        get
        {
            return Application.persistentDataPath + Path.DirectorySeparatorChar + "PublicProfile.bat";
        }
    }
    static string privateProfilePath
    {
        get
        {
            return Application.persistentDataPath + Path.DirectorySeparatorChar + "PrivateProfile.bat";
        }
    }

    /// <summary>
    /// The public file is written before the private one. If the private write throws, the new
    /// public file is already on disk but the flag stays set, so the next call writes both files
    /// again.
    /// </summary>
    public static void SaveIfChanged()
    {
        if (profileChanged)
        {
            Debug.Log("Saving profile because profile changed to\n" + publicProfilePath + "\n" + privateProfilePath);
            try
            {
                var publicData = cServerProfiles.CompressProfile(profile.mPublicProfile);
                File.WriteAllBytes(publicProfilePath, publicData);
                var privateData = cServerProfiles.CompressProfile(profile.mPrivateProfile);
                File.WriteAllBytes(privateProfilePath, privateData);
                profileChanged = false;

                var eventData = new Dictionary<string, object>();
                // The size is the total compressed byte count: 300 public bytes and 1200 private
                // bytes report 1500.
                eventData.Add("Size", publicData.Length + privateData.Length);
                Analytics.CustomEvent("Saved", eventData);
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);

                var eventData = new Dictionary<string, object>();
                eventData.Add("Message", e.Message);
                eventData.Add("StackTrace", e.StackTrace);
                Analytics.CustomEvent("SaveException", eventData);
            }
        }
    }

    /// <summary>
    /// Runs once, from the first GetString, HasKey or delete. Profiles left in legacy PlayerPrefs are migrated: they are loaded,
    /// written to files, and then the PlayerPrefs keys are deleted. Otherwise the two files are
    /// read if they exist.
    /// </summary>
    static void Load()
    {
        try
        {
            // The fresh profile starts with null dictionaries. The checks after the try replace
            // any that are still null with empty ones, including when an exception stops the load
            // part way.
            profile = new cServerProfile();
            var loadedPublicProfile = PlayerPrefs.GetString("PublicProfile");
            var loadedPrivateProfile = PlayerPrefs.GetString("PrivateProfile");
            // If either legacy key holds text, the profile is migrated and the files are not read,
            // even if they exist.
            if (!string.IsNullOrEmpty(loadedPublicProfile) || !string.IsNullOrEmpty(loadedPrivateProfile))
            {
                //Load the Data from PlayerPrefs if it exists
                Debug.LogWarning("Loading old player prefs profile!");
                if (!string.IsNullOrEmpty(loadedPublicProfile))
                {
                    // The stored text is base64-decoded into bytes and passed through the same
                    // DecompressProfile that the file path uses.
                    profile.mPublicProfile = cServerProfiles.DecompressProfile(System.Convert.FromBase64String(loadedPublicProfile));
                }
                if (!string.IsNullOrEmpty(loadedPrivateProfile))
                {
                    profile.mPrivateProfile = cServerProfiles.DecompressProfile(System.Convert.FromBase64String(loadedPrivateProfile));
                }
                Debug.LogWarning("Old player prefs profile loaded!");
                // The PlayerPrefs copy is saved to file before the keys are deleted. If the save
                // failed, the profile is still marked as changed and the old keys are kept.
                profileChanged = true;
                SaveIfChanged();
                if (!profileChanged)
                {
                    Debug.LogWarning("Deleting player prefs profile!");
                    PlayerPrefs.DeleteKey("PublicProfile");
                    PlayerPrefs.DeleteKey("PrivateProfile");
                    PlayerPrefs.Save();
                }
            }
            else
            {
                Debug.Log("Loading player profile");
                // A missing file leaves its dictionary null, and the checks below make it empty,
                // so a first run starts with no keys.
                if (File.Exists(privateProfilePath))
                {
                    profile.mPrivateProfile = cServerProfiles.DecompressProfile(File.ReadAllBytes(privateProfilePath));
                }
                if (File.Exists(publicProfilePath))
                {
                    profile.mPublicProfile = cServerProfiles.DecompressProfile(File.ReadAllBytes(publicProfilePath));
                }
            }
        }
        catch (System.Exception e)
        {
            // A failed load is logged and reported, and execution continues. Play goes on with
            // whatever was decompressed before the error, and empty dictionaries fill any gaps.
            Debug.LogException(e);

            var eventData = new Dictionary<string, object>();
            eventData.Add("Message", e.Message);
            eventData.Add("StackTrace", e.StackTrace);
            Analytics.CustomEvent("LoadException", eventData);
        }
        // Set after a failed load too, so the next GetString keeps any in-memory changes instead
        // of loading again.
        isLoaded = true;
        if (profile.mPrivateProfile == null)
        {
            profile.mPrivateProfile = new Dictionary<string, string>();
        }
        if (profile.mPublicProfile == null)
        {
            profile.mPublicProfile = new Dictionary<string, string>();
        }
    }

    /// <summary>
    /// Whole seconds since the Unix epoch in UTC. The cast drops the fraction, so 90.7 seconds
    /// becomes 90.
    /// </summary>
    static long GetSecondsSince1970()
    {
        return (long)(System.DateTime.UtcNow.Subtract(new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc)).TotalSeconds);
    }
    /// <summary>
    /// The timestamp is set before the save, so both the files and the uploaded profile carry it.
    /// The upload result comes back through OnUploadedProfile.
    /// </summary>
    public static void UploadToCloud()
    {
        SetLong("profileSaveTime", GetSecondsSince1970());
        SaveIfChanged(); //Save up before uploading
        cServerManager.Instance.Profiles.UploadProfile(profile, OnUploadedProfile);
    }

    /// <summary>
    /// Only turns the upload result into a cloud status; the local profile is not touched.
    /// </summary>
    static void OnUploadedProfile(bool didUpload)
    {
        if (didUpload)
        {
            cCloudStatus.Instance.SetStatus(cCloudStatus.eStatus.uploadSuccess);
        }
        else
        {
            cCloudStatus.Instance.SetStatus(cCloudStatus.eStatus.uploadFail);
        }
    }

    /// <summary>
    /// OnDownloadedNewProfile clears mbContactingCloud when it finishes.
    /// </summary>
    public static void DownloadFromCloud()
    {
        cServerManager.Instance.Profiles.DownloadProfile(OnDownloadedNewProfile);
        cPlayer.Instance.mbContactingCloud = true;
    }
    /// <summary>
    /// Only level and XP from the cloud private dictionary are compared. A missing or unparsable
    /// value counts as 0.
    /// </summary>
    private static void OnDownloadedNewProfile(cServerProfile newProfile)
    {
        string levelString;
        int level = 0;
        if (newProfile.mPrivateProfile.TryGetValue("playerLevel", out levelString))
        {
            int.TryParse(levelString, out level);
        }
        string xpString;
        float xp = 0;
        if (newProfile.mPrivateProfile.TryGetValue("playerXP", out xpString))
        {
            float.TryParse(xpString, out xp);
        }

        Debug.Log("Cloud level: " + level + " XP: " + xp);
        // Cloud level 5 beats local level 4 whatever the XP. At equal level, cloud XP 120 beats
        // local 100. Equal level and equal XP keep the local profile.
        if (level > cPlayer.Instance.mLevel || (level == cPlayer.Instance.mLevel && xp > cPlayer.Instance.mXP))
        {
            Debug.Log("OnDownloadedNewProfile: Cloud profile is higher level - overwriting local");
            cCloudStatus.Instance.SetStatus(cCloudStatus.eStatus.downloadSuccess);
            // The whole profile object is replaced and marked changed, so both files are written
            // before the managers reload.
            profile = newProfile;
            profileChanged = true;
            SaveIfChanged();
            cPlayer.Instance.LoadPlayerData();
            cProgressManager.Instance.LoadProgress();
            cGearManager.Instance.LoadInventory();
            cTutorial.Instance.LoadProgress();
        }
        else
        {
            Debug.Log("OnDownloadedNewProfile: Cloud profile is lower level - ignoring");
            cCloudStatus.Instance.SetStatus(cCloudStatus.eStatus.downloadFail);
        }
        // Cleared on both branches. The title screen and shop signs are then refreshed if those
        // objects exist.
        cPlayer.Instance.mbContactingCloud = false;

        if (cTitleScreen.Instance != null)
        {
            cTitleScreen.Instance.ProfileLoaded();
        }
        if (cObvitix.Instance != null)
        {
            cObvitix.Instance.UpdateShopSigns();
        }
    }

    #region GETTERS
    /// <summary>
    /// Private is searched first, so a key in both dictionaries returns the private value. A key in
    /// neither comes from PlayerPrefs, which gives an empty string when it is absent there too.
    /// </summary>
    public static string GetString(string key)
    {
        if (!isLoaded)
        {
            Load();
        }
        string requestedString = string.Empty;
        if (profile.mPrivateProfile.TryGetValue(key, out requestedString))
        {
            return requestedString;
        }
        else if (profile.mPublicProfile.TryGetValue(key, out requestedString))
        {
            return requestedString;
        }
        else
        {
            return PlayerPrefs.GetString(key);
        }
    }
    public static int GetInt(string key)
    {
        string stringValue = GetString(key);
        int intValue;
        // An empty or non-numeric string falls back to PlayerPrefs.GetInt, which gives 0 for a
        // missing key. A stored "abc" therefore returns the PlayerPrefs int.
        if (!string.IsNullOrEmpty(stringValue) && int.TryParse(stringValue, out intValue))
        {
            return intValue;
        }
        else
        {
            return PlayerPrefs.GetInt(key);
        }
    }
    public static long GetLong(string key)
    {
        string stringValue = GetString(key);
        long longValue;
        // Unlike GetInt and GetFloat, an empty or unparsable value returns 0 without a second
        // PlayerPrefs lookup.
        if (!string.IsNullOrEmpty(stringValue) && long.TryParse(stringValue, out longValue))
        {
            return longValue;
        }
        return 0;
    }
    public static float GetFloat(string key)
    {
        string stringValue = GetString(key);
        float floatValue;
        // Parsing uses the current culture, and so does the ToString in SetFloat.
        if (!string.IsNullOrEmpty(stringValue) && float.TryParse(stringValue, out floatValue))
        {
            return floatValue;
        }
        else
        {
            return PlayerPrefs.GetFloat(key);
        }
    }
    #endregion

    #region SETTERS
    public static void SetString(string key, string value, bool isPublic = false)
    {
        // GetString loads the profile on first use and also sees PlayerPrefs. Setting a value that
        // is already stored, in a dictionary or in PlayerPrefs, leaves the change flag alone.
        var oldValue = GetString(key);
        if (oldValue == value)
        {
            return;
        }
        // isPublic chooses which dictionary, and so which file, takes the value.
        if (isPublic)
        {
            if (profile.mPublicProfile.ContainsKey(key))
            {
                profile.mPublicProfile[key] = value;
            }
            else
            {
                profile.mPublicProfile.Add(key, value);
            }
        }
        else
        {
            if (profile.mPrivateProfile.ContainsKey(key))
            {
                profile.mPrivateProfile[key] = value;
            }
            else
            {
                profile.mPrivateProfile.Add(key, value);
            }
        }
        Debug.Log("Setting string: " + key + " " + value);
        profileChanged = true;
    }
    /// <summary>
    /// Numbers are stored as their ToString text, and the matching getter parses them back.
    /// </summary>
    public static void SetInt(string key, int value, bool isPublic = false)
    {
        SetString(key, value.ToString(), isPublic);
    }
    public static void SetLong(string key, long value, bool isPublic = false)
    {
        SetString(key, value.ToString(), isPublic);
    }
    public static void SetFloat(string key, float value, bool isPublic = false)
    {
        SetString(key, value.ToString(), isPublic);
    }
    #endregion

    /// <summary>
    /// The key is removed from both dictionaries but not from PlayerPrefs, so GetString can still
    /// return a PlayerPrefs value for it. The flag is set even when the key was absent.
    /// </summary>
    public static void DeleteKey(string key)
    {
        if (!isLoaded)
        {
            Load();
        }
        profile.mPrivateProfile.Remove(key);
        profile.mPublicProfile.Remove(key);
        Debug.Log("Deleting Key: " + key);
        profileChanged = true;
    }

    /// <summary>
    /// The files keep their old contents until SaveIfChanged writes the empty profile.
    /// </summary>
    public static void DeleteAll()
    {
        if (!isLoaded)
        {
            Load();
        }
        profile.mPublicProfile.Clear();
        profile.mPrivateProfile.Clear();
        Debug.Log("Deleting All");
        profileChanged = true;
    }

    /// <summary>
    /// Like GetString, this loads the profile first; unlike it, PlayerPrefs is ignored.
    /// </summary>
    public static bool HasKey(string key)
    {
        if (!isLoaded)
        {
            Load();
        }
        return profile.mPrivateProfile.ContainsKey(key) || profile.mPublicProfile.ContainsKey(key);
    }
}
