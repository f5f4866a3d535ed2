/*
 * Keeps one persistent object that wraps a GoogleAnalyticsForApps client built from the inspector
 * fields. Any later copy destroys itself in Awake. Each screen view or event is sent inside its
 * own session start and end.
 */
using UnityEngine;

public class GoogleAnalytics : MonoBehaviour
{
    public string profileId;
    public string appname;
    public string appversion = "0.0.1";
    public bool autoConnect = true;

    private GoogleAnalyticsForApps m_ga;
    public static GoogleAnalytics instance;

    public static void Send(string screenTitle)
    {
        // Static sends are dropped while no instance has woken.
        if (instance != null)
        {
            instance.SendScreenTitle(screenTitle);
            Debug.Log(screenTitle);
        }
    }

    void Awake()
    {
        if (instance)
        {
            // A second copy, such as one from reloading the scene that holds it, removes itself at
            // once so only the first stays.
            DestroyImmediate(gameObject);
        }
        else
        {
            DontDestroyOnLoad(gameObject);
            instance = this;
            Connect();
        }
    }

    public void SendScreenTitle(string screenTitle)
    {
        m_ga.TrackSession(true);
        m_ga.TrackAppview(screenTitle);
        m_ga.TrackSession(false);
    }

    public void SendEvent(string categoryName, string labelName, string actionName, int value)
    {
        m_ga.TrackSession(true);
        m_ga.TrackEvent(categoryName, labelName, actionName, value);
        m_ga.TrackSession(false);
    }

    private void Connect()
    {
        // The client is created only once, from the field values at Awake time.
        if (m_ga == null)
        {
            m_ga = new GoogleAnalyticsForApps(profileId, appname, appversion, this);
        }
    }
}
