using UnityEngine;

/// <summary>
/// One row of the score table.
/// </summary>
public class UserScoreData
{
    public string Id { get; set; }
    public bool IsCurrentUser { get; set; }
    public string Name { get; set; }
    public string PictureUrl { get; set; }
    public int Rank { get; set; }
    public Sprite Picture { get; set; }
}
