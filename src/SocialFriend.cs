using UnityEngine;

/// <summary>
/// A friend on a social network. Picture stays null until the friend's picture has loaded.
/// </summary>
public class SocialFriend
{
    public string Id { get; set; }
    public string Name { get; set; }
    public string PictureURL { get; set; }
    public Sprite Picture { get; set; }
}
