using System;
using BepInEx.Core.Logging.Interpolation;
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
internal partial class ColorFilterBehaviour : MonoBehaviour
{
    internal static bool Available { get; private set; } = true;

    private Volume _volume;
    private ChannelMixer _mixer;
    private bool _failed;
    private float _nextCheck;
    private FilterSetting _lastMode = FilterSetting.Correction;

    public ColorFilterBehaviour(IntPtr ptr) : base(ptr) { }

    private void Update()
    {
        // The hotkey is ignored while a text field has focus so typing cannot toggle the filter.
        if (Keyboard.current is { } kb && Plugin.FilterKey.Value != Key.None && !LanteFen.EvrivikLayout.IsTyping)
        {
            try
            {
                // Any failure reading the key, such as a key missing from this keyboard, is
                // swallowed so the periodic apply below still runs.
                if (((UnityEngine.InputSystem.Controls.ButtonControl)kb[Plugin.FilterKey.Value]).wasPressedThisFrame)
                    Toggle();
            }
            catch (Exception) { }
        }

        if (_failed || Time.unscaledTime < _nextCheck) return;
        // The filter is re-applied at most every 0.25 seconds of unscaled time, so it keeps
        // working while the game is paused.
        _nextCheck = Time.unscaledTime + 0.25f;
        try
        {
            Apply();
        }
        catch (Exception ex)
        {
            // The first exception stops all later attempts and marks the filter unavailable for
            // the rest of the session.
            _failed = true;
            Available = false;
            Plugin.Logger.LogWarning($"Filtre de couleurs indisponible ({ex.GetType().Name} : {ex.Message}). Palettes et symboles restent actifs.");
        }
    }

    private void Toggle()
    {
        if (Plugin.Filter.Value != FilterSetting.Aucun)
        {
            // The active mode is remembered so that toggling back on restores it; before any
            // toggle this falls back to Correction.
            _lastMode = Plugin.Filter.Value;
            Plugin.Filter.Value = FilterSetting.Aucun;
        }
        else
        {
            Plugin.Filter.Value = _lastMode;
        }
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
        // A Channel Mixer is added to the profile only when none exists; otherwise the first one
        // found is reused.
        var added = profile.Add(Il2CppType.Of<ChannelMixer>(), true);
        profile.isDirty = true;
        Plugin.Logger.LogInfo("Filtre de couleurs : Channel Mixer ajouté au Volume du jeu");
        return added?.TryCast<ChannelMixer>();
    }

    private static void Set(ClampedFloatParameter parameter, float value)
    {
        parameter.overrideState = true;
        // The value is taken as a fraction and scaled to percent, then clamped to ±200: 1.5
        // becomes 150, 3 becomes 200.
        parameter.value = Mathf.Clamp(value * 100f, -200f, 200f);
    }
}
