/*
 * Checks the colour filter from start to finish. Each test starts a scene from a config text and
 * runs frames through the host. It then reads the nine weights of the Channel Mixer that the
 * plug-in keeps in the scene's volume.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using Xunit;

namespace RenvoVo.Tests;

public class FilterTests
{
    /// <summary>
    /// The weights come out row by row, red output first, and each is rounded to two decimals so
    /// that exact array equality holds despite float noise.
    /// </summary>
    private static float[] Values(ChannelMixer m) => new[]
    {
        m.redOutRedIn, m.redOutGreenIn, m.redOutBlueIn, m.greenOutRedIn, m.greenOutGreenIn,
        m.greenOutBlueIn, m.blueOutRedIn, m.blueOutGreenIn, m.blueOutBlueIn,
    }.Select(p => (float)System.Math.Round(p.value, 2)).ToArray();

    /// <summary>
    /// An identity matrix has 100 on the diagonal, so each output channel keeps only its own input.
    /// </summary>
    private static readonly float[] Identity = { 100f, 0f, 0f, 0f, 100f, 0f, 0f, 0f, 100f };

    [Fact]
    public void Simulation_adds_a_Channel_Mixer_holding_the_matrix_and_F7_toggles_it()
    {
        Host host = Scene.Start("[Vision]\nType = Deuteranopie\n[Filtre]\nMode = Simulation\n");
        host.Run("frame");
        float[] deuteranopia = { 36.73f, 86.06f, -22.8f, 28.01f, 67.25f, 4.74f, -1.18f, 4.29f, 96.89f };
        Assert.Equal(deuteranopia, Values(host.Mixer()!));

        // Pressing F7 once leaves the mixer in place but resets it to identity; pressing it again
        // restores the Simulation setting and its matrix.
        host.Run("key F7");
        host.Run("frame");
        Assert.Equal(Identity, Values(host.Mixer()!));

        host.Run("key F7");
        host.Run("frame");
        Assert.Equal(FilterSetting.Simulation, Plugin.Filter.Value);
        Assert.Equal(deuteranopia, Values(host.Mixer()!));
    }

    [Fact]
    public void Correction_is_blended_with_the_identity_by_the_intensity()
    {
        Host host = Scene.Start("[Vision]\nType = Protanopie\n[Filtre]\nMode = Correction\nIntensity = 0.5\n");
        host.Run("frame");
        Assert.Equal(new[] { 100f, 0f, 0f, 23.94f, 73.85f, 2.21f, 29.86f, -34.43f, 104.57f }, Values(host.Mixer()!));
    }

    [Fact]
    public void A_failure_in_Apply_makes_the_filter_unavailable_and_stops_the_tries()
    {
        Host host = Scene.Start("[Vision]\nType = Protanopie\n[Filtre]\nMode = Simulation\n");
        VolumeProfile profile = ((Volume)Object.FindObjectsOfType(typeof(Volume))[0]).profile;
        // A null components list makes the next frame's Apply throw; the empty list restored
        // afterwards shows that later frames no longer try to add a mixer.
        profile.components = null!;
        host.Run("frame");
        Assert.False(ColorFilterBehaviour.Available);

        profile.components = new();
        host.Run("frame");
        Assert.Null(host.Mixer());
    }
}
