using System;
using HarmonyLib;
using LanteFen;

namespace RenvoVo;

/// <summary>
/// PERKS (Common/Rare/Epic/Legendary): color alone doesn't convey the rarity, so write the RARITY NAME
/// at the end of the line title (the level stays first) — for anyone, not only daltonians.
/// </summary>
internal static class RarityLabel
{
    /// <summary>
    /// This marker finds the suffix again. A title that already contains it is cut there before the
    /// rarity is added again.
    /// </summary>
    private const string Separator = "  · ";

    public static string Name(TemporaryUpgradeRarity rarity) => rarity switch
    {
        TemporaryUpgradeRarity.Common => Lang.Pick("Commun", "Common"),
        TemporaryUpgradeRarity.Rare => Lang.Pick("Rare", "Rare"),
        TemporaryUpgradeRarity.Epic => Lang.Pick("Épique", "Epic"),
        TemporaryUpgradeRarity.Legendary => Lang.Pick("Légendaire", "Legendary"),
        _ => rarity.ToString(),
    };

    public static void Apply(TemporaryUpgradeChoiceLine? line)
    {
        if (!Plugin.RarityLabels.Value || line == null || line.titleText == null)
        {
            return;
        }

        string title = line.titleText.text ?? "";
        int sep = title.IndexOf(Separator, StringComparison.Ordinal);
        if (sep >= 0)
        {
            // Both patched methods and repeated refreshes land here. The cut keeps the result at a
            // single rarity suffix.
            title = title.Substring(0, sep); // refresh: write once
        }

        line.titleText.text = title + Separator + Name(line.choice.rarity);
    }
}

/// The game writes the title each time a line is set up or its texts are refreshed; add the rarity right after,
/// at the lowest priority so these postfixes run after the other mods' ones.
[HarmonyPatch(typeof(TemporaryUpgradeChoiceLine), nameof(TemporaryUpgradeChoiceLine.RefreshLocalizedTexts))]
[HarmonyPriority(Priority.Last)]
internal static class RarityRefreshPatch
{
    /// <summary>
    /// Errors go through Safe.Run so a failing label does not break the game's line setup.
    /// </summary>
    private static void Postfix(TemporaryUpgradeChoiceLine __instance)
        => Safe.Run("Rareté (textes)", () => RarityLabel.Apply(__instance));
}

[HarmonyPatch(typeof(TemporaryUpgradeChoiceLine), nameof(TemporaryUpgradeChoiceLine.Init))]
[HarmonyPriority(Priority.Last)]
internal static class RarityInitPatch
{
    private static void Postfix(TemporaryUpgradeChoiceLine __instance)
        => Safe.Run("Rareté (choix)", () => RarityLabel.Apply(__instance));
}
