/*
 * Drives the in-game accessibility menu through clicks and keys, then checks the settings, the
 * published vision, the saved file and the cursor state. The palette helpers are checked directly,
 * and the layout helper is run through hand-built event passes. Clicks are found by locating drawn
 * text on the recorded screen list.
 */
using System;
using System.IO;
using System.Linq;
using LanteFen;
using UnityEngine;
using Xunit;

namespace RenvoVo.Tests;

public class MenuTests
{
    /// <summary>The fill of an ore's preview swatch, drawn just before its symbol.</summary>
    private static Color Swatch(string symbol) => PlayerLoop.Screen[PlayerLoop.Screen.FindIndex(d => d.Text == symbol) - 1].Color;

    [Fact]
    public void F8_opens_the_menu_a_vision_tab_sets_the_vision_and_Escape_closes_it()
    {
        Host host = Scene.Start();
        // The cursor starts hidden and locked so the test can show that opening the menu frees it
        // and that Escape restores exactly this state.
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
        host.Run("key F8");
        host.Run("frame");
        Assert.Contains(PlayerLoop.Screen, d => d.Text.Contains("Accessibility - Color blindness"));
        Assert.True(Cursor.visible);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Color normal = Swatch("Fe");

        host.Run(Scene.Click("Deuteranopia"));
        host.Run("frame");
        Assert.Equal(VisionSetting.Deuteranopie, Plugin.Vision.Value);
        // The vision is also published as an integer in AppDomain data, where Deuteranopia is 2,
        // and the palette reads it from there, so the Fe swatch changes colour.
        Assert.Equal(2, AppDomain.CurrentDomain.GetData("evrivik.colorblind.vision"));
        Assert.Contains("Type = Deuteranopie", File.ReadAllText(Scene.ConfigFile));
        Assert.NotEqual(normal, Swatch("Fe"));

        host.Run("key Escape");
        host.Run("frame");
        Assert.Empty(PlayerLoop.Screen);
        Assert.False(Cursor.visible);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
    }

    [Fact]
    public void Filter_controls_are_greyed_while_Normal_and_the_intensity_is_stored_in_5_percent_steps()
    {
        Host host = Scene.Start();
        host.Run("key F8");
        host.Run("frame");
        // With the vision still Normal, the filter controls are greyed, so clicking Simulation
        // leaves the filter at Aucun.
        host.Run(Scene.Click("Simulation"));
        host.Run("frame");
        Assert.Equal(FilterSetting.Aucun, Plugin.Filter.Value);

        host.Run(Scene.Click("Protanopia"));
        host.Run("frame");
        host.Run(Scene.Click("Simulation"));
        // The slider track is taken as the first drawn rect that is 6 pixels high.
        Rect track = PlayerLoop.Screen.First(d => d.Rect.height == 6f).Rect;
        // A click at 63 % of the track is stored as 0.65, the nearest 5 % step.
        host.Run(FormattableString.Invariant($"click {track.x + track.width * 0.63f} {track.y}"));
        host.Run("frame");
        Assert.Equal(FilterSetting.Simulation, Plugin.Filter.Value);
        Assert.Equal(0.65f, Plugin.Intensity.Value);
    }

    [Fact]
    public void Palette_keeps_the_usual_colours_for_Normal_and_gives_each_type_distinct_ones()
    {
        var usual = new Color(0.1f, 0.2f, 0.3f);
        // With no vision published, the palette behaves as Normal and returns each given colour or
        // hex unchanged.
        AppDomain.CurrentDomain.SetData("evrivik.colorblind.vision", null);
        Assert.Equal("80ff80", Palette.GoodHex("80ff80"));
        Assert.Equal(usual, Palette.Ore(ResourceType.Gold, usual));
        Assert.Equal(usual, Palette.Tier(2, usual));

        foreach (ColorVision vision in new[] { ColorVision.Protanopia, ColorVision.Deuteranopia, ColorVision.Tritanopia })
        {
            AppDomain.CurrentDomain.SetData("evrivik.colorblind.vision", (int)vision);
            Assert.Equal(3, new[] { Palette.GoodHex("80ff80"), Palette.BadHex("80ff80"), Palette.WarningHex("80ff80") }.Distinct().Count());
            Assert.Equal(9, Enum.GetValues<ResourceType>().Select(t => Palette.Ore(t, usual)).Distinct().Count());
            float[] tiers = Enumerable.Range(1, 4).Select(t => Palette.Tier(t, usual)).Select(c => c.r + c.g + c.b).ToArray();
            // Applying Distinct to the sorted copy means two equal tier brightnesses would shorten
            // it, so tiers 1 to 4 must grow strictly darker.
            Assert.Equal(tiers.OrderByDescending(b => b).Distinct(), tiers);
        }
    }

    [Fact]
    public void Layout_splits_toolbars_clamps_scrolling_and_sizes_boxes_from_the_last_pass()
    {
        var ui = new EvrivikLayout();
        // Each pass sets up one event, clears the recorded screen and lays out one frame inside a
        // 300 by 400 area.
        void Pass(EventType type, Action draw, float mouseX = 0f)
        {
            Event.current = new Event { type = type, mousePosition = new Vector2(mouseX, 10f), delta = new Vector2(0f, 100f) };
            PlayerLoop.Screen.Clear();
            ui.Begin(new Rect(0f, 0f, 300f, 400f), 91);
            draw();
            ui.End();
        }

        int picked = 0;
        // At x = 250 in a 300-wide toolbar of three, the click hits index 2, and the toolbar marks
        // the event as Used.
        Pass(EventType.MouseDown, () => picked = ui.Toolbar(0, new[] { "a", "b", "c" }), 250f);
        Assert.Equal(2, picked);
        Assert.Equal(EventType.Used, Event.current!.type);
        Pass(EventType.Repaint, () => ui.Toolbar(2, new[] { "a", "b", "c" }));
        // Three buttons with 4-pixel gaps share 300 pixels: each is (300 − 8) / 3 = 97.33 wide, so
        // they start at 0, 101.33 and 202.67.
        Assert.Equal(new[] { 0f, 101.33f, 202.67f }, PlayerLoop.Screen.Select(d => MathF.Round(d.Rect.x, 2)));
        Assert.All(PlayerLoop.Screen, d => Assert.Equal(97.33f, MathF.Round(d.Rect.width, 2)));

        Rect content = default;
        // Each pass scrolls by a wheel delta of 100, and the two passes together are clamped to an
        // offset of 150.
        for (int i = 0; i < 2; i++)
        {
            Pass(EventType.ScrollWheel, () =>
            {
                ui.BeginScroll(100f, "test");
                content = ui.Area(10f, 246f);
                ui.EndScroll();
            });
        }
        Assert.Equal(-150f, content.y);

        // The box height comes from the previous pass, so only the second pass draws it at its
        // measured height of 68 around the 50-high area.
        for (int i = 0; i < 2; i++)
        {
            Pass(EventType.Repaint, () =>
            {
                ui.BeginBox();
                ui.Area(10f, 50f);
                ui.EndBox();
            });
        }
        Assert.Equal(new Rect(0f, 0f, 300f, 68f), PlayerLoop.Screen[0].Rect);
    }
}
