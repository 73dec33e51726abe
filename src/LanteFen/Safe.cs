using System;
using System.Collections.Generic;
using BepInEx.Logging;

namespace LanteFen;

/// <summary>
/// Runs a mod's addition to a game method so that its failure never breaks the game's own code.
/// </summary>
internal static class Safe
{
    private static readonly ManualLogSource Log = Logger.CreateLogSource("LanteFen");

    /// <summary>
    /// What has failed already: each failure is logged once, not on every call.
    /// </summary>
    private static readonly HashSet<string> Reported = new();

    public static void Run(string what, Action action)
    {
        try
        {
            action();
        }
        catch (Exception ex)
        {
            if (Reported.Add(what))
            {
                Log.LogWarning($"{what} : {ex.GetType().Name} : {ex.Message}");
            }
        }
    }
}
