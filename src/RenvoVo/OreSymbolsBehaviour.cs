/*
 * Collects the revealed ore tiles within the camera's view into a list and draws each tile's short
 * code over it on screen. Update handles the toggle key and, while symbols are on, calls Refresh
 * at most once per half second of unscaled time. Refresh rebuilds the list from the block
 * manager's tile data, and OnGUI only reads that list and projects each entry to the screen. A
 * failed refresh clears the list and logs a warning.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

namespace RenvoVo;

/// <summary>
/// Ore symbols: a short code over every revealed ore on screen (Fe, Cu, Qz, Au, Di...), for telling ores apart
/// without relying on color, for anyone.
///
/// Independent of the color vision setting. Toggled with the symbols key (saved in the config).
///
/// The visible tiles are rescanned twice per second; text drawn with UnityEngine.GUI at the ore's screen position.
/// </summary>
internal class OreSymbolsBehaviour : MonoBehaviour
{
    /// <summary>
    /// Seconds of unscaled time, so rescans continue while the game's time scale is changed.
    /// </summary>
    private const float RefreshInterval = 0.5f;

    /// <summary>
    /// Ore types missing from this table get no symbol and are skipped by Refresh.
    /// </summary>
    private static readonly Dictionary<ResourceType, string> Symbols = new()
    {
        { ResourceType.Coal, "C" },
        { ResourceType.Iron, "Fe" },
        { ResourceType.Copper, "Cu" },
        { ResourceType.Quartz, "Qz" },
        { ResourceType.Gold, "Au" },
        { ResourceType.Diamond, "Di" },
        { ResourceType.Crysanthium, "Cr" },
        { ResourceType.SoulCrystal, "SC" },
        { ResourceType.HalfAncienArtifact, "HC" },
    };

    /// <summary>
    /// Starts at zero, so the first Update with symbols on rescans at once.
    /// </summary>
    private float _nextRefresh;
    /// <summary>
    /// Tile centers in world space with their codes; written only by Refresh and read by OnGUI.
    /// </summary>
    private readonly List<(Vector3 World, string Symbol)> _visible = new();
    private GUIStyle? _text;
    private GUIStyle? _shadow;

    public OreSymbolsBehaviour(IntPtr ptr) : base(ptr) { }

    private void Update()
    {
        Keyboard? kb = Keyboard.current;
        // The key is read even while symbols are off, so it can turn them back on.
        if (kb != null && Plugin.SymbolsKey.Value != Key.None && !LanteFen.EvrivikLayout.IsTyping)
        {
            try
            {
                if (kb[Plugin.SymbolsKey.Value].wasPressedThisFrame)
                {
                    Plugin.OreSymbols.Value = !Plugin.OreSymbols.Value;
                }
            }
            catch (Exception)
            {
            }
        }

        if (!Plugin.OreSymbols.Value || Time.unscaledTime < _nextRefresh)
        {
            return;
        }

        // The next rescan is scheduled before Refresh runs, so a failing scan is retried every
        // half second rather than every frame.
        _nextRefresh = Time.unscaledTime + RefreshInterval;
        try
        {
            Refresh();
        }
        catch (Exception e)
        {
            // Drops any partly built list so nothing from a failed scan is drawn.
            _visible.Clear();
            Plugin.Logger.LogWarning($"Symboles des minerais : {e.Message}");
        }
    }

    /// Revealed ore tiles currently on screen.
    private void Refresh()
    {
        // Cleared first, so a missing camera, block manager or game leaves nothing to draw.
        _visible.Clear();
        Camera? cam = Camera.main;
        BlockManager? bm = BlockManager.Instance;
        if (cam == null || bm == null || Game.Instance == null)
        {
            return;
        }

        // The camera's orthographic size is half the visible height in world units, and half the
        // width follows from the aspect, each with one tile of margin. With size 10 and aspect
        // 16/9, halfHeight is 11 and halfWidth is about 20.6.
        float halfHeight = cam.orthographicSize + 1f; // margin: ores just outside the edge
        float halfWidth = halfHeight * cam.aspect + 1f;
        Vector3 center = cam.transform.position;
        // The scan range is clamped to the map, 0 to MapWidth - 1 and 0 to MapHeight - 1.
        int x0 = Mathf.Max(0, Mathf.FloorToInt(center.x - halfWidth));
        int x1 = Mathf.Min(Const.MapWidth - 1, Mathf.CeilToInt(center.x + halfWidth));
        int y0 = Mathf.Max(0, Mathf.FloorToInt(center.y - halfHeight));
        int y1 = Mathf.Min(Const.MapHeight - 1, Mathf.CeilToInt(center.y + halfHeight));

        Il2CppSystem.Collections.Generic.Dictionary<Vector3Int, TileData> datas = bm.TileDatas;
        for (int x = x0; x <= x1; x++)
        {
            for (int y = y0; y <= y1; y++)
            {
                // Tile data is keyed by cell with z fixed at 0.
                var key = new Vector3Int(x, y, 0);
                if (!datas.ContainsKey(key))
                {
                    continue;
                }

                TileData data = datas[key];
                // Only ore tiles that are revealed and still have health are kept.
                if (data.tileType != TileData.TileType.Ore || !data.visibleOre || data.health <= 0)
                {
                    continue;
                }

                if (!Symbols.TryGetValue(data.ResourceType, out string symbol))
                {
                    continue;
                }

                // Cell (x, y) spans x to x + 1 in world space, the same grid the bounds above use,
                // so adding 0.5 centers the symbol.
                _visible.Add((new Vector3(x + 0.5f, y + 0.5f, 0f), symbol));
            }
        }
    }

    private void OnGUI()
    {
        if (!Plugin.OreSymbols.Value || _visible.Count == 0 || Camera.main == null || Game.Instance == null)
        {
            return;
        }

        // No symbols are drawn while the game reports a UI as open.
        if (Game.Instance.IsUIOpen())
        {
            return; // pause menu etc.
        }

        // Both styles are 11 point, bold and centered, and differ only in color; they are created
        // once.
        if (_text == null)
        {
            _text = new GUIStyle { fontSize = 11, fontStyle = FontStyle.Bold, alignment = TextAnchor.MiddleCenter };
            _text.normal.textColor = Color.white;
            _shadow = new GUIStyle { fontSize = 11, fontStyle = FontStyle.Bold, alignment = TextAnchor.MiddleCenter };
            _shadow.normal.textColor = Color.black;
        }

        foreach ((Vector3 world, string symbol) in _visible)
        {
            Vector3 screen = Camera.main.WorldToScreenPoint(world);
            // A negative depth means the point is behind the camera.
            if (screen.z < 0f)
            {
                continue; // behind the camera
            }

            // Screen y counts up from the bottom while GUI y counts down from the top, hence the
            // flip. The 30 by 16 rect is centered on the point.
            var rect = new Rect(screen.x - 15f, Screen.height - screen.y - 8f, 30f, 16f);

            // drop shadow: drawn BEFORE the letter (UnityEngine.GUI has no outline option)
            GUI.Label(new Rect(rect.x - 1, rect.y, rect.width, rect.height), symbol, _shadow);
            // Four black copies offset by one pixel left, right, up and down form an outline, and
            // the white text is drawn last on top.
            GUI.Label(new Rect(rect.x + 1, rect.y, rect.width, rect.height), symbol, _shadow);
            GUI.Label(new Rect(rect.x, rect.y - 1, rect.width, rect.height), symbol, _shadow);
            GUI.Label(new Rect(rect.x, rect.y + 1, rect.width, rect.height), symbol, _shadow);
            GUI.Label(rect, symbol, _text);
        }
    }
}
