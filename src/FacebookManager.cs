/*
 * Wraps the Facebook Unity SDK in a singleton that initializes it on Awake, logs in with read
 * permissions, then fetches the user's name, avatar and friends who use the app, firing the public
 * events as each asynchronous Graph response arrives. A login result goes through m_LoginCallback
 * and an invitable-friends result through OnLoadFriends; each is stored before the SDK call, then
 * invoked once and nulled by the response that ends that flow. Names of invited friends are kept
 * as one comma-joined PlayerPrefs string, are left out of the invitable list, and are dropped once
 * they show up among app friends. Sprites made from downloaded textures are destroyed when friend
 * lists are cleared, on logout and on destroy.
 */
using Facebook.MiniJSON;
using Facebook.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class FacebookManager : Singleton<FacebookManager>
{
    #region Consts

    /// <summary>
    /// PlayerPrefs key for the comma-joined names of invited friends; read once in Awake and
    /// rewritten in full on every add or remove.
    /// </summary>
    public const string PREFS_KEY_FB_WAITED_INVITE_FRIENDS = "fb_waited_invite_friends";

    /// <summary>
    /// Graph path for invitable friends with name and a 128x128 picture, up to 1000 per page; the
    /// response handler reads only the first page's data array.
    /// </summary>
    private const string m_requestFieldsInvitableFriends = "/me/invitable_friends?fields=name,picture.width(128).height(128)&limit=1000";

    #endregion

    #region Events

    /// <summary>
    /// Raised with the new avatar sprite, or with null when the picture request fails or returns no
    /// texture.
    /// </summary>
    public System.Action<Sprite> OnLoadUserAvatar;
    /// <summary>
    /// Raised with the live FriendAppList itself, before its pictures are downloaded, so Picture
    /// fields may still be null and are filled in later on the same objects.
    /// </summary>
    public System.Action<List<FBSocialFriend>> OnGetAppFriends;
    /// <summary>
    /// Raised after the /me response succeeds, right after the login callback is given true.
    /// </summary>
    public System.Action OnLogin;
    /// <summary>
    /// Raised by WaitForLogout once the SDK reports logged out and all user data has been cleared.
    /// </summary>
    public System.Action OnLogout;

    #endregion

    #region Properties

    /// <summary>
    /// Reads the SDK's current token into AccessToken on first access if none is cached; returns
    /// string.Empty while no token is known.
    /// </summary>
    public string UserId
    {
        get
        {
            if (AccessToken == null)
                AccessToken = Facebook.Unity.AccessToken.CurrentAccessToken;
            if (AccessToken == null)
                return string.Empty;
            return AccessToken.UserId;
        }
    }

    public string UserName { get; private set; }

    public Sprite UserPicture { get; private set; }

    /// <summary>
    /// Set after an interactive or publish login, or on demand by UserId; set to null by
    /// ClearUserProperties.
    /// </summary>
    public AccessToken AccessToken { get; private set; }

    public bool IsLoggedIn { get { return FB.IsLoggedIn; } }

    #endregion

    #region Members

    /// <summary>
    /// Requested by Login; publish permission is asked for separately, only when sharing.
    /// </summary>
    private readonly string[] m_readPermissions = new string[] {
        "public_profile",
        "user_friends",
        "user_games_activity"
	};

    /// <summary>
    /// Only the first entry is checked, by SharePost and AutoSharePost, to decide whether a publish
    /// login is needed.
    /// </summary>
    private readonly string[] m_publishPermissions = new string[] {
        "publish_actions"
	};

    /// <summary>
    /// Pending login result: false on a cancelled login or a /me error, true on /me success, nulled
    /// after either so it fires only once.
    /// </summary>
    private System.Action<bool> m_LoginCallback;
    /// <summary>
    /// Pending invitable-friends result, set by GetInvitableFriends and nulled by the response
    /// handler after it is invoked.
    /// </summary>
    private System.Action<List<SocialFriend>> OnLoadFriends;

    /// <summary>
    /// Invitable friends minus any whose name is in FriendWaitedInviteList; rebuilt from scratch on
    /// each invitable response.
    /// </summary>
    private List<FBSocialFriend> FriendInvitableList = new List<FBSocialFriend>();
    /// <summary>
    /// Holds names, not ids, so the invitable and app-friend lists are matched against it by name.
    /// </summary>
    private List<string> FriendWaitedInviteList = new List<string>();
    /// <summary>
    /// Handed out by reference through OnGetAppFriends; when it is cleared its sprites are
    /// destroyed, so outside holders keep friends whose Picture refers to a destroyed sprite.
    /// </summary>
    public List<FBSocialFriend> FriendAppList = new List<FBSocialFriend>();

    /// <summary>
    /// Rebuilt by GetScores; emptied on a score error, by ResetScore and on logout.
    /// </summary>
    private List<UserScoreData> m_LastRequestedScores = new List<UserScoreData>();

    #endregion

    public List<UserScoreData> LastRequestedScores
    {
        get { return m_LastRequestedScores; }
    }

    #region Manager implementation

    /// <summary>
    /// When the SDK is already initialized only ActivateApp runs and no user data is fetched here.
    /// The waiting list loads synchronously in both branches, before any friend response can arrive
    /// and be filtered against it.
    /// </summary>
    private void Awake()
    {
        if (!FB.IsInitialized)
        {
            Debug.Log("FACEBOOK: Awake: Not Inited!");
            FB.Init(InitCallback, OnHideUnity);
        }
        else
        {
            Debug.Log("FACEBOOK: Awake: Inited!");
            FB.ActivateApp();
        }

        LoadWaitingInviteFriends();
    }

    /// <summary>
    /// With a restored session, user info and friends are fetched without Login; m_LoginCallback is
    /// then null, so only OnLogin reports it.
    /// </summary>
    private void InitCallback()
    {
        if (FB.IsInitialized)
        {
            Debug.Log("FACEBOOK: InitCallback: Inited!");
            FB.ActivateApp();

            if (FB.IsLoggedIn)
            {
                GetUserInfoOnLogin();
            }
        }
        else
        {
            Debug.LogWarning("FACEBOOK: Failed to Initialize the Facebook SDK");
        }
    }

    /// <summary>
    /// Visibility handler required by FB.Init; nothing is done when the game is hidden or shown.
    /// </summary>
    private void OnHideUnity(bool isGameShown)
    {
    }

    /// <summary>
    /// When already logged in the callback gets false at once, the same value as a failed login.
    /// </summary>
    public void Login(System.Action<bool> callback)
    {
        if (!FB.IsLoggedIn)
        {
            m_LoginCallback = callback;
            FB.LogInWithReadPermissions(m_readPermissions, AuthCallback);
        }
        else
        {
            if (callback != null)
                callback.Invoke(false);
        }
    }

    /// <summary>
    /// Success is not reported here: the token is cached and m_LoginCallback waits for the /me
    /// response. Any result that leaves the SDK logged out, cancel or error alike, is reported as
    /// false.
    /// </summary>
    private void AuthCallback(ILoginResult result)
    {
        Debug.Log("FB AuthCallback!");
        if (FB.IsLoggedIn)
        {
            AccessToken = Facebook.Unity.AccessToken.CurrentAccessToken;
            GetUserInfoOnLogin();
        }
        else
        {
            Debug.Log("User cancelled login");
            if (m_LoginCallback != null)
            {
                m_LoginCallback(false);
                m_LoginCallback = null;
            }
        }
    }

    /// <summary>
    /// The two Graph requests run independently, and their responses may arrive in either order.
    /// The analytics login event fires at once, before either returns, both after Login and after a
    /// restored session.
    /// </summary>
    private void GetUserInfoOnLogin()
    {
        GetUserInfoRequest();
        GetAppFriends();

        AnalyticsManager.Instance.EventFire(new SocialOnLoginEvent { Network = SocialOnLoginEvent.eSocialType.FACEBOOK });
    }

    /// <summary>
    /// The coroutine starts before LogOut so it can poll FB.IsLoggedIn every frame until it turns
    /// false. When not logged in, the callback runs immediately, without clearing data or firing
    /// OnLogout.
    /// </summary>
    public void Logout(System.Action callback)
    {
        if (FB.IsLoggedIn)
        {
            StartCoroutine(WaitForLogout(callback));
            FB.LogOut();
        }
        else
        {
            if (callback != null)
                callback.Invoke();
        }
    }

    private IEnumerator WaitForLogout(System.Action callback)
    {
        while (FB.IsLoggedIn)
            yield return null;

        // Clearing comes before the notifications so their handlers already see empty user state.
        ClearUserProperties();

        if (callback != null)
            callback.Invoke();
        if (OnLogout != null)
            OnLogout.Invoke();
    }

    #endregion

    #region User Info

    private void GetUserInfoRequest()
    {
        // Default /me fields; only "name" is read from the response.
        FB.API("/me", HttpMethod.GET, GetUserInfoResponse);
    }

    /// <summary>
    /// On error the login callback gets false, and neither the avatar request nor OnLogin happens.
    /// On success, login is reported before the avatar request returns, so UserPicture may still be
    /// null in OnLogin handlers.
    /// </summary>
    private void GetUserInfoResponse(IGraphResult result)
    {
        Debug.Log("FB Get UserInfo!");
        if (!string.IsNullOrEmpty(result.Error))
        {
            Debug.Log("FB Get UserInfo Error: " + result.Error);
            if (m_LoginCallback != null)
            {
                m_LoginCallback(false);
                m_LoginCallback = null;
            }
            return;
        }
        Debug.Log("FB User: " + result.RawResult);

        var dict = result.ResultDictionary;

        object name = null;
        // A missing or null name leaves UserName unchanged.
        if (dict.TryGetValue("name", out name) && name != null)
        {
            UserName = (string)name;
        }

        GetUserAvatarRequest();

        if (m_LoginCallback != null)
        {
            m_LoginCallback(true);
            m_LoginCallback = null;
        }
        if (OnLogin != null)
            OnLogin.Invoke();
    }

    private void GetUserAvatarRequest()
    {
        Debug.Log("FB Get User Picture!");
        FB.API("/me/picture", HttpMethod.GET, GetUserAvatarResponse);
    }

    private void GetUserAvatarResponse(IGraphResult result)
    {
        if (!string.IsNullOrEmpty(result.Error) || result.Texture == null)
        {
            Debug.Log("FB GetUserAvatar Error: " + result.Error);
            if (OnLoadUserAvatar != null)
                OnLoadUserAvatar.Invoke(null);
            return;
        }

        Debug.Log("FB GetUserAvatar size: " + result.Texture.width + ", " + result.Texture.height);

        // The sprite covers the whole texture with its pivot in the centre.
        UserPicture = Sprite.Create(result.Texture, new Rect(0, 0, result.Texture.width, result.Texture.height), new Vector2(0.5f, 0.5f));

        if (OnLoadUserAvatar != null)
            OnLoadUserAvatar.Invoke(UserPicture);
    }

    #endregion

    #region Invitable Friends

    private void GetInvitableFriendsRequest()
    {
        FB.API(m_requestFieldsInvitableFriends, HttpMethod.GET, GetInvitableFriendsResponse);
    }

    /// <summary>
    /// On error the pending callback gets null. Otherwise the old list is cleared (destroying its
    /// sprites) and rebuilt, skipping entries that are not objects, that Deserialize rejects, or
    /// whose name is waiting for an invite. Example: three entries, one with a waiting name, gives
    /// two friends.
    /// </summary>
    private void GetInvitableFriendsResponse(IGraphResult result)
    {
        Debug.Log("GetInvitableFriendsCallback");

        if (result.Error != null)
        {
            Debug.LogError(result.Error);
            if (OnLoadFriends != null)
            {
                OnLoadFriends(null);
                OnLoadFriends = null;
            }
            return;
        }

        Debug.Log(result.RawResult);

        ClearFriendList(FriendInvitableList);

        object obj = null;

        if (result.ResultDictionary.TryGetValue("data", out obj))
        {
            List<object> friendsList = (List<object>)(obj);

            for (int i = 0; i < friendsList.Count; i++)
            {
                Dictionary<string, object> friend = friendsList[i] as Dictionary<string, object>;

                if (friend == null)
                    continue;

                FBSocialFriend f = FBSocialFriend.Deserialize(friend);
                if (f == null)
                {
                    Debug.LogWarning("FB: Invitable Friend not deserialized!");
                    continue;
                }

                if (FriendWaitedInviteList.Contains(f.Name))
                {
                    Debug.Log("FB: Invitable Friend waiting invite: " + f.Name);
                    continue;
                }

                Debug.Log("FB: Invitable Friend added: " + f.Name);
                FriendInvitableList.Add(f);
            }

            if (OnLoadFriends != null)
            {
                // ConvertAll builds a new list holding the same friend objects, so pictures set
                // later by the download also appear on them.
                OnLoadFriends(FriendInvitableList.ConvertAll(x => (SocialFriend)x));
                OnLoadFriends = null;
            }

            // Each friend's Picture is filled in place by the download that follows.
            StartCoroutine(DownloadFriendPictures(FriendInvitableList, null));
        }

        Debug.Log("FB: Invitable Friends are Loaded!");
    }

    /// <summary>
    /// Downloads one picture at a time, each yield waiting for its request. A failed download
    /// leaves that friend's Picture as it was. The callback gets null for an empty list, otherwise
    /// the same list after the last download.
    /// </summary>
    private IEnumerator DownloadFriendPictures(List<FBSocialFriend> list, System.Action<List<FBSocialFriend>> callback)
    {
        if (list == null || list.Count == 0)
        {
            if (callback != null)
                callback(null);
            yield break;
        }

        for (int i = 0; i < list.Count; i++)
        {
            WWW www = new WWW(list[i].PictureURL);
            yield return www;

            if (www.error != null)
            {
                Debug.LogError(www.error);
            }
            else
            {
                Debug.Log("FB GetFriendPictures size: " + www.texture.width + ", " + www.texture.height);
                list[i].Picture = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
            }
        }

        if (callback != null)
            callback(list);
    }

    /// <summary>
    /// Sends a /{id}/picture request for every friend at once. The friend local is declared inside
    /// the loop, so each lambda captures its own friend and each response sets the right Picture.
    /// </summary>
    private void GetFriendPicturesRequest(List<FBSocialFriend> list)
    {
        if (list == null || list.Count == 0)
            return;
        for (int i = 0; i < list.Count; i++)
        {
            FBSocialFriend friend = list[i];
            string requestUrl = string.Format("/{0}/picture", friend.Id);
            FB.API(requestUrl, HttpMethod.GET,
            (result) =>
            {
                if (result.Error != null)
                {
                    Debug.LogError(result.Error + ": for friend " + friend.Id);
                    return;
                }

                if (result.Texture == null)
                {
                    Debug.Log("LoadFriendImg: No Texture returned");
                    return;
                }

                Debug.Log("FB GetFriendPictures size: " + result.Texture.width + ", " + result.Texture.height);
                friend.Picture = Sprite.Create(result.Texture, new Rect(0, 0, result.Texture.width, result.Texture.height), new Vector2(0.5f, 0.5f));
            });
        }
    }

    /// <summary>
    /// A second call before the first response replaces the stored callback; the first response to
    /// arrive goes to the newest caller and nulls it.
    /// </summary>
    public void GetInvitableFriends(System.Action<List<SocialFriend>> callback)
    {
        Debug.Log("FB: GetInvitableFriends! ");

        OnLoadFriends = (list) =>
        {
            if (callback != null)
                callback(list);
        };

        GetInvitableFriendsRequest();
    }

    /// <summary>
    /// Sends an app request to just this friend, with a localized message and title; friend and
    /// callback are captured for InviteFriendsCallback.
    /// </summary>
    public void InviteFriend(FBSocialFriend friend, System.Action<bool, string> callback)
    {
        FB.AppRequest(
            message: Localizator.Get("fb_invite_message"),
            to: new[] { friend.Id},
            filters: null,
            excludeIds: null,
            maxRecipients: (int?)null,
            data: string.Empty,
            title: Localizator.Get("fb_invite_title"),
            callback: (result) => { InviteFriendsCallback(result, friend, callback); }
        );
    }

    /// <summary>
    /// Success needs both "request" and "to" in the result; the friend's name is then saved as
    /// waiting and the callback gets true with an empty message. An SDK error gives false with its
    /// text.
    /// </summary>
    private void InviteFriendsCallback(IAppRequestResult result, FBSocialFriend friend, System.Action<bool, string> callback)
    {
        Debug.Log("AppRequestCallback");

        if (result.Error != null)
        {
            Debug.LogError(result.Error);
            if (callback != null)
                callback(false, result.Error);
            return;
        }

        Debug.Log(result.RawResult);

        if (result.ResultDictionary.ContainsKey("request") && result.ResultDictionary.ContainsKey("to"))
        {
            Debug.Log("did_complete: name: " + friend.Name);

            SaveWaitingInviteFriend(friend.Name);

            if (callback != null)
                callback(true, string.Empty);
        }
        else
        {
            // Without a "cancelled" key the failure is reported with an empty message; with
            // cancelled true, the localized "invite_cancelled" text is used.
            bool cancelled = false;
            object cancelledValue;
            if (result.ResultDictionary.TryGetValue("cancelled", out cancelledValue))
            {
                cancelled = (bool)cancelledValue;
            }

            string msg = cancelled ? Localizator.Get("invite_cancelled") : string.Empty;

            if (callback != null)
                callback(false, msg);
        }
    }

    #endregion

    #region App Friends

    /// <summary>
    /// Public so the app-friend list can be refreshed after login too; each call clears and
    /// rebuilds FriendAppList.
    /// </summary>
    public void GetAppFriends()
    {
        Debug.Log("FACEBOOK: GetAppFriends Start!");

        string query = "/me/friends?fields=installed,name,picture";
        FB.API(query, Facebook.Unity.HttpMethod.GET, ProcessAppFriends);
    }

    /// <summary>
    /// Re-parses RawResult with MiniJSON and expects every entry to carry id, name and
    /// picture.data.url; those casts and indexers hold no fallback. Each app friend's name is
    /// removed from the waiting list, so an invited friend who joins leaves the persisted list.
    /// </summary>
    private void ProcessAppFriends(IGraphResult result)
    {
        Debug.Log("FACEBOOK: result:" + result.RawResult);
        if (string.IsNullOrEmpty(result.Error))
        {
            ClearFriendList(FriendAppList);

            Dictionary<string, object> dict = Json.Deserialize(result.RawResult) as Dictionary<string, object>;
            List<object> friendsList = dict["data"] as List<object>;

            foreach (Dictionary<string, object> entry in friendsList)
            {
                string userId = (string)entry["id"];
                string userName = (string)entry["name"];

                Dictionary<string, object> pictureDict = entry["picture"] as Dictionary<string, object>;
                Dictionary<string, object> pictureDataDict = pictureDict["data"] as Dictionary<string, object>;

                string pictureUrl = (string)pictureDataDict["url"];

                Debug.Log("FB App Friend: " + userName);

                FBSocialFriend f = new FBSocialFriend()
                {
                    Id = userId,
                    Name = userName,
                    PictureURL = pictureUrl,
                };
                if (!FriendAppList.Contains(f))
                {
                    FriendAppList.Add(f);
                }

                RemoveWaitingInviteFriend(f.Name);
            }

            if (OnGetAppFriends != null)
                OnGetAppFriends(FriendAppList);

            // The event has already fired with friends whose pictures are null; this coroutine
            // fills them in afterwards.
            StartCoroutine(DownloadAppFriendsPictures());
        }
        else
        {
            Debug.LogError("FB GetAppFriendsCallback error: " + result.Error);
        }
    }

    /// <summary>
    /// Sequential downloads, skipping friends that already have a Picture. A failed request or
    /// missing texture sets Picture to null, and each request is disposed once handled. Count is
    /// read on every pass, so a list cleared during a download ends the loop after the current
    /// item.
    /// </summary>
    private IEnumerator DownloadAppFriendsPictures()
    {
        if (FriendAppList.Count == 0)
            yield break;

        for (int i = 0; i < FriendAppList.Count; i++)
        {
            FBSocialFriend friend = FriendAppList[i];
            if (friend.Picture != null)
                continue;

            WWW wwwRequest = new WWW(friend.PictureURL);
            yield return wwwRequest;

            Sprite picture = null;

            if (wwwRequest.error != null)
            {
                Debug.Log(wwwRequest.error);
            }
            else
            {
                // textureNonReadable keeps no CPU-side copy of the pixels, which the sprite does
                // not need.
                Texture2D texture = wwwRequest.textureNonReadable;
                if (texture != null)
                {
                    picture = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                }
            }

            friend.Picture = picture;
            wwwRequest.Dispose();
        }
    }

    #endregion

    #region Waiting Invite Friends

    private void LoadWaitingInviteFriends()
    {
        Debug.Log("Load waiting friends!");
        // Reset first so a missing or empty saved value leaves an empty list, not a stale one.
        FriendWaitedInviteList = new List<string>();

        string savedData = PlayerPrefs.GetString(PREFS_KEY_FB_WAITED_INVITE_FRIENDS, string.Empty);
        if (string.IsNullOrEmpty(savedData))
        {
            Debug.Log("Waiting friends empty!");
            return;
        }

        Debug.Log("Waiting friends: " + savedData);

        // Example: a saved "Ann,Bob" gives the list ["Ann", "Bob"].
        FriendWaitedInviteList = savedData.Split(new char[] { ',' }).ToList();
    }

    /// <summary>
    /// Appends without checking for duplicates, then writes the whole list back. Example: ["Ann"]
    /// plus "Bob" is stored as "Ann,Bob".
    /// </summary>
    private void SaveWaitingInviteFriend(string userName)
    {
        Debug.Log("Save friend: " + userName);

        FriendWaitedInviteList.Add(userName);
        PlayerPrefs.SetString(PREFS_KEY_FB_WAITED_INVITE_FRIENDS, string.Join(",", FriendWaitedInviteList.ToArray()));
    }

    /// <summary>
    /// List.Remove drops only the first match, so if a name was saved twice one copy remains;
    /// nothing is written when the name is absent.
    /// </summary>
    private void RemoveWaitingInviteFriend(string userName)
    {
        if (!FriendWaitedInviteList.Contains(userName))
            return;

        FriendWaitedInviteList.Remove(userName);
        PlayerPrefs.SetString(PREFS_KEY_FB_WAITED_INVITE_FRIENDS, string.Join(",", FriendWaitedInviteList.ToArray()));
    }

    #endregion

    #region Share

    /// <summary>
    /// With no token, or a token lacking publish_actions, a publish login runs first; on success
    /// the share goes ahead, and the token, user info and analytics event are refreshed. On error
    /// or cancel the callback gets false with the error text or the raw result. autoshare selects a
    /// direct feed post over the share dialog.
    /// </summary>
    public void SharePost(bool autoshare, string message, UnityAction<bool, string> callback)
    {
        Debug.Log("FB Share Post Start!");

        if (Facebook.Unity.AccessToken.CurrentAccessToken == null || Facebook.Unity.AccessToken.CurrentAccessToken != null && !Facebook.Unity.AccessToken.CurrentAccessToken.Permissions.Contains(m_publishPermissions[0]))
        {
            FB.LogInWithPublishPermissions(m_publishPermissions, result =>
            {
                if (string.IsNullOrEmpty(result.Error) && !result.Cancelled)
                {
                    // AutoSharePost checks the SDK's current token, not the cached AccessToken
                    // field, so calling it before that field is updated below is fine.
                    if (autoshare)
                        AutoSharePost(message, callback);
                    else
                        SharePostRequest(message, callback);

                    AccessToken = Facebook.Unity.AccessToken.CurrentAccessToken;
                    GetUserInfoRequest();
                    AnalyticsManager.Instance.EventFire(new SocialOnLoginEvent { Network = SocialOnLoginEvent.eSocialType.FACEBOOK });
                }
                else if (callback != null)
                    callback(false, !string.IsNullOrEmpty(result.Error) ? result.Error : result.RawResult);
            });
        }
        else
        {
            if (autoshare)
                AutoSharePost(message, callback);
            else
                SharePostRequest(message, callback);
        }
    }

    /// <summary>
    /// Repeats the permission check because it is reached directly too. The result is treated as
    /// success only with no error, no cancel and a non-empty raw result, which is passed on as the
    /// message.
    /// </summary>
    private void AutoSharePost(string message, UnityAction<bool, string> callback)
    {
        if (Facebook.Unity.AccessToken.CurrentAccessToken == null || Facebook.Unity.AccessToken.CurrentAccessToken != null && !Facebook.Unity.AccessToken.CurrentAccessToken.Permissions.Contains(m_publishPermissions[0]))
        {
            if (callback != null)
                callback(false, "Facebook error: User is not logged in!");
            return;
        }

        string title = Localizator.Get("fb_share_post_title");
        string caption = Localizator.Get("fb_share_post_caption");
        string storedev_url = Singleton<ProjectData>.Instance.GarlevanData.StoreDevURL;
        string imageURL = Singleton<ProjectData>.Instance.GarlevanData.SHARE_SPLASH_URL_GARLEVAN;

        Dictionary<string, string> shareParams = new Dictionary<string, string>();
        shareParams["message"] = message;
        shareParams["link"] = storedev_url;
        // Link and picture come from project data: its store URL and share splash image URL.
        shareParams["picture"] = imageURL;
        shareParams["caption"] = caption;

        FB.API("/me/feed", HttpMethod.POST, (result) =>
        {
            if (result == null)
            {
                if (callback != null)
                    callback(false, "Facebook Share Error: result is null!");
                return;
            }

            if (!string.IsNullOrEmpty(result.Error))
            {
                Debug.LogError("Error Response:\n" + result.Error);
                if (callback != null)
                    callback(false, result.Error);
            }
            else if (result.Cancelled)
            {
                Debug.LogWarning("Cancelled Response:\n" + result.RawResult);
                if (callback != null)
                    callback(false, result.RawResult);
            }
            else if (!string.IsNullOrEmpty(result.RawResult))
            {
                Debug.Log("Success Response:\n" + result.RawResult);
                if (callback != null)
                    callback(true, result.RawResult);
            }
            else
            {
                Debug.LogWarning("Empty Response\n");
                if (callback != null)
                    callback(false, "Facebook Share Error: empty response!");
            }
        }, shareParams);
    }

    /// <summary>
    /// Opens the share dialog instead of posting directly. new Uri throws before any dialog opens
    /// if either project URL is null or not an absolute URI. Results are classified as in
    /// AutoSharePost.
    /// </summary>
    private void SharePostRequest(string message, UnityAction<bool, string> callback)
    {
        Debug.Log("FACEBOOK: Share Post!");

        string title = Localizator.Get("fb_share_post_title");
        string caption = Localizator.Get("fb_share_post_caption");
        string storedev_url = Singleton<ProjectData>.Instance.GarlevanData.StoreDevURL;
        string imageURL = Singleton<ProjectData>.Instance.GarlevanData.SHARE_SPLASH_URL_GARLEVAN;

        FB.ShareLink(
            new Uri(storedev_url),
            title,
            message,
            new Uri(imageURL), (result) =>
            {
                if (result == null)
                {
                    if (callback != null)
                        callback(false, "Facebook Share Error: result is null!");
                    return;
                }

                if (!string.IsNullOrEmpty(result.Error))
                {
                    Debug.LogError("Error Response:\n" + result.Error);
                    if (callback != null)
                        callback(false, result.Error);
                }
                else if (result.Cancelled)
                {
                    Debug.LogWarning("Cancelled Response:\n" + result.RawResult);
                    if (callback != null)
                        callback(false, result.RawResult);
                }
                else if (!string.IsNullOrEmpty(result.RawResult))
                {
                    Debug.Log("Success Response:\n" + result.RawResult);
                    if (callback != null)
                        callback(true, result.RawResult);
                }
                else
                {
                    Debug.LogWarning("Empty Response\n");
                    if (callback != null)
                        callback(false, "Facebook Share Error: empty response!");
                }
            }
        );
    }

    #endregion

    #region ScoreBoard

    /// <summary>
    /// An error clears LastRequestedScores and gives the callback null. Each entry is kept only if
    /// its id matches an app friend or the current user; others are dropped. Order follows the
    /// response, e.g. [me, friendA, stranger] gives [friendA entry, me entry] only if friendA
    /// precedes me in the response. Pictures are shared by reference with friends and UserPicture.
    /// </summary>
    public void GetScores(System.Action<List<UserScoreData>> callback)
    {
        string query = "/app/scores?fields=score,user.limit(20)";
        FB.API(query, HttpMethod.GET, (IGraphResult result) =>
        {
            Debug.Log("*GetScoresCallback START*");
            if (!string.IsNullOrEmpty(result.Error))
            {
                Debug.LogError(result.Error);
                m_LastRequestedScores.Clear();
                if (callback != null)
                    callback(null);
                return;
            }

            Debug.Log("FB Score: " + result.RawResult);

            List<UserScoreData> resultList = new List<UserScoreData>();

            FBScoreResponse response = FBScoreResponse.Deserialize(Json.Deserialize(result.RawResult) as Dictionary<string, object>);

            for (int i = 0; i < response.Users.Count; i++)
            {
                Debug.Log("User ID: " + response.Users[i].user.id);

                string uid = response.Users[i].user.id;
                int score = response.Users[i].score;

                // Linear scan of FriendAppList per score entry; friends must have been loaded
                // first or no friend entries appear.
                FBSocialFriend friend = FriendAppList.Where(x => x.Id.Equals(uid)).FirstOrDefault();
                if (friend != null)
                {
                    UserScoreData data = new UserScoreData
                    {
                        Id = friend.Id,
                        IsCurrentUser = false,
                        Name = friend.Name,
                        PictureUrl = friend.PictureURL,
                        Rank = 0,
                        Picture = friend.Picture
                    };

                    resultList.Add(data);
                }
                else
                {
                    Debug.Log("User ID: friend not found.");
                }

                if (uid.Equals(this.UserId))
                {
                    UserScoreData data = new UserScoreData
                    {
                        Id = this.UserId,
                        IsCurrentUser = true,
                        Name = this.UserName,
                        PictureUrl = string.Empty,
                        Rank = 0,
                        Picture = UserPicture
                    };
                    resultList.Add(data);
                }
            }

            m_LastRequestedScores = resultList;
            Debug.Log("*GetScoresCallback END*");
            if (callback != null)
                callback(resultList);
        });
    }

    /// <summary>
    /// The callback runs after both error and success without saying which. GetScores(null) is
    /// asynchronous, so LastRequestedScores may not be refreshed yet when the callback runs.
    /// </summary>
    public void PostScore(int score, System.Action callback = null)
    {
        // post new score
        Debug.Log("FB Impl: PostScore: " + score);
        var scoreData = new Dictionary<string, string>();
        scoreData["score"] = score.ToString();

        FB.API("/me/scores", HttpMethod.POST, (IGraphResult result) =>
        {
            Debug.Log("FB PostScore Result: " + result.RawResult);
            if (!string.IsNullOrEmpty(result.Error))
            {
                Debug.LogError(result.Error);
                if (callback != null)
                    callback();
            }
            else
            {
                Debug.Log("PostScore Result: " + result.RawResult);
                GetScores(null);
                if (callback != null)
                    callback();
            }
        }, scoreData);
    }

    /// <summary>
    /// Does nothing when there are no scores; otherwise destroys only the sprites no longer held
    /// elsewhere and empties the list.
    /// </summary>
    public void ResetScore()
    {
        if (m_LastRequestedScores == null || m_LastRequestedScores.Count == 0)
            return;

        for (int i = 0; i < m_LastRequestedScores.Count; i++)
        {
            if (m_LastRequestedScores[i].Picture != null && m_LastRequestedScores[i].Picture != UserPicture && !FriendAppList.Exists(x => x.Picture == m_LastRequestedScores[i].Picture))
            {
                // These sprites are the same objects held by FriendAppList and UserPicture, so
                // only those that neither holds any more are destroyed here.
                GameObject.Destroy(m_LastRequestedScores[i].Picture);
            }
        }

        m_LastRequestedScores.Clear();
    }

    #endregion

    #region Clear

    /// <summary>
    /// Called by WaitForLogout and OnDestroy. Score entries are cleared without destroying their
    /// sprites, since those come from the friend lists and UserPicture, which are cleared or
    /// destroyed here. The waiting list is emptied in memory only; PlayerPrefs still holds it, so
    /// it returns on the next Awake.
    /// </summary>
    private void ClearUserProperties()
    {
        UserName = string.Empty;

        if (UserPicture != null)
            GameObject.Destroy(UserPicture);

        AccessToken = null;

        m_LastRequestedScores.Clear();

        ClearFriendList(FriendAppList);
        ClearFriendList(FriendInvitableList);

        FriendWaitedInviteList.Clear();
    }

    /// <summary>
    /// Destroys each non-null sprite before emptying the list; the friend objects themselves may
    /// still be held by callers.
    /// </summary>
    private void ClearFriendList(List<FBSocialFriend> list)
    {
        if (list == null || list.Count == 0)
            return;

        foreach (FBSocialFriend user in list)
        {
            if (user.Picture != null)
            {
                GameObject.Destroy(user.Picture);
            }
        }

        list.Clear();
    }

    /// <summary>
    /// User data and sprites are released before the base singleton teardown runs.
    /// </summary>
    protected override void OnDestroy()
    {
        ClearUserProperties();
        base.OnDestroy();
    }

    #endregion
}
