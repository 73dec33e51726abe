using System;
using System.IO;
using System.Linq;
using BepInEx;
using RenvoVo;
using UnityEngine;
using Xunit;

// The plug-in's settings are static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RenvoVo.Tests;

/// <summary>A new scene with the plug-in loaded by the example host, as a player starts it.</summary>
internal static class Scene
{
    public static Host Start(string config = "")
    {
        PlayerLoop.Reset();
        Application.systemLanguage = SystemLanguage.English;
        Paths.ConfigPath = Directory.CreateTempSubdirectory().FullName;
        File.WriteAllText(ConfigFile, config);
        return new Host(Paths.ConfigPath);
    }

    public static string ConfigFile => Path.Combine(Paths.ConfigPath, Plugin.Guid + ".cfg");

    public static Drawn Find(string text) => PlayerLoop.Screen.First(d => d.Text == text);

    public static string Click(string text)
    {
        Rect r = Find(text).Rect;
        return FormattableString.Invariant($"click {r.x + r.width / 2f} {r.y + r.height / 2f}");
    }
}
