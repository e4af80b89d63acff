using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

// The stand-ins hold static state, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from the shipped example account, with empty PlayerPrefs and none of another
/// test's objects.
/// </summary>
public abstract class SceneTest : IDisposable
{
    protected readonly string PrefsPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");

    protected SceneTest()
    {
        Account.Load("account.json");
        PlayerPrefs.Path = PrefsPath;
    }

    protected static FacebookManager SignIn()
    {
        FacebookManager.Instance.Login(null);
        Scene.RunFrames();
        return FacebookManager.Instance;
    }

    protected static List<SocialFriend> InvitableFriends()
    {
        List<SocialFriend> friends = null;
        FacebookManager.Instance.GetInvitableFriends(list => friends = list);
        return friends;
    }

    protected static string[] Names(IEnumerable<SocialFriend> friends)
    {
        return friends.Select(f => f.Name).ToArray();
    }

    public void Dispose()
    {
        foreach (MonoBehaviour behaviour in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
            UnityEngine.Object.Destroy(behaviour.gameObject);
        File.Delete(PrefsPath);
    }
}
