using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using StandIn;
using UnityEngine;
using Xunit;

public class FacebookManagerTests : SceneTest
{
    private const string WaitingKey = FacebookManager.PREFS_KEY_FB_WAITED_INVITE_FRIENDS;

    [Fact]
    public void Start_LoadsKeptSessionWithoutLoginAndReadsWaitingInvites()
    {
        // A kept session should make the manager sign in by itself on start, with no call to
        // Login.
        Account.Current.KeptSession = true;
        PlayerPrefs.SetString(WaitingKey, "Cid Moss");
        GameObject managerObject = new GameObject("FacebookManager");
        // The object is made inactive before AddComponent so the component's startup waits for
        // SetActive(true) below, after the OnLogin handler is attached; otherwise the kept-session
        // sign-in would run before logins could count it.
        managerObject.SetActive(false);
        FacebookManager facebook = managerObject.AddComponent<FacebookManager>();
        int logins = 0;
        facebook.OnLogin += () => logins++;

        managerObject.SetActive(true);

        Assert.Equal(1, logins);
        Assert.Equal("Ann Lee", facebook.UserName);
        Assert.Equal(100, facebook.UserPicture.rect.width);
        Assert.Equal(new[] { "Bob Stone" }, Names(facebook.FriendAppList));
        // Cid Moss, listed as waiting in PlayerPrefs, is left out, so only Dee Park is invitable.
        Assert.Equal(new[] { "Dee Park" }, Names(InvitableFriends()));
    }

    [Fact]
    public void Login_WhenSignedIn_AnswersFalse()
    {
        bool? answer = null;
        // SignIn has already signed in, so a second Login is expected to answer false.
        SignIn().Login(success => answer = success);

        Assert.False(answer);
    }

    [Fact]
    public void Logout_ClearsUserOneFrameLater()
    {
        FacebookManager facebook = SignIn();
        int calls = 0;
        facebook.OnLogout += () => calls++;

        facebook.Logout(() => calls++);
        // Neither the callback nor OnLogout has run yet, because logout finishes only when a frame
        // runs; afterwards each has added one, making 2.
        Assert.Equal(0, calls);
        Scene.RunFrames();

        Assert.Equal(2, calls);
        Assert.False(facebook.IsLoggedIn);
        Assert.Equal(string.Empty, facebook.UserName);
        Assert.Empty(facebook.FriendAppList);
    }

    [Fact]
    public void GetAppFriends_GivesPlayersThenPicturesAndEndsTheirWait()
    {
        PlayerPrefs.SetString(WaitingKey, "Bob Stone,Cid Moss");
        FacebookManager facebook = SignIn();
        List<FBSocialFriend> friends = null;
        facebook.OnGetAppFriends += list => friends = list;

        // Bob Stone plays and is also waiting, so he comes back at once with no picture yet; the
        // frames that follow load his picture and drop him from the waiting list, leaving only Cid
        // Moss.
        facebook.GetAppFriends();
        Assert.Equal(new[] { "Bob Stone" }, Names(friends));
        Assert.True(friends[0].Picture == null);
        Scene.RunFrames();

        Assert.Equal(128, friends[0].Picture.rect.width);
        Assert.Equal("Cid Moss", PlayerPrefs.GetString(WaitingKey));
    }

    [Fact]
    public void GetInvitableFriends_GivesNonPlayersThenPictures()
    {
        SignIn();

        List<SocialFriend> friends = InvitableFriends();
        Assert.Equal(new[] { "Cid Moss", "Dee Park" }, Names(friends));
        Scene.RunFrames();

        Assert.All(friends, f => Assert.Equal(128, f.Picture.rect.width));
    }

    [Fact]
    public void GetInvitableFriends_OnGraphError_GivesNull()
    {
        List<SocialFriend> friends = new List<SocialFriend>();

        // There is no SignIn, so the graph request fails; friends starts out non-null so that the
        // null below shows the callback ran and gave null.
        FacebookManager.Instance.GetInvitableFriends(list => friends = list);

        Assert.Null(friends);
    }

    [Fact]
    public void InviteFriend_Sent_KeepsFriendFromInvitableAcrossRestart()
    {
        SignIn();
        bool? sent = null;
        string message = null;

        FacebookManager.Instance.InviteFriend((FBSocialFriend)InvitableFriends()[0], (s, m) => { sent = s; message = m; });

        Assert.True(sent);
        Assert.Equal(string.Empty, message);
        // A sent invite removes Cid Moss from the invitable list.
        Assert.Equal(new[] { "Dee Park" }, Names(InvitableFriends()));

        // Save writes the prefs to PrefsPath, and the manager is destroyed. Setting Path to the
        // same file drops the in-memory values so they are read back from disk, and the account is
        // reloaded as at a fresh start. Dee Park alone still being invitable shows the sent invite
        // outlived the restart through the saved file.
        PlayerPrefs.Save();
        Object.Destroy(FacebookManager.Instance.gameObject);
        PlayerPrefs.Path = PrefsPath;
        Account.Load("account.json");
        SignIn();
        Assert.Equal(new[] { "Dee Park" }, Names(InvitableFriends()));
    }

