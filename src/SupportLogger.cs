using UnityEngine;

/// <summary>
/// Creates one persistent logger object across scenes, looked up by name.
/// </summary>
public class SupportLogger : MonoBehaviour
{
    public bool LogTrafficStats = true;

    public void Start()
    {
        var logger = GameObject.Find("PunSupportLogger");
        // When the logger already exists, this instance's LogTrafficStats is ignored.
        if (logger == null)
        {
            logger = new GameObject("PunSupportLogger");
            DontDestroyOnLoad(logger);
            var logScript = logger.AddComponent<SupportLogging>();
            logScript.LogTrafficStats = this.LogTrafficStats;
        }
    }
}
