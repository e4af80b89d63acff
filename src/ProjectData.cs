using UnityEngine;

/// <summary>
/// The game's settings, set on the object as in Unity's inspector.
/// </summary>
public class ProjectData : Singleton<ProjectData>
{
    public GarlevanData GarlevanData = new GarlevanData();
}

[System.Serializable]
public class GarlevanData
{
    public string StoreDevURL = "https://example.com/store/developer";
    public string SHARE_SPLASH_URL_GARLEVAN = "https://example.com/share_splash.png";
}