    [Fact]
    public void InviteFriend_Cancelled_AnswersWithTextAndKeepsFriend()
    {
        SignIn();
        // From here on dialogs are cancelled, so the invite dialog answers as not sent.
        Account.Current.AcceptDialogs = false;
        bool? sent = null;
        string message = null;

        FacebookManager.Instance.InviteFriend((FBSocialFriend)InvitableFriends()[0], (s, m) => { sent = s; message = m; });

        Assert.False(sent);
        Assert.Equal(Localizator.Get("invite_cancelled"), message);
        // Both friends stay invitable after the cancelled invite.
        Assert.Equal(2, InvitableFriends().Count);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void SharePost_AsksPublishPermissionFirstThenShares(bool autoshare)
    {
        SignIn();
        bool? shared = null;

        // With or without autoshare, the share is expected to succeed and the token to have gained
        // publish_actions, as the asserts below check.
        FacebookManager.Instance.SharePost(autoshare, "Big win", (s, m) => shared = s);

        Assert.True(shared);
        Assert.Contains("publish_actions", AccessToken.CurrentAccessToken.Permissions);
    }

    [Fact]
    public void SharePost_PublishLoginCancelled_AnswersFalse()
    {
        SignIn();
        // Cancelling dialogs makes the publish-permission sign-in fail, so nothing is shared.
        Account.Current.AcceptDialogs = false;
        bool? shared = null;

        FacebookManager.Instance.SharePost(false, "Big win", (s, m) => shared = s);

        Assert.False(shared);
    }

    [Fact]
    public void GetScores_GivesFriendsAndMarkedPlayerInOrder()
    {
        FacebookManager facebook = SignIn();
        List<UserScoreData> rows = null;

        facebook.GetScores(list => rows = list);

        // Rows come in the table's order, Bob before Ann, and only the signed-in user is marked as
        // current.
        Assert.Equal(new[] { "Bob Stone", "Ann Lee" }, rows.Select(r => r.Name));
        Assert.Equal(new[] { false, true }, rows.Select(r => r.IsCurrentUser));
        // The list handed to the callback is the same object kept as LastRequestedScores.
        Assert.Same(rows, facebook.LastRequestedScores);
    }

    [Fact]
    public void GetScores_DropsUsersNotAmongLoadedFriends()
    {
        FacebookManager facebook = SignIn();
        // Cid becomes a player with a score only in the account, after sign-in had loaded the
        // friend list without him. His score row is dropped, so the table is still Bob then Ann.
        Person cid = Account.Current.Friends.Single(f => f.Name == "Cid Moss");
        cid.Plays = true;
        cid.Score = 300;

        // A null callback is accepted here; the result is read from LastRequestedScores instead.
        facebook.GetScores(null);

        Assert.Equal(new[] { "Bob Stone", "Ann Lee" }, facebook.LastRequestedScores.Select(r => r.Name));
    }

    [Fact]
    public void GetScores_OnGraphError_GivesNullAndEmptiesTable()
    {
        FacebookManager facebook = SignIn();
        // The first call fills the table. After FB.LogOut the next graph request fails, and that
        // failure must both give null and empty the kept table.
        facebook.GetScores(null);
        FB.LogOut();
        List<UserScoreData> rows = new List<UserScoreData>();

        facebook.GetScores(list => rows = list);

        Assert.Null(rows);
        Assert.Empty(facebook.LastRequestedScores);
    }

    [Fact]
    public void PostScore_PostsThenRefreshesTable()
    {
        FacebookManager facebook = SignIn();
        bool posted = false;

        // The earlier scores test had Bob ranked above Ann; after posting 130 and the refresh, Ann
        // is expected first.
        facebook.PostScore(130, () => posted = true);

        Assert.True(posted);
        Assert.True(facebook.LastRequestedScores[0].IsCurrentUser);
    }

    [Fact]
    public void ResetScore_EmptiesTableAndKeepsPicturesStillShown()
    {
        FacebookManager facebook = SignIn();
        facebook.GetScores(null);

        facebook.ResetScore();

        Assert.Empty(facebook.LastRequestedScores);
        Assert.True(facebook.FriendAppList[0].Picture != null);
        Assert.True(facebook.UserPicture != null);
    }

    [Fact]
    public void OnDestroy_ReleasesPicturesAndState()
    {
        FacebookManager facebook = SignIn();
        Sprite picture = facebook.UserPicture;

        Object.Destroy(facebook.gameObject);

        Assert.True(picture == null);
        Assert.Empty(facebook.FriendAppList);
    }
}
