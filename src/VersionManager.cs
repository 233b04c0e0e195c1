using UnityEngine;

/// <summary>
/// Holds the local version code and display string read from text assets, and whether remote config
/// reports a newer code.
/// </summary>
public class VersionManager : Singleton<VersionManager> 
{
    static VersionManager instance;

    public TextAsset versionCodeFile;
    public TextAsset versionStringFile;

    int currentVersionCode;
    string currentVersionString;

    bool outOfDate;

    /// <summary>
    /// The version number code.
    /// </summary>
    /// <value>The version.</value>
    public int Version
    {
        get
        {
            return currentVersionCode;
        }
    }

    /// <summary>
    /// The version number string used for display.
    /// </summary>
    /// <value>The version string.</value>
    public string VersionString
    {
        get
        {
            return currentVersionString;
        }
    }

    /// <summary>
    /// Whether the config reports a version code newer than the local one.
    /// </summary>
    /// <value><c>true</c> if new version available; otherwise, <c>false</c>.</value>
    public bool NewVersionAvailable
    {
        get
        {
            return outOfDate;
        }
    }

    void Awake()
    {
        // The version code asset must hold a plain integer, or int.Parse throws and the config
        // handler is never registered.
        currentVersionCode = int.Parse(versionCodeFile.text);
        currentVersionString = versionStringFile.text;
        Singleton<ConfigManager>.Instance.ConfigChangedEvent += ConfigChanged;

        // Checks once now in case config is already loaded, since only later changes raise the
        // event.
        ConfigChanged();
    }

    /// <summary>
    ///  Compares the local version code to the config's version code.
    /// </summary>
    void ConfigChanged()
    {
        outOfDate = false;
        // Falls back to the local code when config has no "version" value, so a missing value
        // never counts as out of date.
        int configVersion = Singleton<ConfigManager>.Instance.GetValue("version", currentVersionCode);
        if (configVersion > currentVersionCode)
        {
            outOfDate = true;
        }
    }

    
}
