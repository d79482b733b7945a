/*
 * Exposes a fixed version name and a version number that is read once, on first access, from the
 * executing assembly and cached statically.
 */
using System.Reflection;

public class GameVersion {
    public static string VersionName = "pre-alpha";

    public static string _VersionNumber = null;

    private GameVersion() {
    }

    public static string VersionNumber {
        get {
            if (_VersionNumber == null) {
                _VersionNumber = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
            return _VersionNumber;
        }
    }
}
