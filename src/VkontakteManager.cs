using VK;

/// <summary>
/// The single access point to VK sign-in.
/// </summary>
public class VkontakteManager : Singleton<VkontakteManager>
{
    private string m_UserId;

    public void Login(System.Action<bool> callback)
    {
        // False means no new sign-in happened. It is sent both when already signed in and on failure,
        // as FacebookManager.Login does.
        if (!string.IsNullOrEmpty(m_UserId))
        {
            if (callback != null)
                callback.Invoke(false);
            return;
        }

        VKSdk.Login(userId =>
        {
            m_UserId = userId;
            if (callback != null)
                callback.Invoke(!string.IsNullOrEmpty(userId));
        });
    }
}
