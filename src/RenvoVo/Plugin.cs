/*
 * BepInEx IL2CPP plugin entry point. Load binds every setting into static config entries that the
 * behaviours and patches read directly. It then publishes the vision type and the redundant-cues
 * flag into AppDomain data, republishes them whenever either changes, applies the assembly's
 * Harmony patches and adds the three behaviours. Config is bound first because the entries stay
 * null until Load assigns them.
 */
using System;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using BepInEx.Unity.IL2CPP;
using HarmonyLib;
using UnityEngine.InputSystem;

namespace RenvoVo;

/// <summary>
/// DaltonienWindow uses these values as toolbar indices, so their order matters.
/// </summary>
public enum VisionSetting
{
    Normale,
    Protanopie,      // red-blind
    Deuteranopie,    // green-blind
    Tritanopie,      // blue-blind
}

public enum FilterSetting
{
    Aucun,        // palettes adaptées seules
    Correction,   // colors easier to tell apart
    Simulation,   // apply the vision type itself: sighted players' preview
}

[BepInPlugin(Guid, Name, Version)]
public class Plugin : BasePlugin
{
    /// <summary>
    /// Also used as the Harmony instance id.
    /// </summary>
    public const string Guid = "evrivik.daltonien";
    public const string Name = "EVRIVIK Daltonien";
    public const string Version = "1.1.0";

    /// <summary>
    /// BasePlugin.Log under a static name that other classes can reach.
    /// </summary>
    internal static ManualLogSource Logger = null!;

    /// <summary>
    /// Null until Load runs; reading an entry earlier throws a NullReferenceException.
    /// </summary>
    internal static ConfigEntry<VisionSetting> Vision = null!;
    internal static ConfigEntry<FilterSetting> Filter = null!;
    internal static ConfigEntry<float> Intensity = null!;
    internal static ConfigEntry<Key> FilterKey = null!;
    internal static ConfigEntry<bool> RedundantCues = null!;
    internal static ConfigEntry<bool> OreSymbols = null!;
    internal static ConfigEntry<Key> SymbolsKey = null!;
    internal static ConfigEntry<bool> RarityLabels = null!;
    internal static ConfigEntry<Key> MenuKey = null!;

    public override void Load()
    {
        Logger = Log;

        Vision = Config.Bind("Vision", "Type", VisionSetting.Normale,
            "Type de daltonisme : Normale, Protanopie (rouge), Deuteranopie (vert), Tritanopie (bleu). " +
            "Adapte les couleurs de tous les mods EVRIVIK.");
        RedundantCues = Config.Bind("Vision", "RedundantCues", true,
            "Ajoute des indices qui ne dépendent pas de la couleur (symboles, textes, clignotements) dans les mods EVRIVIK.");
        Filter = Config.Bind("Filtre", "Mode", FilterSetting.Aucun,
            "Filtre de toute l'image selon le type choisi : Aucun, Correction (couleurs plus distinguables) " +
            "ou Simulation (aperçu pour les voyants).");
        // The range limits stored strength values to 0 to 1.
        Intensity = Config.Bind("Filtre", "Intensity", 1f,
            new ConfigDescription("Force du filtre.", new AcceptableValueRange<float>(0f, 1f)));
        FilterKey = Config.Bind("Filtre", "ToggleKey", Key.F7, "Active / coupe le filtre à la volée.");

        OreSymbols = Config.Bind("Symboles", "OreSymbols", true,
            "Symbole sur chaque minerai révélé (Fe, Cu, Qz, Au, Di...).");
        SymbolsKey = Config.Bind("Symboles", "ToggleKey", Key.K, "Affiche / masque les symboles des minerais.");
        RarityLabels = Config.Bind("Symboles", "RarityLabels", true,
            "Écrit la rareté (Commun, Rare, Épique, Légendaire) sur les choix de perk.");

        MenuKey = Config.Bind("Menu", "ToggleKey", Key.F8, "Ouvre / ferme le menu Accessibilité - Daltonisme.");

        // Publishes once with the loaded values, then again on each change to Vision or
        // RedundantCues. The filter settings are not published.
        Publish();
        Vision.SettingChanged += (_, _) => Publish();
        RedundantCues.SettingChanged += (_, _) => Publish();

        // Applies every HarmonyPatch class in this assembly, including the perk rarity patches.
        new Harmony(Guid).PatchAll(typeof(Plugin).Assembly);

        AddComponent<ColorFilterBehaviour>();
        AddComponent<OreSymbolsBehaviour>();
        AddComponent<DaltonienWindow>();

        Log.LogInfo($"{Name} {Version} chargé (vision {Vision.Value}, filtre {Filter.Value})");
    }

    /// Publish the settings for the other EVRIVIK mods (shared AppDomain, same process).
    private static void Publish()
    {
        // The value is stored as an int, not as an enum, so that other assemblies can read it
        // without sharing this enum type. It must keep matching LanteFen.ColorVision's numbers.
        AppDomain.CurrentDomain.SetData("evrivik.colorblind.vision", (int)ToVision(Vision.Value));
        // The flag is stored as a boxed bool.
        AppDomain.CurrentDomain.SetData("evrivik.colorblind.redundant", RedundantCues.Value);
    }

    /// <summary>
    /// Any value not listed, including Normale, maps to Normal.
    /// </summary>
    internal static LanteFen.ColorVision ToVision(VisionSetting v) => v switch
    {
        VisionSetting.Protanopie => LanteFen.ColorVision.Protanopia,
        VisionSetting.Deuteranopie => LanteFen.ColorVision.Deuteranopia,
        VisionSetting.Tritanopie => LanteFen.ColorVision.Tritanopia,
        _ => LanteFen.ColorVision.Normal,
    };
}
