using System;
using System.Globalization;
using UnityEngine;

namespace LanteFen;

/// <summary>
/// Colors adapted to the vision type that the settings mod publishes in the AppDomain. Normal gives
/// back the usual color; each other type has its own colors, which stay apart for that type.
/// </summary>
internal static class Palette
{
    /// <summary>
    /// Order of the ore colors in the tables below.
    /// </summary>
    private static readonly ResourceType[] Ores =
    {
        ResourceType.Coal, ResourceType.Iron, ResourceType.Copper, ResourceType.Quartz, ResourceType.Gold,
        ResourceType.Diamond, ResourceType.Crysanthium, ResourceType.SoulCrystal, ResourceType.HalfAncienArtifact,
    };

    /// <summary>
    /// Per type: good, bad, warning, then the nine ores, then tiers 1 to 4 (light to dark). Red-blind
    /// and green-blind players share the Okabe-Ito colors; blue-blind players get red and teal.
    /// </summary>
    private static readonly string[] RedGreen =
    {
        "56B4E9", "E69F00", "F0E442",
        "404040", "A0A0A0", "D55E00", "FFFFFF", "F0E442", "56B4E9", "0072B2", "CC79A7", "E69F00",
        "C6DBEF", "6BAED6", "2171B5", "08306B",
    };

    private static readonly string[] BlueYellow =
    {
        "00C8C8", "FF4040", "FF80FF",
        "404040", "A0A0A0", "D50000", "FFFFFF", "FF9999", "00E0E0", "007070", "A000A0", "700000",
        "FCBBA1", "FB6A4A", "CB181D", "67000D",
    };

    /// <summary>
    /// The published vision type: the int under evrivik.colorblind.vision, Normal when absent.
    /// </summary>
    public static ColorVision Vision =>
        AppDomain.CurrentDomain.GetData("evrivik.colorblind.vision") is int v ? (ColorVision)v : ColorVision.Normal;

    public static string GoodHex(string usual) => Hex(0, usual);

    public static string BadHex(string usual) => Hex(1, usual);

    public static string WarningHex(string usual) => Hex(2, usual);

    public static Color Ore(ResourceType type, Color usual)
    {
        int i = Array.IndexOf(Ores, type);
        return i < 0 ? usual : ToColor(3 + i, usual);
    }

    /// <summary>Tiers are numbered 1 to 4.</summary>
    public static Color Tier(int tier, Color usual) => tier is < 1 or > 4 ? usual : ToColor(11 + tier, usual);

    private static string[]? Table => Vision switch
    {
        ColorVision.Protanopia or ColorVision.Deuteranopia => RedGreen,
        ColorVision.Tritanopia => BlueYellow,
        _ => null,
    };

    /// <summary>6-digit hex, no '#'.</summary>
    private static string Hex(int index, string usual) => Table?[index] ?? usual;

    private static Color ToColor(int index, Color usual)
    {
        if (Table is not { } table)
        {
            return usual;
        }

        int rgb = int.Parse(table[index], NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        return new Color((rgb >> 16) / 255f, ((rgb >> 8) & 0xFF) / 255f, (rgb & 0xFF) / 255f, usual.a);
    }
}
