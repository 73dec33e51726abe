// Stand-in for the game's own types: plain data and no game logic. The host (example/) fills them.
using System.Runtime.CompilerServices;
using Il2CppSystem.Collections.Generic;
using TMPro;
using UnityEngine;

public enum ResourceType { Coal, Iron, Copper, Quartz, Gold, Diamond, Crysanthium, SoulCrystal, HalfAncienArtifact }

public class TileData
{
    public enum TileType { Ground, Ore }

    public TileType tileType;
    public bool visibleOre;
    public int health;
    public ResourceType ResourceType;
}

public static class Const
{
    public const int MapWidth = 64;
    public const int MapHeight = 64;
}

public class BlockManager : Object
{
    public BlockManager() => Instance = this;

    public static BlockManager? Instance { get; private set; }
    public Dictionary<Vector3Int, TileData> TileDatas { get; } = new();
}

public class Game : Object
{
    public Game() => Instance = this;

    public static Game? Instance { get; private set; }

    /// <summary>A game UI such as the pause menu is open.</summary>
    public bool uiOpen;

    public bool IsUIOpen() => uiOpen;
}

public enum TemporaryUpgradeRarity { Common, Rare, Epic, Legendary }

public class TemporaryUpgradeChoice
{
    public string title = "";
    public TemporaryUpgradeRarity rarity;
}

/// <summary>One perk offered on the choice screen; the game writes its title.</summary>
public class TemporaryUpgradeChoiceLine
{
    public TextMeshProUGUI titleText = new();
    public TemporaryUpgradeChoice choice;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Init(TemporaryUpgradeChoice choice)
    {
        this.choice = choice;
        titleText.text = choice.title;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RefreshLocalizedTexts() => titleText.text = choice.title;
}

namespace TMPro
{
    public class TextMeshProUGUI
    {
        public string text;
    }
}
