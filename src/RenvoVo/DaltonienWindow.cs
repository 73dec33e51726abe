/*
 * Shows an in-game IMGUI menu, opened and closed by keyboard, that edits the shared Plugin config
 * entries and previews the resulting colors. Update watches the menu key and Escape and routes
 * every open or close through SetOpen, which saves the cursor state on open and restores it on
 * close. While the menu is open, OnGUI builds one EvrivikWindow on first use and hands it Draw as
 * the content callback. Draw writes a config entry only when a control returns a different value.
 * The preview helpers rely on EnsureStyles having created the swatch and symbol styles before
 * Swatch uses them.
 */
using System;
using Il2CppInterop.Runtime.Attributes;
using LanteFen;
using UnityEngine;
using UnityEngine.InputSystem;

namespace RenvoVo;

/// <summary>
/// Menu (EVRIVIK Accessibilité - Daltonisme): vision type, screen filter, aids and a preview of the adapted colors.
/// </summary>
internal class DaltonienWindow : MonoBehaviour
{
    /// <summary>
    /// Only SetOpen changes this, which keeps each cursor save paired with one restore.
    /// </summary>
    private bool _open;
    /// <summary>
    /// Cursor state captured when the menu opens and put back when it closes.
    /// </summary>
    private bool _previousCursorVisible;
    private CursorLockMode _previousLockState;
    /// <summary>
    /// Built on the first open and then reused, so its size and position come from the screen size
    /// at that moment.
    /// </summary>
    private EvrivikWindow? _window;
    /// <summary>
    /// Set by EnsureStyles; Swatch dereferences it with !, so EnsureStyles must run first.
    /// </summary>
    private GUIStyle? _swatch;
    private GUIStyle? _symbol;
    /// <summary>
    /// Indexed by the enum's integer value, so the order must match VisionSetting: the toolbar
    /// index is cast straight back to the enum.
    /// </summary>
    private static readonly string[] VisionLabelsFr = { "Normale", "Protanopie", "Deutéranopie", "Tritanopie" };
    private static readonly string[] VisionLabelsEn = { "Normal", "Protanopia", "Deuteranopia", "Tritanopia" };
    /// <summary>
    /// Same index rule as the vision labels, here against FilterSetting's order.
    /// </summary>
    private static readonly string[] FilterLabelsFr = { "Aucun", "Correction", "Simulation" };
    private static readonly string[] FilterLabelsEn = { "None", "Correction", "Simulation" };

    /// <summary>
    /// The codes match OreSymbolsBehaviour's Symbols table; each color is handed to Palette.Ore as
    /// the usual color for that ore.
    /// </summary>
    private static readonly (ResourceType Type, string Symbol, Color NormalColor)[] OreSamples =
    {
        (ResourceType.Coal, "C", new Color(0.25f, 0.25f, 0.25f)),
        (ResourceType.Iron, "Fe", new Color(0.75f, 0.55f, 0.45f)),
        (ResourceType.Copper, "Cu", new Color(0.9f, 0.5f, 0.2f)),
        (ResourceType.Quartz, "Qz", new Color(0.95f, 0.95f, 1f)),
        (ResourceType.Gold, "Au", new Color(1f, 0.85f, 0.2f)),
        (ResourceType.Diamond, "Di", new Color(0.5f, 1f, 1f)),
        (ResourceType.Crysanthium, "Cr", new Color(0.8f, 0.4f, 1f)),
        (ResourceType.SoulCrystal, "SC", new Color(1f, 0.4f, 0.8f)),
        (ResourceType.HalfAncienArtifact, "HC", new Color(1f, 0.2f, 0.4f)),
    };

    /// Usual color per tier: iron, copper, quartz, gold.
    private static readonly Color[] TierUsual =
    {
        new(0.6f, 0.75f, 1f), new(1f, 0.62f, 0.35f), new(0.8f, 0.92f, 1f), new(1f, 0.85f, 0.3f),
    };

