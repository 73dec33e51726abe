// Stand-in for Unity's player loop: runs the added components frame by frame, feeds them the
// queued input and keeps what the repaint pass draws as the screen.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.InputSystem;

namespace UnityEngine
{
    /// <summary>One thing drawn on the screen: Label or Box, where, in which GUI.color, with which text.</summary>
    public record Drawn(string Kind, Rect Rect, Color Color, string Text)
    {
        public override string ToString() => $"{Kind} {Rect} {Color} {Text}";
    }

    public static class PlayerLoop
    {
        private static readonly List<MonoBehaviour> Components = new();
        private static readonly List<Key> Keys = new();
        private static readonly List<Event> Events = new();
        private static Vector2 _mouse;

        /// <summary>What the last repaint drew.</summary>
        public static List<Drawn> Screen { get; } = new();

        internal static void Add(MonoBehaviour component) => Components.Add(component);

        /// <summary>Presses an Input System key in the next frame.</summary>
        public static void Press(Key key)
        {
            Keys.Add(key);
            Enum.TryParse(key.ToString(), out KeyCode code);
            Events.Add(new Event { type = EventType.KeyDown, keyCode = code, mousePosition = _mouse });
        }

        /// <summary>A left click (mouse down, then up) at a GUI point in the next frame.</summary>
        public static void Click(float x, float y)
        {
            _mouse = new Vector2(x, y);
            Events.Add(new Event { type = EventType.MouseDown, mousePosition = _mouse });
            Events.Add(new Event { type = EventType.MouseUp, mousePosition = _mouse });
        }

        /// <summary>One frame: time moves on, every Update runs, then OnGUI once per input event and once to repaint.</summary>
        public static void Frame(float seconds)
        {
            Time.unscaledTime += seconds;
            Keyboard.Pressed.Clear();
            Keyboard.Pressed.UnionWith(Keys);
            Keys.Clear();
            Call("Update");
            Events.Add(new Event { type = EventType.Repaint, mousePosition = _mouse });
            Screen.Clear();
            foreach (Event e in Events)
            {
                Event.current = e;
                Call("OnGUI");
            }
            Events.Clear();
            Event.current = null;
        }

        /// <summary>Empties the scene, for a new start.</summary>
        public static void Reset()
        {
            Components.Clear();
            Object.All.Clear();
            Keys.Clear();
            Events.Clear();
            Keyboard.Pressed.Clear();
        }

        private static void Call(string message)
        {
            foreach (MonoBehaviour component in Components.ToArray())
            {
                try
                {
                    component.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        ?.Invoke(component, null);
                }
                catch (TargetInvocationException e)
                {
                    // Unity logs a component's exception and goes on with the frame.
                    Console.WriteLine($"[Error  :Unity] {e.InnerException}");
                }
            }
        }
    }
}
