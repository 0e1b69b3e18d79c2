using BepInEx.Logging;

namespace StandaloneBellTower
{
    /// <summary>
    /// The plugin's log, over the logger BepInEx gives it. Init must run before anything logs.
    /// </summary>
    internal static class Log
    {
        private static ManualLogSource logSource;

        internal static void Init(ManualLogSource source)
        {
            logSource = source;
        }

        internal static void Error(object data)
        {
            logSource.LogError(data);
        }

        internal static void Warning(object data)
        {
            logSource.LogWarning(data);
        }
    }
}
