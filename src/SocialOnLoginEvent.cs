/// <summary>
/// Sent when the player signs in to a social network.
/// </summary>
public class SocialOnLoginEvent
{
    public enum eSocialType
    {
        FACEBOOK
    }

    public eSocialType Network { get; set; }
}
