/*
 * Checks the plug-in's wiring to the game. Loading binds the config file and publishes the vision
 * and the redundant-cue flag into AppDomain data, and later setting changes republish them. Ore
 * symbols are drawn over the world and toggled with K. Rarity is appended to upgrade titles, and a
 * failing addition is logged once through Safe.Run.
 */
using System;
using System.IO;
using System.Linq;
using LanteFen;
using UnityEngine;
using Xunit;

namespace RenvoVo.Tests;

public class PluginTests
{
    [Fact]
    public void Load_binds_the_file_and_publishes_vision_and_cues_again_on_a_change()
    {
        // The file has no [Filtre] section, and loading writes it out with the bound defaults.
        Scene.Start("[Vision]\nType = Tritanopie\nRedundantCues = false\n");

        Assert.Equal(VisionSetting.Tritanopie, Plugin.Vision.Value);
        Assert.Equal(3, AppDomain.CurrentDomain.GetData("evrivik.colorblind.vision"));
        Assert.Equal(false, AppDomain.CurrentDomain.GetData("evrivik.colorblind.redundant"));
        Assert.Contains("[Filtre]", File.ReadAllText(Scene.ConfigFile));

        // Changing the settings in code republishes both values and saves the file, with no reload
        // needed.
        Plugin.Vision.Value = VisionSetting.Protanopie;
        Plugin.RedundantCues.Value = true;

        Assert.Equal(1, AppDomain.CurrentDomain.GetData("evrivik.colorblind.vision"));
        Assert.Equal(true, AppDomain.CurrentDomain.GetData("evrivik.colorblind.redundant"));
        Assert.Contains("Type = Protanopie", File.ReadAllText(Scene.ConfigFile));
    }

    [Fact]
    public void Ore_symbols_are_drawn_at_revealed_ores_in_view_and_K_toggles_them()
    {
        Host host = Scene.Start();
        host.Run("ore 10 6 Iron");
        host.Run("ore 40 40 Gold");
        // The Copper tile is not revealed and the Quartz tile has no health; neither gets a
        // symbol, nor does the Gold far outside the view.
        BlockManager.Instance!.TileDatas[new Vector3Int(11, 6, 0)] = new TileData { tileType = TileData.TileType.Ore, health = 1, ResourceType = ResourceType.Copper };
        BlockManager.Instance.TileDatas[new Vector3Int(12, 6, 0)] = new TileData { tileType = TileData.TileType.Ore, visibleOre = true, ResourceType = ResourceType.Quartz };
        host.Run("frame");

        // The camera is centred on tile 10,6: its symbol sits at the middle of the screen.
        Assert.Equal(new Rect(625f, 352f, 30f, 16f), PlayerLoop.Screen.Last(d => d.Text == "Fe").Rect);
        Assert.DoesNotContain(PlayerLoop.Screen, d => d.Text is "Au" or "Cu" or "Qz");

        // Nothing is drawn while the game reports its UI as open.
        host.Run("ui open");
        host.Run("frame");
        Assert.Empty(PlayerLoop.Screen);
        host.Run("ui closed");

        // K turns the symbols off and saves that choice to the file.
        host.Run("key K");
        host.Run("frame");
        Assert.Empty(PlayerLoop.Screen);
        Assert.Contains("OreSymbols = False", File.ReadAllText(Scene.ConfigFile));
    }

    [Fact]
    public void Rarity_is_written_once_on_Init_and_after_a_refresh_and_not_when_off()
    {
        Scene.Start();
        var line = new TemporaryUpgradeChoiceLine();

        line.Init(new TemporaryUpgradeChoice { title = "Niv. 2 Force", rarity = TemporaryUpgradeRarity.Epic });
        // Init appends two spaces, a middle dot and the rarity; a refresh keeps the suffix single
        // instead of adding it again.
        Assert.Equal("Niv. 2 Force  · Epic", line.titleText.text);
        line.RefreshLocalizedTexts();
        Assert.Equal("Niv. 2 Force  · Epic", line.titleText.text);

        // With labels off, Init leaves the title bare.
        Plugin.RarityLabels.Value = false;
        line.Init(new TemporaryUpgradeChoice { title = "Niv. 1 Vitesse", rarity = TemporaryUpgradeRarity.Rare });
        Assert.Equal("Niv. 1 Vitesse", line.titleText.text);
    }

    [Fact]
    public void A_failing_addition_is_logged_once_and_goes_no_further()
    {
        var log = new StringWriter();
        TextWriter console = Console.Out;
        // Console output is captured here and restored in finally, so a failed assertion cannot
        // leave later tests writing into this StringWriter.
        Console.SetOut(log);
        try
        {
            Safe.Run("Essai", () => throw new InvalidOperationException("cassé"));
            Safe.Run("Essai", () => throw new InvalidOperationException("cassé"));
        }
        finally
        {
            Console.SetOut(console);
        }

        // Exactly one line names both the addition and its message, despite the two failures.
        Assert.Single(log.ToString().Split('\n'), l => l.Contains("Essai") && l.Contains("cassé"));
    }
}
