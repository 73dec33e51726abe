// The start: does the host's part. Like BepInEx it loads the plug-in with its config under the
// folder given as argument; like the game it holds the scene, then plays the lines read on
// standard input (see README).
using System;
using System.Globalization;
using System.Linq;
using BepInEx;
using RenvoVo;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

// The config folder defaults to "config" when no argument is given, and the whole scene, plug-in
// included, is built before the first input line is read.
var host = new Host(args.Length > 0 ? args[0] : "config");
string? line;
// ReadLine gives null at the end of standard input, which ends the program; every other line,
// empty ones included, goes to Run.
while ((line = Console.ReadLine()) != null)
{
    host.Run(line);
}

public class Host
{
    private readonly Volume _volume;
    private readonly Game _game;

    public Host(string configFolder)
    {
        // This must come before the Plugin is constructed, because the BasePlugin constructor
        // combines ConfigPath with the plug-in's GUID to find its .cfg file.
        Paths.ConfigPath = configFolder;
        Screen.width = 1280;
        Screen.height = 720;
        // A camera centred on (10.5, 6.5) with orthographic size 5 on a 1280x720 screen sees 10
        // world units of height and about 17.8 of width, so the point (10.5, 6.5) maps to screen
        // (640, 360).
        new Camera { orthographicSize = 5f }.transform.position = new Vector3(10.5f, 6.5f, -10f);
        _volume = new Volume { profile = new VolumeProfile() };
        // BlockManager and Game each store themselves as Instance when constructed; the "ore"
        // command writes through BlockManager.Instance, and the "ui" command sets the Game kept
        // here.
        new BlockManager();
        _game = new Game();
        new Plugin().Load();
    }

    public void Run(string line)
    {
        // Repeated spaces are dropped, so an empty line gives no words; w[0] then throws
        // IndexOutOfRangeException, which is reported as an unreadable line.
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (w[0])
            {
                case "ore":
                    // "ore 3 4 gold" puts a visible Gold ore tile with health 1 at (3, 4, 0); the
                    // type is matched ignoring case, and an unknown name throws ArgumentException.
                    BlockManager.Instance!.TileDatas[new Vector3Int(int.Parse(w[1]), int.Parse(w[2]), 0)] = new TileData
                    {
                        tileType = TileData.TileType.Ore, visibleOre = true, health = 1, ResourceType = Enum.Parse<ResourceType>(w[3], true),
                    };
                    break;
                case "perk":
                    var perk = new TemporaryUpgradeChoiceLine();
                    // Every word after the rarity forms the title; it is printed once after Init
                    // and again after RefreshLocalizedTexts.
                    perk.Init(new TemporaryUpgradeChoice { rarity = Enum.Parse<TemporaryUpgradeRarity>(w[1], true), title = string.Join(' ', w[2..]) });
                    Console.WriteLine(perk.titleText.text);
                    perk.RefreshLocalizedTexts();
                    Console.WriteLine(perk.titleText.text);
                    break;
                // A second word other than "open" or "closed" falls through to default and is
                // reported as unreadable.
                case "ui" when w[1] is "open" or "closed":
                    _game.uiOpen = w[1] == "open";
                    break;
                case "key":
                    PlayerLoop.Press(Enum.Parse<Key>(w[1], true));
                    break;
                case "click":
                    PlayerLoop.Click(float.Parse(w[1], CultureInfo.InvariantCulture), float.Parse(w[2], CultureInfo.InvariantCulture));
                    break;
                case "frame":
                    PlayerLoop.Frame(0.5f);
                    PlayerLoop.Screen.ForEach(Console.WriteLine);
                    // Mixer gives null until the profile holds a ChannelMixer, which prints "mixer
                    // none"; otherwise the nine weights print with at most two decimals, so 0.333
                    // becomes "0.33" and 1 becomes "1".
                    Console.WriteLine(Mixer() is { } m
                        ? "mixer " + string.Join(' ', new[]
                        {
                            m.redOutRedIn, m.redOutGreenIn, m.redOutBlueIn, m.greenOutRedIn, m.greenOutGreenIn,
                            m.greenOutBlueIn, m.blueOutRedIn, m.blueOutGreenIn, m.blueOutBlueIn,
                        }.Select(p => p.value.ToString("0.##", CultureInfo.InvariantCulture)))
                        : "mixer none");
                    Console.WriteLine($"cursor visible {Cursor.visible}, {Cursor.lockState}");
                    break;
                default:
                    throw new FormatException();
            }
        }
        catch (Exception e) when (e is FormatException or ArgumentException or IndexOutOfRangeException)
        {
            Console.WriteLine($"unreadable line skipped: {line}");
        }
    }

    /// <summary>The Channel Mixer in the scene's Volume, once there is one.</summary>
    public ChannelMixer? Mixer() => _volume.profile.components.OfType<ChannelMixer>().FirstOrDefault();
}
