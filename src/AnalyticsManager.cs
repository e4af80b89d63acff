using System.Collections.Generic;
using UnityEngine.Analytics;

/// <summary>
/// Sends the game's events to Unity Analytics.
/// </summary>
public class AnalyticsManager : Singleton<AnalyticsManager>
{
    public void EventFire(SocialOnLoginEvent socialEvent)
    {
        Analytics.CustomEvent("social_on_login", new Dictionary<string, object>
        {
            { "network", socialEvent.Network.ToString() }
        });
    }
}