    /// <summary>
    /// Il2CppInterop builds injected MonoBehaviours through this native-pointer constructor.
    /// </summary>
    public DaltonienWindow(IntPtr ptr) : base(ptr) { }

    private void Update()
    {
        Keyboard? kb = Keyboard.current;
        // With no keyboard, or while EvrivikLayout reports typing, no shortcut is handled that
        // frame.
        if (kb == null || EvrivikLayout.IsTyping)
        {
            return;
        }

        // An exception here, for example from the keyboard indexer on a configured key it doesn't
        // know, is swallowed and that frame's keys are ignored.
        try
        {
            // The menu key is checked first and toggles the menu. Escape can only close it, and
            // only while it is open. If the menu key is itself Escape, the first branch toggles
            // it.
            if (Plugin.MenuKey.Value != Key.None && kb[Plugin.MenuKey.Value].wasPressedThisFrame)
            {
                SetOpen(!_open);
            }
            else if (_open && kb.escapeKey.wasPressedThisFrame)
            {
                SetOpen(false);
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Returns early when the state is unchanged. A second open would otherwise overwrite the saved
    /// cursor with the menu's own visible, unlocked cursor.
    /// </summary>
    private void SetOpen(bool open)
    {
        if (open == _open)
        {
            return;
        }

        _open = open;
        if (open)
        {
            // The current cursor is saved before it is forced visible and unlocked, so the mouse
            // can work the menu.
            _previousCursorVisible = Cursor.visible;
            _previousLockState = Cursor.lockState;
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
        }
        else
        {
            // Restores the values captured by the last open.
            Cursor.visible = _previousCursorVisible;
            Cursor.lockState = _previousLockState;
        }
    }

    private void OnGUI()
    {
        if (!_open)
        {
            return;
        }

        // The height is capped at 620 or the screen height minus 40. At 1080 pixels it is 620; at
        // 600 pixels it is 560.
        float height = Mathf.Min(620f, Screen.height - 40f);
        // The window is 560 wide, centered horizontally, 20 pixels from the top. Because of ??= a
        // later resolution change doesn't move or resize it.
        _window ??= new EvrivikWindow(
            378848,
            new Rect((Screen.width - 560f) / 2f, 20f, 560f, height),
            () => Lang.Pick("Accessibilité - Daltonisme", "Accessibility - Color blindness"),
            Draw);
        _window.OnGUI();
    }

    /// <summary>
    /// HideFromIl2Cpp keeps this method out of the Il2Cpp type registration.
    /// </summary>
    [HideFromIl2Cpp]
    private void Draw(EvrivikLayout ui)
    {
        // Everything above the closing hint scrolls.
        ui.BeginScroll(_window!.Rect.height - EvrivikGui.Chrome - EvrivikGui.Row - 4f, "daltonien");

        // --- Vision ---
        ui.Label(Lang.Pick("<b>Mode daltonien</b>", "<b>Color blind mode</b>"));
        // The toolbar returns the selected index, and Vision is written only when it differs.
        // Plugin listens to Vision.SettingChanged to republish the value.
        int vision = ui.Toolbar((int)Plugin.Vision.Value, Lang.IsFrench ? VisionLabelsFr : VisionLabelsEn);
        if (vision != (int)Plugin.Vision.Value)
        {
            Plugin.Vision.Value = (VisionSetting)vision;
        }

        ui.Label(Plugin.Vision.Value == VisionSetting.Normale
            ? Lang.Pick("<color=#AEB8C8>Désactivé : couleurs d'origine dans tous les mods EVRIVIK.</color>",
                "<color=#AEB8C8>Off: original colors in every EVRIVIK mod.</color>")
            : Lang.Pick("<color=#AEB8C8>Activé : tous les mods EVRIVIK utilisent une palette adaptée.</color>",
                "<color=#AEB8C8>On: every EVRIVIK mod uses an adapted palette.</color>"));
        // RedundantCues is also republished by Plugin when it changes.
        bool redundant = ui.Toggle(Plugin.RedundantCues.Value,
            Lang.Pick(" Indices sans couleur (clignotements, symboles, (!))", " Color-free cues (blinking, symbols, (!))"));
        if (redundant != Plugin.RedundantCues.Value)
        {
            Plugin.RedundantCues.Value = redundant;
        }

        // --- Filter ---
        ui.Space(8f);
        ui.Label(Lang.Pick($"<b>Filtre de l'image</b>  <color=#AEB8C8>[{Plugin.FilterKey.Value}] pour le couper</color>",
            $"<b>Screen filter</b>  <color=#AEB8C8>[{Plugin.FilterKey.Value}] to toggle</color>"));
        // Greys out the filter toolbar and the strength slider while vision is Normale. The reset
        // to true further down must stay paired with this, or every later control would stay
        // disabled.
        GUI.enabled = Plugin.Vision.Value != VisionSetting.Normale;
        int filter = ui.Toolbar((int)Plugin.Filter.Value, Lang.IsFrench ? FilterLabelsFr : FilterLabelsEn);
        if (filter != (int)Plugin.Filter.Value)
        {
            Plugin.Filter.Value = (FilterSetting)filter;
        }

        ui.BeginHorizontal();
        ui.Label(Lang.Pick($"Intensité {Plugin.Intensity.Value * 100f:0} %", $"Strength {Plugin.Intensity.Value * 100f:0}%"), 130f);
        float intensity = ui.Slider(Plugin.Intensity.Value, 0f, 1f);
        // Ignores slider moves smaller than 0.005 and stores the value rounded to the nearest
        // 0.05. For example, 0.537 becomes 10.74, rounds to 11 and is stored as 0.55.
        if (Mathf.Abs(intensity - Plugin.Intensity.Value) > 0.005f)
        {
            Plugin.Intensity.Value = Mathf.Round(intensity * 20f) / 20f;
        }

        ui.EndHorizontal();
        GUI.enabled = true;
        // The vision hint takes precedence. The filter warning appears only when a vision type is
        // chosen and ColorFilterBehaviour.Available is false.
        if (Plugin.Vision.Value == VisionSetting.Normale)
        {
            ui.Label(Lang.Pick("<color=#AEB8C8>Choisis d'abord un type de daltonisme.</color>",
                "<color=#AEB8C8>Pick a color blindness type first.</color>"));
        }
        else if (!ColorFilterBehaviour.Available)
        {
            // The text color comes from Palette, with ffcc66 passed as the usual warning color.
            ui.Label("<color=#" + Palette.WarningHex("ffcc66") + ">" +
                     Lang.Pick("Filtre indisponible sur cette version du jeu (voir le log).", "Filter unavailable on this game version (see log).") +
                     "</color>");
        }

        ui.Label(Lang.Pick("<color=#AEB8C8>Correction : couleurs plus distinguables. Simulation : le jeu vu par un daltonien.</color>",
            "<color=#AEB8C8>Correction: easier to tell apart. Simulation: the game as seen with color blindness.</color>"));

        // --- Aids ---
        ui.Space(8f);
        ui.Label(Lang.Pick("<b>Aides</b>", "<b>Aids</b>"));
        bool symbols = ui.Toggle(Plugin.OreSymbols.Value, Lang.Pick($" Symboles sur les minerais révélés  <color=#AEB8C8>[{Plugin.SymbolsKey.Value}]</color>",
            $" Symbols on revealed ores  <color=#AEB8C8>[{Plugin.SymbolsKey.Value}]</color>"));
        if (symbols != Plugin.OreSymbols.Value)
        {
            Plugin.OreSymbols.Value = symbols;
        }

        bool labels = ui.Toggle(Plugin.RarityLabels.Value,
            Lang.Pick(" Rareté écrite sur les choix de perk", " Rarity written on perk choices"));
        if (labels != Plugin.RarityLabels.Value)
        {
            Plugin.RarityLabels.Value = labels;
        }

        // --- Preview ---
        ui.Space(8f);
        ui.Label(Lang.Pick("<b>Aperçu</b>", "<b>Preview</b>"));
        // Shows the three status words in the palette's good, bad and warning colors, so the
        // current adaptation can be seen.
        ui.Label($"<color=#{Palette.GoodHex("80ff80")}>{Lang.Pick("Réussite / en avance", "Success / ahead")}</color>   " +
                 $"<color=#{Palette.BadHex("ff8080")}>{Lang.Pick("Échec / en retard", "Failure / behind")}</color>   " +
                 $"<color=#{Palette.WarningHex("ffcc66")}>{Lang.Pick("Attention", "Warning")}</color>");
        DrawOreSamples(ui);
        DrawTierSamples(ui);
        // Ends the scroll before the closing hint, which is why the scroll height subtracts one
        // row: the hint stays fixed at the bottom.
        ui.EndScroll();
        ui.Label($"<color=#AEB8C8>[{Plugin.MenuKey.Value}] / {Lang.Pick("Échap : fermer", "Escape: close")}</color>");
    }

    [HideFromIl2Cpp]
    private void DrawOreSamples(EvrivikLayout ui)
    {
        // Each sample gets a 52 by 30 swatch. Its letter is drawn only while OreSymbols is on,
        // mirroring the in-game symbols.
        EnsureStyles();
        ui.BeginHorizontal();
        foreach ((ResourceType type, string symbol, Color color) in OreSamples)
        {
            Rect r = ui.Area(52f, 30f);
            Swatch(r, Palette.Ore(type, color));
            if (Plugin.OreSymbols.Value)
            {
                GUI.Label(r, symbol, _symbol);
            }
        }

        ui.EndHorizontal();
    }

    /// One labelled swatch per tier, in the palette's tier color.
    [HideFromIl2Cpp]
    private void DrawTierSamples(EvrivikLayout ui)
    {
        EnsureStyles();
        // The labels line up with TierUsual's indices. Palette.Tier receives tiers numbered from
        // 1, so the values 1 to 4.
        string[] labels = Lang.IsFrench ? new[] { "Fer", "Cuivre", "Quartz", "Or" } : new[] { "Iron", "Copper", "Quartz", "Gold" };
        ui.BeginHorizontal();
        for (int tier = 0; tier < TierUsual.Length; tier++)
        {
            Rect r = ui.Area(120f, 26f);
            Swatch(r, Palette.Tier(tier + 1, TierUsual[tier]));
            GUI.Label(r, labels[tier], _symbol);
        }

        ui.EndHorizontal();
    }

    /// <summary>
    /// Creates both styles once; _swatch alone serves as the marker that they exist.
    /// </summary>
    private void EnsureStyles()
    {
        if (_swatch != null)
        {
            return;
        }

        // A white texture lets GUI.color fully decide the drawn tint.
        _swatch = EvrivikGui.TextureStyle(Texture2D.whiteTexture);
        _symbol = new GUIStyle { fontSize = 12, fontStyle = FontStyle.Bold, alignment = TextAnchor.MiddleCenter };
        _symbol.normal.textColor = Color.white;
    }

    /// <summary>
    /// Draws the whole rect in black, then the color inset by 2 pixels per side, leaving a 2 pixel
    /// border. A 52 by 30 rect gets a 48 by 26 fill. GUI.color is restored so later controls keep
    /// their tint.
    /// </summary>
    private void Swatch(Rect rect, Color color)
    {
        Color previous = GUI.color;
        GUI.color = Color.black;
        EvrivikGui.DrawTexture(rect, _swatch!);
        GUI.color = color;
        EvrivikGui.DrawTexture(new Rect(rect.x + 2, rect.y + 2, rect.width - 4, rect.height - 4), _swatch!);
        GUI.color = previous;
    }
}
