// The start: does Unity's part for the game's social layer (it makes the scene's objects, calls their
// messages, runs frames and delivers clicks) and reads one command a line, making the calls the game's
// other scripts make. README.md lists the commands.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;

// Exactly one argument, the account file, is accepted; otherwise the usage goes to the error
// stream and the process exits with 2.
if (args.Length != 1)
{
    Console.Error.WriteLine("usage: dotnet run --project example -- ACCOUNT.json");
    return 2;
}
Account.Load(args[0]);

Scene scene = new Scene();

// The manager wakes with the scene's listeners already on its events.
GameObject managerObject = new GameObject("FacebookManager");
managerObject.SetActive(false);
FacebookManager facebook = managerObject.AddComponent<FacebookManager>();
facebook.OnLogin += () => Console.WriteLine("signed in: " + facebook.UserName + " (" + facebook.UserId + ")");
facebook.OnLogout += () => Console.WriteLine("signed out");
facebook.OnLoadUserAvatar += sprite => Console.WriteLine(sprite == null ? "no avatar" : "avatar " + Size(sprite));
facebook.OnGetAppFriends += friends => Console.WriteLine("friends who play: " + string.Join(", ", friends.Select(f => f.Name)));
managerObject.SetActive(true);
// Runs the Start calls and any coroutines begun while the manager woke, so their output appears
// before the first command is read.
Scene.RunFrames();

List<SocialFriend> invitable = null;
string line;
// Reading stops at the end of input or at a line that is "quit" once trimmed.
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
{
    // The split keeps at most two words, so "invite Ann Lee" gives the command "invite" and the
    // argument "Ann Lee", and names with spaces stay whole.
    string[] words = line.Trim().Split(' ', 2);
    string argument = words.Length > 1 ? words[1] : string.Empty;
    // Set by commands whose result only shows once the frames below have run, such as loaded
    // pictures or the panel's new text.
    Action afterFrames = null;
    try
    {
        switch (words[0])
        {
            case "show":
                scene.Panel.Show(scene.Layer);
                afterFrames = PrintPanel;
                break;
            case "hide":
                scene.Panel.Hide();
                afterFrames = PrintPanel;
                break;
            case "fb":
                afterFrames = Click(scene.Panel.btnLoginFB);
                break;
            case "vk":
                afterFrames = Click(scene.Panel.btnLoginVK);
                break;
            case "logout":
                facebook.Logout(() => Console.WriteLine("logout done"));
                break;
            case "friends":
                facebook.GetAppFriends();
                afterFrames = () => PrintPictures(facebook.FriendAppList);
                break;
            case "invitable":
                facebook.GetInvitableFriends(list =>
                {
                    invitable = list;
                    Console.WriteLine("invitable friends: " + (list == null ? "error" : string.Join(", ", list.Select(f => f.Name))));
                });
                afterFrames = () => PrintPictures(invitable);
                break;
            case "invite":
                // Inviting needs the FBSocialFriend from the last "invitable" answer; the name
                // must match exactly, and no earlier list or no match prints a hint instead.
                FBSocialFriend friend = invitable == null ? null : invitable.FirstOrDefault(f => f.Name == argument) as FBSocialFriend;
                if (friend == null)
                    Console.WriteLine("no invitable friend " + argument + ": run invitable first");
                else
                    facebook.InviteFriend(friend, (sent, message) => Console.WriteLine("invite sent: " + sent + " " + message));
                break;
            case "share":
            case "autoshare":
                // Both commands share one call; only "autoshare" passes true as the first
                // argument.
                facebook.SharePost(words[0] == "autoshare", argument, (shared, message) => Console.WriteLine("shared: " + shared + " " + message));
                break;
            case "score":
                // A non-numeric argument makes int.Parse throw, which the catch below prints as
                // one error line.
                facebook.PostScore(int.Parse(argument), () => Console.WriteLine("score posted"));
                afterFrames = () => PrintScores(facebook.LastRequestedScores);
                break;
            case "scores":
                facebook.GetScores(PrintScores);
                break;
            case "reset":
                facebook.ResetScore();
                // Prints the stored rows at once, without running frames first.
                PrintScores(facebook.LastRequestedScores);
                break;
            default:
                Console.WriteLine("commands: show, hide, fb, vk, logout, friends, invitable, invite NAME, share MESSAGE, autoshare MESSAGE, score N, scores, reset, quit");
                break;
        }
        // Frames run after every command, even an unknown one, so coroutines it started finish
        // before the next line is read.
        Scene.RunFrames();
        if (afterFrames != null)
            afterFrames();
    }
    catch (Exception e)
    {
        // Any exception from a command becomes one printed line, and the loop goes on reading.
        Console.WriteLine("error: " + e.Message);
    }
}

// As when a game quits: its objects are destroyed and PlayerPrefs saved.
UnityEngine.Object.Destroy(managerObject);
PlayerPrefs.Save();
return 0;

// Gives what to print after the frames run, or null when nothing was clicked.
Action Click(Button button)
{
    // A hidden panel's buttons can't be clicked.
    if (!scene.Panel.gameObject.activeSelf)
    {
        Console.WriteLine("the panel is hidden: show it first");
        return null;
    }
    // Invoking onClick runs the button's listeners directly, as a player's click would.
    button.onClick.Invoke();
    return PrintPanel;
}

void PrintPanel()
{
    // The message text is printed only while the panel is active.
    Console.WriteLine(scene.Panel.gameObject.activeSelf ? "panel: " + scene.Panel.txtMessage.text : "panel hidden");
    Console.WriteLine("spin button " + (scene.Layer.btnSpin.gameObject.activeSelf ? "shown" : "hidden"));
}

void PrintPictures(IEnumerable<SocialFriend> friends)
{
    // A null list prints nothing, so an unloaded list or a failed request shows no rows.
    foreach (SocialFriend friend in friends ?? Enumerable.Empty<SocialFriend>())
        Console.WriteLine("  " + friend.Name + ": " + (friend.Picture == null ? "no picture" : "picture " + Size(friend.Picture)));
}

void PrintScores(List<UserScoreData> rows)
{
    // Null rows stand for a failed request, printed as an error rather than as zero rows.
    Console.WriteLine(rows == null ? "scores: error" : "scores: " + rows.Count + " rows");
    foreach (UserScoreData row in rows ?? new List<UserScoreData>())
        Console.WriteLine("  " + row.Name + (row.IsCurrentUser ? " (you)" : string.Empty));
}

static string Size(Sprite sprite)
{
    // A sprite cut from a 50 by 50 picture prints as "50x50".
    return sprite.rect.width + "x" + sprite.rect.height;
}
