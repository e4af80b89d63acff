/*
 * Holds a fixed English table of the game's player-facing texts, looked up by key through Get.
 */
using System.Collections.Generic;

/// <summary>
/// The player-facing texts. A key without a text gives the key itself.
/// </summary>
public static class Localizator
{
    private static readonly Dictionary<string, string> m_Texts = new Dictionary<string, string>
    {
        { "fb_invite_message", "Come and spin the wheel with me!" },
        { "fb_invite_title", "Join me" },
        { "invite_cancelled", "The invite was cancelled." },
        { "fb_share_post_title", "Spin the wheel" },
        { "fb_share_post_caption", "Try your luck!" },
        { "message_login_error", "Sign-in failed. Please try again." },
        { "need_login", "Sign in with Facebook or VK to spin the wheel." }
    };

    public static string Get(string key)
    {
        string text;
        // Keys are case-sensitive: Get("need_login") gives the sign-in prompt, while
        // Get("Need_Login") gives "Need_Login". A null key throws ArgumentNullException from
        // TryGetValue.
        return m_Texts.TryGetValue(key, out text) ? text : key;
    }
}
