/*
 * Connects the game to Facebook and to a JSON game server. It starts the Facebook SDK, logs the
 * user in or out, keeps the user's friend IDs and names, and posts or fetches leaderboard scores
 * and profile pictures. A restored session or a successful login leads to GetFriendsList, whose
 * callbacks fill mFBIDList, mFriendFBIDs, fbidToName and myName. Leaderboard calls refuse to run
 * until mFBIDList holds at least the player's own ID. Every server call goes through
 * MakeWebRequest, which posts a JSON body from a coroutine on this object and passes the parsed
 * reply, or null on a network error, to a callback. An optional OnGUI panel drives these calls by
 * hand.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Facebook.Unity;
using TinyJson;
using UnityEngine;
using UnityEngine.Experimental.Networking;
using UnityEngine.UI;

public class cServerManager : MonoBehaviour
{
    public const string ServerURL = "https://gameserver.example/";

    /// <summary>
    /// Set in Awake to the most recently awoken instance. cServerProfiles reaches the shared
    /// request helper through it, so a request made before any Awake would find it null.
    /// </summary>
    public static cServerManager Instance;

    public string mFBID;
    /// <summary>
    /// Backs the debug panel's score text field only.
    /// </summary>
    private int score;
    public Image ProfileImage;
    public bool AllowDebug;
    public readonly cServerProfiles Profiles = new cServerProfiles();
    private string myName = string.Empty;
    /// <summary>
    /// Holds the player's own Facebook ID first, then each friend ID, and is sent as the ID set for
    /// leaderboard queries. It is empty from the start of GetFriendsList until the friends reply
    /// succeeds.
    /// </summary>
    private List<string> mFBIDList = new List<string>();
    /// <summary>
    /// Maps friend ID to display name. It is filled only from the friends reply and never with the
    /// player's own ID, which is why leaderboard rows fall back to myName.
    /// </summary>
    private Dictionary<string, string> fbidToName = new Dictionary<string, string>();
    public List<string> mFriendFBIDs = new List<string>();
    public OnFacebookLoginChanged OnFacebookLoginChanged = new OnFacebookLoginChanged();
    /// <summary>
    /// Sprites by Facebook ID, kept for the life of this object so a repeated GetProfilePic for the
    /// same ID needs no Graph call.
    /// </summary>
    private Dictionary<string, Sprite> profilePicCache = new Dictionary<string, Sprite>();
    private string leaderboardName = "testlb";
    /// <summary>
    /// Rows of the first leaderboard from the last debug-panel fetch, drawn on each OnGUI pass.
    /// </summary>
    private List<cLeaderboardScore> scores = new List<cLeaderboardScore>();

    private void Awake()
    {
        Instance = this;
        // If the SDK is already up, InitCallback does not run, so no friends fetch starts from
        // here; a later login reaches GetFriendsList through OnFBAuthCallback.
        if (!FB.IsInitialized)
        {
            FB.Init(InitCallback, null, null);
        }
        else
        {
            FB.ActivateApp();
        }
    }

    private void InitCallback()
    {
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
            // A session restored at start-up goes straight to the friends fetch without a login
            // prompt.
            if (FB.IsLoggedIn)
            {
                GetFriendsList();
                mFBID = AccessToken.CurrentAccessToken.UserId;
            }
        }
        else
        {
            Debug.Log("Failed to initialize FB SDK");
        }
    }

    /// <summary>
    /// Raises the login-changed event with true, then issues two independent Graph calls whose
    /// callbacks arrive later; nothing here orders them. The friends call fills the ID lists and
    /// name map, and the /me call fills myName. Callers set mFBID after this returns, before either
    /// reply arrives.
    /// </summary>
    private void GetFriendsList()
    {
        OnFacebookLoginChanged.Invoke(true);
        Debug.Log("Getting friends list!");
        // Cleared up front so leaderboard calls, which need mFBIDList non-empty, stay off until
        // the new reply lands; the lists stay empty if the friends call fails.
        mFBIDList.Clear();
        mFriendFBIDs.Clear();
        FB.API("/me/friends?fields=installed,name", HttpMethod.GET, result =>
        {
            if (!string.IsNullOrEmpty(result.Error))
            {
                Debug.LogError("Failed to get friends: " + result.Error);
            }
            else
            {
                GetFriendsResponse response = JSONParser.FromJson<GetFriendsResponse>(result.RawResult);
                // Cleared again because another GetFriendsList may have run in between, and this
                // keeps one reply from appending onto another.
                mFBIDList.Clear();
                mFriendFBIDs.Clear();
                fbidToName.Clear();
                // The own ID goes first so leaderboard queries include the player's score
                // alongside the friends' scores.
                mFBIDList.Add(AccessToken.CurrentAccessToken.UserId);
                if (response.data != null)
                {
                    for (int i = 0; i < response.data.Count; i++)
                    {
                        // Entries without an ID are dropped. A repeated ID is added to both lists
                        // again but only overwrites its single name entry.
                        if (!string.IsNullOrEmpty(response.data[i].id))
                        {
                            string friendId = response.data[i].id;
                            mFBIDList.Add(friendId);
                            mFriendFBIDs.Add(friendId);
                            fbidToName[response.data[i].id] = response.data[i].name;
                        }
                    }
                }
                Debug.Log("Got friends: " + Utilities.ToCommaSeparateList(fbidToName.Values));
            }
        }, null);
        FB.API("/me?fields=name", HttpMethod.GET, result =>
        {
            if (!string.IsNullOrEmpty(result.Error))
            {
                Debug.LogError("Failed to get facebook name: " + result.Error);
            }
            else
            {
                myName = JSONParser.FromJson<Friend>(result.RawResult).name;
                // A reply without a name leaves myName empty rather than null, so the fallback
                // name in leaderboard rows is never null.
                if (myName == null)
                {
                    myName = string.Empty;
                }
                Debug.Log("Got facebook name: " + myName);
            }
        }, null);
    }

    /// <summary>
    /// Toggles login. Logging out raises the login-changed event with false at once, while logging
    /// in reports only through OnFBAuthCallback.
    /// </summary>
    public void FacebookButton()
    {
        if (FB.IsLoggedIn)
        {
            FB.LogOut();
            OnFacebookLoginChanged.Invoke(false);
        }
        else
        {
            FB.LogInWithReadPermissions(new string[] { "public_profile", "user_friends" }, OnFBAuthCallback);
        }
    }

    private void OnFBAuthCallback(ILoginResult result)
    {
        if (FB.IsLoggedIn)
        {
            Debug.Log("User logged in with user id: " + AccessToken.CurrentAccessToken.UserId + " permissions: " + Utilities.ToCommaSeparateList(AccessToken.CurrentAccessToken.Permissions));
            GetFriendsList();
            mFBID = string.Copy(AccessToken.CurrentAccessToken.UserId);
            if (cObvitix.Instance != null)
            {
                cObvitix.Instance.FacebookLoggedIn();
            }
        }
        else
        {
            Debug.Log("User cancelled FB login");
        }
    }

    /// <summary>
    /// Returns -1 when not logged in, 0 when no player exists, and 1 once a picture fetch for mFBID
    /// has started into the options screen's image. The picture itself arrives later through
    /// GetProfilePic.
    /// </summary>
    public int UpdatePlayerProfilePic()
    {
        if (!FB.IsLoggedIn)
        {
            return -1;
        }
        if (cPlayer.Instance != null)
        {
            GetProfilePic(mFBID, cOptionsScreen.Instance.mProfilePic);
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Runs the request as a coroutine on this MonoBehaviour, so the callback runs later on the
    /// main thread, and the request stops if this object is deactivated or destroyed.
    /// </summary>
    public void MakeWebRequest<Req, Res>(string url, Req request, Action<Res> response) where Req : class where Res : class
    {
        StartCoroutine(DoMakeWebRequest(url, request, response));
    }

    private IEnumerator DoMakeWebRequest<Req, Res>(string url, Req request, Action<Res> response) where Req : class where Res : class
    {
        string body = JSONWriter.ToJson(request);
        Debug.Log("SendServerRequest " + url);
        // Disposing the request also disposes both handlers because of the two flags set below.
        using (UnityWebRequest www = new UnityWebRequest(url))
        {
            UploadHandler uploader = new UploadHandlerRaw(Encoding.UTF8.GetBytes(body));
            uploader.contentType = "application/json";
            www.uploadHandler = uploader;
            www.downloadHandler = new DownloadHandlerBuffer();
            www.method = "POST";
            www.disposeDownloadHandlerOnDispose = true;
            www.disposeUploadHandlerOnDispose = true;
            yield return www.Send();
            // Only transport-level errors take this branch and give the callback null. Otherwise
            // the body is parsed as Res whatever the responseCode, so callers treat null as
            // failure.
            if (www.isError)
            {
                Debug.Log("Response " + www.responseCode + " error: " + www.error);
                response(null);
            }
            else
            {
                string result = www.downloadHandler.text;
                Debug.Log("Response " + www.responseCode + " result: " + result);
                response(JSONParser.FromJson<Res>(result));
            }
        }
    }

    /// <summary>
    /// Does nothing until the friends reply has filled mFBIDList. It posts the player's ID, token
    /// and score, and logs success only for a non-null reply.
    /// </summary>
    public void PostLeaderboardScore(string leaderboardName, long score)
    {
        if (!FB.IsLoggedIn || mFBIDList.Count <= 0)
        {
            return;
        }
        MakeWebRequest<PostLeaderboardRequest, EmptyResponse>(ServerURL + "leaderboard/newScore", new PostLeaderboardRequest
        {
            LBID = leaderboardName,
            FBID = AccessToken.CurrentAccessToken.UserId,
            AccessToken = AccessToken.CurrentAccessToken.TokenString,
            Score = score
        }, result =>
        {
            if (result != null)
            {
                Debug.Log("Posted to leaderboard " + leaderboardName + " OK!");
            }
        });
    }

    /// <summary>
    /// Returns false without calling back when logged out or before the friends reply. Otherwise it
    /// returns true at once and invokes the callback later, but only if the reply parses with
    /// Results. Boards with an empty name or a null score map are skipped.
    /// </summary>
    public bool GetLeaderboardScores(List<string> leaderboardNames, Action<List<cServerLeaderboard>> onGotLeaderboards)
    {
        if (!FB.IsLoggedIn || mFBIDList.Count <= 0)
        {
            return false;
        }
        string message = "Getting Leaderboards for: ";
        foreach (string name in leaderboardNames)
        {
            message = message + "\n" + name;
        }
        Debug.Log(message);
        MakeWebRequest<GetLeaderboardRequest, GetLeaderboardResponse>(ServerURL + "leaderboard", new GetLeaderboardRequest
        {
            FBIDs = mFBIDList,
            LBIDs = leaderboardNames,
            AccessToken = AccessToken.CurrentAccessToken.TokenString
        }, response =>
        {
            if (response != null && response.Results != null)
            {
                List<cServerLeaderboard> leaderboards = new List<cServerLeaderboard>(response.Results.Count);
                foreach (KeyValuePair<string, Dictionary<string, long>> board in response.Results)
                {
                    if (!string.IsNullOrEmpty(board.Key) && board.Value != null)
                    {
                        Debug.Log("Got " + board.Value.Count + " scores for " + board.Key);
                        List<cLeaderboardScore> boardScores = new List<cLeaderboardScore>(board.Value.Count);
                        foreach (KeyValuePair<string, long> entry in board.Value)
                        {
                            // Any ID not in fbidToName, such as the player's own, takes myName.
                            // For example, scores {own: 50, friendA: 70} give one row named myName
                            // and one named with friendA's name.
                            boardScores.Add(new cLeaderboardScore
                            {
                                mFBID = entry.Key,
                                mScore = entry.Value,
                                mName = fbidToName.ContainsKey(entry.Key) ? fbidToName[entry.Key] : myName
                            });
                        }
                        leaderboards.Add(new cServerLeaderboard { mName = board.Key, mScores = boardScores });
                    }
                }
                onGotLeaderboards(leaderboards);
            }
        });
        return true;
    }

    /// <summary>
    /// A cache hit sets the sprite at once. Otherwise the Graph picture call sets it later, caches
    /// it and also copies it to the player if one exists. On an error or a null texture the image
    /// keeps its current sprite and nothing is cached, so the next call tries again.
    /// </summary>
    public void GetProfilePic(string FBID, Image image)
    {
        if (profilePicCache.ContainsKey(FBID))
        {
            image.sprite = profilePicCache[FBID];
            return;
        }
        Debug.Log(FBID + "/picture");
        FB.API(FBID + "/picture", HttpMethod.GET, result =>
        {
            if (string.IsNullOrEmpty(result.Error))
            {
                Texture2D texture = result.Texture;
                if (texture != null)
                {
                    // Uses a rect covering the whole texture with the pivot at its centre; a 50x50
                    // picture becomes a 50x50-pixel sprite.
                    Sprite sprite = Sprite.Create(result.Texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                    profilePicCache[FBID] = sprite;
                    image.sprite = sprite;
                    // The debug panel can ask before any player exists.
                    if (cPlayer.Instance != null)
                    {
                        cPlayer.Instance.mProfilePic = sprite;
                    }
                }
                else
                {
                    Debug.LogWarning("Texture was null");
                }
            }
            else
            {
                Debug.Log("Failed to get profile pic: " + result.Error);
            }
        }, null);
    }

    private void Update()
    {
        CloudPrefs.SaveIfChanged();
    }

    /// <summary>
    /// Debug panel, drawn only when AllowDebug is set; each button calls the same public methods
    /// the game uses.
    /// </summary>
    private void OnGUI()
    {
        if (!AllowDebug)
        {
            return;
        }
        if (GUILayout.Button("FB Login"))
        {
            FacebookButton();
        }
        if (GUILayout.Button("Upload Profile"))
        {
            // Uploads a fixed test profile with one public and one private key; the upload result
            // is ignored.
            cServerProfiles profiles = Instance.Profiles;
            cServerProfile profile = new cServerProfile();
            Dictionary<string, string> values = new Dictionary<string, string>();
            values.Add("hello", "world");
            profile.mPublicProfile = values;
            values = new Dictionary<string, string>();
            values.Add("private", "world");
            profile.mPrivateProfile = values;
            profiles.UploadProfile(profile, uploaded => { });
        }
        if (GUILayout.Button("Download Profile"))
        {
            Instance.Profiles.DownloadProfile(profile =>
            {
                Debug.Log("Private: " + Utilities.ToCommaSeparateList(profile.mPrivateProfile.Keys));
                Debug.Log("Public: " + Utilities.ToCommaSeparateList(profile.mPublicProfile.Keys));
            });
        }
        if (GUILayout.Button("Get Public Profiles"))
        {
            Instance.Profiles.GetPublicProfiles(Instance.mFriendFBIDs, result =>
            {
                Debug.Log("Got: " + result.Count + " friend profiles");
                foreach (cPublicServerProfile publicProfile in result)
                {
                    Debug.Log(publicProfile.mFBID + ": " + Utilities.ToCommaSeparateList(publicProfile.mPublicProfile.Keys));
                }
            });
        }
        GUILayout.BeginHorizontal();
        GUILayout.Label("LB Name");
        leaderboardName = GUILayout.TextField(leaderboardName);
        GUILayout.Label("Score");
        // A field that does not parse sets score to 0. For example, typing "12a" resets the field
        // to 0 on the next frame.
        int.TryParse(GUILayout.TextField(score.ToString()), out score);
        if (GUILayout.Button("Post Score"))
        {
            PostLeaderboardScore(leaderboardName, score);
        }
        GUILayout.EndHorizontal();
        if (GUILayout.Button("Get Profile Pic"))
        {
            GetProfilePic(AccessToken.CurrentAccessToken.UserId, ProfileImage);
        }
        if (GUILayout.Button("Get Leaderboard"))
        {
            List<string> names = new List<string>();
            names.Add(leaderboardName);
            // Only the first returned board is shown; a reply with no boards leaves the previous
            // rows in place.
            GetLeaderboardScores(names, leaderboards =>
            {
                if (leaderboards.Count > 0)
                {
                    scores = leaderboards[0].mScores;
                }
            });
        }
        foreach (cLeaderboardScore entry in scores)
        {
            GUILayout.Label(entry.mName + ": " + entry.mScore);
        }
    }

    /// <summary>
    /// Shape of the Graph /me/friends reply as parsed from JSON.
    /// </summary>
    private class GetFriendsResponse
    {
        public List<Friend> data;
    }

    private class PostLeaderboardRequest
    {
        public string LBID;
        public string FBID;
        public string AccessToken;
        public long Score;
    }

    /// <summary>
    /// Reply type for calls whose body is not read; callers only check it for null.
    /// </summary>
    private class EmptyResponse
    {
    }

    private class GetLeaderboardRequest
    {
        public List<string> FBIDs;
        public List<string> LBIDs;
        public string AccessToken;
    }

    private class GetLeaderboardResponse
    {
        /// <summary>
        /// Maps a leaderboard name to a map of Facebook ID to score.
        /// </summary>
        public Dictionary<string, Dictionary<string, long>> Results;
    }

    /// <summary>
    /// Used for both a friend entry and the /me reply, which share id and name.
    /// </summary>
    private struct Friend
    {
        public string id;
        public string name;
    }
}
