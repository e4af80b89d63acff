using System.Collections.Generic;

/// <summary>
/// A Facebook friend as the Graph API describes one.
/// </summary>
public class FBSocialFriend : SocialFriend
{
    /// <summary>
    /// Reads id, name and picture.data.url. An entry without an id or a name gives null; the picture URL
    /// is left null when the entry has none.
    /// </summary>
    public static FBSocialFriend Deserialize(Dictionary<string, object> dict)
    {
        string id = Get(dict, "id") as string;
        string name = Get(dict, "name") as string;
        if (id == null || name == null)
            return null;

        Dictionary<string, object> pictureData = Get(Get(dict, "picture") as Dictionary<string, object>, "data") as Dictionary<string, object>;

        return new FBSocialFriend
        {
            Id = id,
            Name = name,
            PictureURL = Get(pictureData, "url") as string
        };
    }

    internal static object Get(Dictionary<string, object> dict, string key)
    {
        object value = null;
        if (dict != null)
            dict.TryGetValue(key, out value);
        return value;
    }
}
