/*
 * Stores and fetches player profiles on the game server, each made of two string dictionaries,
 * public and private. Before upload each dictionary is written as JSON, gzipped and
 * Base64-encoded, and downloads undo those steps through DecompressProfile. All three server calls
 * need a Facebook session and send its access token. They go through
 * cServerManager.Instance.MakeWebRequest, so their callbacks run later from that object's
 * coroutine, and each call reports failure in its own way.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Facebook.Unity;
using Ionic.Zlib;
using TinyJson;
using UnityEngine;

public class cServerProfiles
{
    /// <summary>
    /// The gzip stream is closed before ToArray so its final block and trailer are in the buffer;
    /// ToArray still works after the MemoryStream is closed.
    /// </summary>
    public static byte[] CompressProfile(Dictionary<string, string> profile)
    {
        MemoryStream output = new MemoryStream();
        using (GZipStream gzip = new GZipStream(output, CompressionMode.Compress))
        {
            string json = JSONWriter.ToJson(profile);
            byte[] bytes = Encoding.UTF8.GetBytes(json);
            gzip.Write(bytes, 0, bytes.Length);
        }
        return output.ToArray();
    }

    /// <summary>
    /// Inflates in 4096-byte chunks until Read returns 0, then parses the UTF-8 JSON. A body that
    /// parses to null yields an empty dictionary, so callers get a non-null map when no exception
    /// is thrown.
    /// </summary>
    public static Dictionary<string, string> DecompressProfile(byte[] profile)
    {
        byte[] buffer = new byte[4096];
        MemoryStream output = new MemoryStream();
        using (GZipStream gzip = new GZipStream(new MemoryStream(profile), CompressionMode.Decompress))
        {
            int read;
            while ((read = gzip.Read(buffer, 0, buffer.Length)) > 0)
            {
                output.Write(buffer, 0, read);
            }
        }
        string json = Encoding.UTF8.GetString(output.ToArray());
        Dictionary<string, string> result = JSONParser.FromJson<Dictionary<string, string>>(json);
        return result != null ? result : new Dictionary<string, string>();
    }

    /// <summary>
    /// When logged out it returns without calling onUploaded or changing the cloud status.
    /// Otherwise it marks the upload as started and later calls onUploaded with true for a non-null
    /// reply and false for null.
    /// </summary>
    public void UploadProfile(cServerProfile profile, Action<bool> onUploaded)
    {
        Debug.Log("Uploading profile");
        if (!FB.IsLoggedIn)
        {
            Debug.Log("Upload failed: not logged in to Facebook");
            return;
        }
        cCloudStatus.Instance.SetStatus(cCloudStatus.eStatus.uploadStarted);
        cServerManager.Instance.MakeWebRequest<UploadProfileRequest, EmptyResponse>(cServerManager.ServerURL + "profiles/save", new UploadProfileRequest
        {
            FBID = AccessToken.CurrentAccessToken.UserId,
            AccessToken = AccessToken.CurrentAccessToken.TokenString,
            PrivateProfile = Convert.ToBase64String(CompressProfile(profile.mPrivateProfile)),
            PublicProfile = Convert.ToBase64String(CompressProfile(profile.mPublicProfile))
        }, res =>
        {
            onUploaded(res != null);
        });
    }

    /// <summary>
    /// Every failure path sets downloadFail, tells the title screen (if present) that loading
    /// finished, and skips onGotProfile. On success only onGotProfile runs, so status and
    /// title-screen updates are left to it.
    /// </summary>
    public void DownloadProfile(Action<cServerProfile> onGotProfile)
    {
        Debug.Log("Downloading profile");
        if (!FB.IsLoggedIn)
        {
            Debug.Log("Download failed: not logged in to Facebook");
            cCloudStatus.Instance.SetStatus(cCloudStatus.eStatus.downloadFail);
            if (cTitleScreen.Instance != null)
            {
                cTitleScreen.Instance.ProfileLoaded();
            }
            return;
        }
        cCloudStatus.Instance.SetStatus(cCloudStatus.eStatus.downloadStarted);
        cServerManager.Instance.MakeWebRequest<GetProfileRequest, GetProfileResponse>(cServerManager.ServerURL + "profiles", new GetProfileRequest
        {
            FBID = AccessToken.CurrentAccessToken.UserId,
            AccessToken = AccessToken.CurrentAccessToken.TokenString
        }, res =>
        {
            if (res != null)
            {
                // Undoes the Base64 and then the gzip steps, in the reverse order of
                // UploadProfile.
                onGotProfile(new cServerProfile
                {
                    mPublicProfile = DecompressProfile(Convert.FromBase64String(res.PublicProfile)),
                    mPrivateProfile = DecompressProfile(Convert.FromBase64String(res.PrivateProfile))
                });
            }
            else
            {
                Debug.Log("Download failed");
                cCloudStatus.Instance.SetStatus(cCloudStatus.eStatus.downloadFail);
                if (cTitleScreen.Instance != null)
                {
                    cTitleScreen.Instance.ProfileLoaded();
                }
            }
        });
    }

    /// <summary>
    /// Returns with no callback when logged out, while a failed or empty reply still calls back
    /// with an empty list. Each reply entry maps a Facebook ID to a Base64 gzipped public profile.
    /// </summary>
    public void GetPublicProfiles(List<string> fbids, Action<List<cPublicServerProfile>> onGotPublicProfiles)
    {
        if (!FB.IsLoggedIn)
        {
            return;
        }
        cServerManager.Instance.MakeWebRequest<GetPublicProfilesRequest, GetPublicProfilesResponse>(cServerManager.ServerURL + "profiles/public", new GetPublicProfilesRequest
        {
            FBIDs = fbids,
            AccessToken = AccessToken.CurrentAccessToken.TokenString
        }, res =>
        {
            if (res != null && res.Profiles != null)
            {
                List<cPublicServerProfile> profiles = new List<cPublicServerProfile>(res.Profiles.Count);
                foreach (KeyValuePair<string, string> entry in res.Profiles)
                {
                    profiles.Add(new cPublicServerProfile
                    {
                        mFBID = entry.Key,
                        mPublicProfile = DecompressProfile(Convert.FromBase64String(entry.Value))
                    });
                }
                onGotPublicProfiles(profiles);
            }
            else
            {
                onGotPublicProfiles(new List<cPublicServerProfile>());
            }
        });
    }

    private class UploadProfileRequest
    {
        public string FBID;
        public string AccessToken;
        public string PrivateProfile;
        public string PublicProfile;
    }

    private class EmptyResponse
    {
    }

    private class GetProfileRequest
    {
        public string FBID;
        public string AccessToken;
    }

    private class GetProfileResponse
    {
        public string PublicProfile;
        public string PrivateProfile;
    }

    private class GetPublicProfilesRequest
    {
        public List<string> FBIDs;
        public string AccessToken;
    }

    private class GetPublicProfilesResponse
    {
        public Dictionary<string, string> Profiles;
    }
}
