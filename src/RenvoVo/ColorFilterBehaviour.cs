/*
 * Every frame this component checks a hotkey that switches the filter setting between Aucun and
 * the last active mode, except while a LanteFen text field has focus. Four times a second it takes
 * the first Volume in the scene and finds or adds a ChannelMixer on that Volume's profile. It then
 * writes a 3×3 matrix, built from the vision, filter and intensity settings, into the mixer's nine
 * channels. The first exception thrown while applying stops all later applies and clears
 * Available.
 */
using System;
using Il2CppInterop.Runtime;
using Il2CppInterop.Runtime.InteropTypes.Arrays;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using Object = UnityEngine.Object;

namespace RenvoVo;

// Color filter: a Channel Mixer in the game's volume profile, applied periodically
// and toggled with a hotkey.
internal class ColorFilterBehaviour : MonoBehaviour
{
    /// <summary>
    /// Starts true and only becomes false after an apply fails; nothing here sets it back to true.
    /// </summary>
    internal static bool Available { get; private set; } = true;

    private Volume _volume;
    private VolumeProfile _profile;
    private ChannelMixer _mixer;
    private bool _failed;
    private float _nextCheck;
    /// <summary>
    /// Toggling back on restores this mode, so turning the filter on from Aucun before any
    /// toggle-off gives Correction.
    /// </summary>
    private FilterSetting _lastMode = FilterSetting.Correction;

    public ColorFilterBehaviour(IntPtr ptr) : base(ptr) { }

    private void Update()
    {
        if (Keyboard.current is { } kb && Plugin.FilterKey.Value != Key.None && !LanteFen.EvrivikLayout.IsTyping)
        {
            try
            {
                // Any exception from indexing the keyboard with the configured key is swallowed,
                // so an unusable key does nothing.
                if (kb[Plugin.FilterKey.Value].wasPressedThisFrame)
                    Toggle();
            }
            catch (Exception) { }
        }

        if (_failed || Time.unscaledTime < _nextCheck) return;
        // Unscaled time keeps the 0.25 s throttle running even when the game's time scale is zero.
        _nextCheck = Time.unscaledTime + 0.25f;
        try
        {
            Apply();
        }
        catch (Exception ex)
        {
            _failed = true;
            Available = false;
            Plugin.Logger.LogWarning($"Filtre de couleurs indisponible ({ex.GetType().Name} : {ex.Message}). Palettes et symboles restent actifs.");
        }
    }

    private void Toggle()
    {
        if (Plugin.Filter.Value != FilterSetting.Aucun)
        {
            _lastMode = Plugin.Filter.Value;
            Plugin.Filter.Value = FilterSetting.Aucun;
        }
        else
        {
            Plugin.Filter.Value = _lastMode;
        }
    }

    /// <summary>
    /// Simulation matrices per vision type (Machado, Oliveira and Fernandes 2009, severity 1): rows
    /// the red, green and blue output, columns the input.
    /// </summary>
    private static readonly float[][,] Simulations =
    {
        new[,] { { 0.152286f, 1.052583f, -0.204868f }, { 0.114503f, 0.786281f, 0.099216f }, { -0.003882f, -0.048116f, 1.051998f } },
        new[,] { { 0.367322f, 0.860646f, -0.227968f }, { 0.280085f, 0.672501f, 0.047413f }, { -0.011820f, 0.042940f, 0.968881f } },
        new[,] { { 1.255528f, -0.076749f, -0.178779f }, { -0.078411f, 0.930809f, 0.147602f }, { 0.004733f, 0.691367f, 0.303900f } },
    };

    /// <summary>
    /// Daltonisation: what the missing cones lose is moved into the green and blue channels.
    /// </summary>
    private static readonly float[,] Shift = { { 0f, 0f, 0f }, { 0.7f, 1f, 0f }, { 0.7f, 0f, 1f } };

    private void Apply()
    {
        if (_volume == null)
        {
            Il2CppReferenceArray<Object> volumes = Object.FindObjectsOfType(Il2CppType.Of<Volume>());
            // No Volume in this scene: nothing to filter yet.
            if (volumes.Length == 0) return;
            _volume = volumes[0].TryCast<Volume>();
        }

        // A profile swapped on the same Volume triggers a fresh search, so the filter follows the
        // new profile.
        if (_mixer == null || _profile != _volume.profile)
        {
            _profile = _volume.profile;
            _mixer = FindOrAdd(_profile);
        }
        // The mixer stays null when the profile is null or adding the component returned nothing.
        if (_mixer == null) return;

        float[,] m = Matrix();
        Set(_mixer.redOutRedIn, m[0, 0]);
        Set(_mixer.redOutGreenIn, m[0, 1]);
        Set(_mixer.redOutBlueIn, m[0, 2]);
        Set(_mixer.greenOutRedIn, m[1, 0]);
        Set(_mixer.greenOutGreenIn, m[1, 1]);
        Set(_mixer.greenOutBlueIn, m[1, 2]);
        Set(_mixer.blueOutRedIn, m[2, 0]);
        Set(_mixer.blueOutGreenIn, m[2, 1]);
        Set(_mixer.blueOutBlueIn, m[2, 2]);
    }

    /// <summary>
    /// The identity for Normal vision or no filter; else the simulation S, or the correction
    /// I + Shift(I - S), blended with the identity by the intensity.
    /// </summary>
    private static float[,] Matrix()
    {
        var m = new float[3, 3];
        var vision = Plugin.ToVision(Plugin.Vision.Value);
        FilterSetting mode = Plugin.Filter.Value;
        // s stays null for Normal vision or Aucun, which leaves m as the identity.
        float[,] s = vision == LanteFen.ColorVision.Normal || mode == FilterSetting.Aucun ? null : Simulations[(int)vision - 1];
        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < 3; j++)
            {
                float identity = i == j ? 1f : 0f;
                m[i, j] = identity;
                if (s == null) continue;
                float target = s[i, j];
                if (mode == FilterSetting.Correction)
                {
                    target = identity;
                    // This computes row i of Shift times column j of (I − S). With the first
                    // matrix, i=1 and j=0: 0.7·(1−0.152286) − 0.114503 ≈ 0.479. Because Shift's
                    // first row is zero, red output keeps the identity.
                    for (int k = 0; k < 3; k++) target += Shift[i, k] * ((k == j ? 1f : 0f) - s[k, j]);
                }
                // Intensity 0 gives the identity and 1 gives the full target; 0.5 turns the 0.479
                // above into about 0.24.
                m[i, j] += Plugin.Intensity.Value * (target - identity);
            }
        }
        return m;
    }

    private static ChannelMixer FindOrAdd(VolumeProfile profile)
    {
        if (profile == null) return null;
        var components = profile.components;
        for (int i = 0; i < components.Count; i++)
        {
            var mixer = components[i]?.TryCast<ChannelMixer>();
            if (mixer != null) return mixer;
        }
        var added = profile.Add(Il2CppType.Of<ChannelMixer>(), true);
        // The profile is marked dirty so the added component is taken into account.
        profile.isDirty = true;
        Plugin.Logger.LogInfo("Filtre de couleurs : Channel Mixer ajouté au Volume du jeu");
        return added?.TryCast<ChannelMixer>();
    }

    private static void Set(ClampedFloatParameter parameter, float value)
    {
        parameter.overrideState = true;
        // Matrix weights become mixer percentages: 0.479 becomes 47.9, and values outside ±2 are
        // clamped to ±200.
        parameter.value = Mathf.Clamp(value * 100f, -200f, 200f);
    }
}
