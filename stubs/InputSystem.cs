// Stand-in for Unity's Input System: the keyboard, whose keys the frame loop presses.
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public enum Key
    {
        None, Space, Enter, Tab, Backspace, Escape,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
    }

    public class Keyboard
    {
        /// <summary>The keys pressed in this frame.</summary>
        internal static readonly HashSet<Key> Pressed = new();

        public static Keyboard? current { get; } = new();

        public KeyControl this[Key key] => new(Pressed.Contains(key));
        public KeyControl escapeKey => this[Key.Escape];
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class KeyControl
    {
        internal KeyControl(bool pressed) => wasPressedThisFrame = pressed;

        public bool wasPressedThisFrame { get; }
    }
}
