using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanteFen;

/// <summary>
/// IMGUI layout for the mod's windows: sections with containers, columns and rows,
/// scrollable interior areas and tabs. Controls are drawn through EvrivikGui, with a plain
/// GUI.Box fallback when the themed look is off.
/// </summary>
internal class EvrivikLayout
{
    private const float Pad = 4f;

    private Frame _f;
    private readonly Stack<Frame> _frames = new();
    private readonly Stack<float> _columnTops = new();
    private readonly Stack<(string key, float startY)> _boxKeys = new();
    private readonly Stack<(string key, float height)> _scrollKeys = new();
    private static readonly Dictionary<string, float> ScrollOffsets = new();
    private static readonly Dictionary<string, float> ContentHeights = new();
    private static readonly Dictionary<string, float> BoxHeights = new();
    private int _owner;
    private int _counter;

    /// <summary>Layout bottom (page budget check).</summary>
    public float Bottom => _f.Y;

    /// <summary>Current row/box width (inner width inside boxes, leftovers inside columns).</summary>
    public float Width => _f.Horizontal ? _f.Width - (_f.RowX - _f.X) : _f.Width;

    /// <summary>Starts a frame at <paramref name="area"/> for the given owner.</summary>
    public void Begin(Rect area, int owner = 0)
    {
        _frames.Clear();
        _owner = owner;
        _counter = 0;
        _f = new Frame { X = area.x, Y = area.y, Width = area.width };
    }

    /// <summary>Closes open rows.</summary>
    public void End()
    {
        if (_f.Horizontal) EndHorizontal();
    }

    private string NextKey() => _owner + ":" + _counter++;

    private Rect Next(float width, float height)
    {
        if (_f.Horizontal)
        {
            // A negative width takes what is left of the row, so the last control with width -1
            // fills the remaining space.
            float w = width < 0 ? _f.Width - (_f.RowX - _f.X) : width;
            var r = new Rect(_f.RowX, _f.Y, w, height);
            // Pad is added after every control, so a row of n controls uses n-1 gaps plus one
            // trailing gap.
            _f.RowX += w + Pad;
            _f.RowHeight = Math.Max(_f.RowHeight, height);
            return r;
        }
        var rv = new Rect(_f.X, _f.Y, width < 0 ? _f.Width : width, height);
        _f.Y += height + Pad;
        return rv;
    }

    /// <summary>Vertical space.</summary>
    public void Space(float height = 8f)
    {
        // Inside a row the space is horizontal, since Y stays fixed until EndHorizontal.
        if (_f.Horizontal) _f.RowX += height;
        else _f.Y += height;
    }

    /// <summary>Side-by-side controls; leftover width goes to the last one.</summary>
    public void BeginHorizontal()
    {
        _frames.Push(_f);
        // A row keeps the enclosing X and width; RowX advances per control and RowHeight tracks
        // the tallest one, added to Y when the row ends.
        _f.Horizontal = true;
        _f.RowX = _f.X;
        _f.RowHeight = 0;
    }

    /// <summary>Ends the current horizontal row.</summary>
    public void EndHorizontal()
    {
        float h = _f.RowHeight;
        // Restores the frame saved by BeginHorizontal, so Y resumes below the row at the outer
        // frame's position.
        _f = _frames.Pop();
        _f.Y += h + Pad;
    }

    /// <summary>Vertical column; a negative width takes the leftover.</summary>
    public void BeginColumn(float width = -1f)
    {
        // Same leftover rule as Next: a column with width -1 in a 300-wide row already at RowX 120
        // gets 180.
        float w = width < 0 ? _f.Width - (_f.RowX - _f.X) : width;
        _frames.Push(_f);
        // The column's start Y is kept separately so EndColumn can measure the height it used and
        // feed it into the row's height.
        _columnTops.Push(_f.Y);
        _f = new Frame { X = _f.RowX, Y = _f.Y, Width = w };
    }

    /// <summary>Ends a column and returns to the horizontal row.</summary>
    public void EndColumn()
    {
        // Column height is measured as Y travelled, which already includes the trailing Pad of its
        // last control.
        float h = _f.Y - _columnTops.Pop();
        float w = _f.Width;
        _f = _frames.Pop();
        _f.RowX += w + Pad;
        _f.RowHeight = Math.Max(_f.RowHeight, h);
    }

    /// <summary>Group frame sized to its content; the height of the last pass is reused,
    /// and the single backdrop is drawn before the content (controls on top, no stacking).</summary>
    public void BeginBox()
    {
        // Box keys come from a per-frame counter, so a box keeps its remembered height only while
        // the same controls come before it in the same order each pass.
        string key = NextKey();
        float saved = BoxHeights.TryGetValue(key, out var h) ? h : 0f;
        float pad = EvrivikGui.Themed ? 10f : 6f;
        float margin = EvrivikGui.Themed ? 8f : 4f;
        // The first pass has no stored height and draws no backdrop; the box shows from the next
        // pass with the height measured now.
        if (saved > 0f)
        {
            if (EvrivikGui.Themed) EvrivikGui.DrawSection(new Rect(_f.X, _f.Y, _f.Width, saved));
            else GUI.Box(new Rect(_f.X, _f.Y, _f.Width, saved), "");
        }
        _frames.Push(_f);
        _f.X += pad;
        _f.Width -= pad * 2f;
        _f.Y += margin;
        // The stored start is the Y before the top margin, so the measured height covers the
        // margin too.
        _boxKeys.Push((key, _f.Y - margin));
    }

    /// <summary>Ends the current box and remembers its measured height.</summary>
    public void EndBox()
    {
        var (key, startY) = _boxKeys.Pop();
        // Themed boxes get 4 extra pixels of bottom padding before the stored height is measured.
        float bottom = _f.Y + (EvrivikGui.Themed ? 4f : 0f);
        _f = _frames.Pop();
        // Example: start 100, content ending at Y 150, themed: bottom 154, stored height 56, outer
        // Y continues at 160.
        BoxHeights[key] = bottom - startY + 2f;
        _f.Y = bottom + 2f + Pad;
    }

    /// <summary>Label row (clamped to multi-line content height).</summary>
    public void Label(string text, float width = -1f)
    {
        // Only text containing a newline is measured; single-line labels take the fixed row height
        // and long ones are not wrapped or grown.
        GUI.Label(Next(width, text.Contains("\n") ? EvrivikGui.TextHeight(text) : EvrivikGui.Row), text, EvrivikGui.Label);
    }

    /// <summary>Section header (readable in light and dark), with an optional grey hint below.</summary>
    public void Header(string text, string hint = null)
    {
        GUI.Label(Next(-1, 28), "<size=17><b>" + text + "</b></size>", EvrivikGui.Label);
        if (hint != null) Label($"<color=#{(EvrivikGui.Themed ? "AEB8C8" : "999999")}>{hint}</color>");
    }

    private bool Clicked(Rect rect)
    {
        // Disabled controls never report a click and leave the event unconsumed.
        if (!GUI.enabled) return false;
        var e = Event.current;
        if (e == null || e.type != EventType.MouseDown || !EvrivikGui.Contains(rect, e.mousePosition)) return false;
        EvrivikGui.NoteClick(_owner, e.mousePosition);
        EvrivikGui.Use(e);
        return true;
    }

    /// <summary>Reserves a raw area of the given size and returns its rectangle.</summary>
    public Rect Area(float width, float height) => Next(width, height);

    /// <summary>Mouse click inside <paramref name="rect"/>; local mouse position and
    /// button are filled. Drag handling is done by the caller through raw events.</summary>
    public bool AreaClick(Rect rect, out Vector2 local, out int button)
    {
        local = Vector2.zero;
        button = -1;
        var e = Event.current;
        if (!GUI.enabled || e == null || e.type != EventType.MouseDown || !EvrivikGui.Contains(rect, e.mousePosition)) return false;
        local = new Vector2(e.mousePosition.x - rect.x, e.mousePosition.y - rect.y);
        // If reading the mouse button throws, the click is treated as the left button.
        try { button = e.button; } catch (Exception) { button = 0; }
        EvrivikGui.NoteClick(_owner, e.mousePosition);
        EvrivikGui.Use(e);
        return true;
    }

    /// <summary>Button with the skin's push rendering.</summary>
    public bool Button(string text, float width = -1f, float height = 0f)
    {
        if (height <= 0f) height = EvrivikGui.Row;
        var r = Next(width, height);
        bool clicked = Clicked(r);
        EvrivikGui.DrawButton(r, text, false);
        return clicked;
    }

    /// <summary>Checkbox: click to toggle, returns the new value.</summary>
    public bool Toggle(bool value, string text, float width = -1f)
    {
        var r = Next(width, EvrivikGui.Row);
        if (Clicked(r)) value = !value;
        EvrivikGui.DrawCheck(r, text, value);
        return value;
    }

    /// <summary>Button that stays lit while its state is on (active-state rendering).</summary>
    public bool ToggleButton(bool value, string text, float width = -1f, float height = 0f)
    {
        if (height <= 0f) height = EvrivikGui.Row;
        var r = Next(width, height);
        if (Clicked(r)) value = !value;
        EvrivikGui.DrawButton(r, text, value);
        return value;
    }

    /// <summary>Tab selector / segmented control; returns the newly selected index.</summary>
    public int Toolbar(int selected, string[] labels, float width = -1f, float height = 0f)
    {
        if (height <= 0f) height = EvrivikGui.Row;
        // Gaps between tabs come off the width first: 3 labels in 300 pixels with Pad 4 give
        // 292/3, about 97.3 each.
        float avail = (width < 0 ? Width : width) - Pad * (labels.Length - 1);
        float each = avail / labels.Length;
        bool inline = _f.Horizontal;
        // When not already in a row the toolbar opens its own, so it lays out side by side and
        // then moves Y down by one row.
        if (!inline) BeginHorizontal();
        int now = selected;
        for (int i = 0; i < labels.Length; i++)
        {
            var r = Next(each, height);
            // The highlight uses the index picked this pass, so a clicked tab lights up in the
            // same frame.
            if (Clicked(r)) now = i;
            EvrivikGui.DrawButton(r, labels[i], i == now);
        }
        if (!inline) EndHorizontal();
        return now;
    }

    /// <summary>Horizontal slider (grab drawn by the mod); drag works anywhere on the track.</summary>
    public float Slider(float value, float min, float max, float width = -1f)
    {
        string key = NextKey();
        var r = Next(width, EvrivikGui.Row);
        var track = new Rect(r.x, r.y + r.height / 2f - 3f, r.width, 6);
        // When max is not above min the grab stays at the left and t is 0, so there is no division
        // by zero.
        float t = max > min ? Mathf.Clamp01((value - min) / (max - min)) : 0f;
        // The grab is 12 pixels wide, so its travel is the track width minus 12 to keep it inside
        // the track.
        var grab = new Rect(track.x + t * (track.width - 12f), r.y + 2f, 12, r.height - 4);
        // Track rendering.
        if (EvrivikGui.Themed)
        {
            EvrivikGui.DrawField(track, false);
            EvrivikGui.DrawButton(grab, "", _activeSlider == key);
        }
        else
        {
            GUI.Box(track, "");
            GUI.Box(grab, "");
        }
        var e = Event.current;
        if (e.type == EventType.MouseDown && EvrivikGui.Contains(r, e.mousePosition))
        {
            _activeSlider = key;
            EvrivikGui.Use(e);
        }
        else if (e.type == EventType.MouseUp && _activeSlider == key)
        {
            _activeSlider = null;
            EvrivikGui.Use(e);
        }
        // EventType.Used covers the MouseDown this method has just consumed, so the value jumps to
        // the click point on the first press.
        if (_activeSlider == key && (e.type == EventType.MouseDrag || e.type == EventType.MouseDown || e.type == EventType.Used))
        {
            // The divisor is at least 1 so a zero-width track does not divide by zero.
            float f = Mathf.Clamp01((e.mousePosition.x - track.x) / Math.Max(1f, track.width));
            value = min + f * (max - min);
        }
        return value;
    }

    /// <summary>Text field: click to focus, type, backspace. The only one active at a time, so
    /// the shortcuts never fire while typing.</summary>
    public string TextField(string value, int maxLength, float width = -1f)
    {
        string key = NextKey();
        var r = Next(width, EvrivikGui.Row);
        bool focused = _focusedField == key;
        var e = Event.current;
        if (e.type == EventType.MouseDown)
        {
            if (EvrivikGui.Contains(r, e.mousePosition))
            {
                _focusedField = key;
                focused = true;
                EvrivikGui.Use(e);
            }
            else if (focused)
            {
                _focusedField = null;
                focused = false;
            }
        }
        value = value ?? "";
        if (focused && e.type == EventType.KeyDown)
        {
            if (e.keyCode == KeyCode.Backspace)
            {
                // Backspace removes only the last character; there is no caret position inside the
                // text.
                if (value.Length > 0) value = value[..^1];
                EvrivikGui.Use(e);
            }
            else if (e.keyCode == KeyCode.Return || e.keyCode == KeyCode.KeypadEnter || e.keyCode == KeyCode.Escape)
            {
                _focusedField = null;
                EvrivikGui.Use(e);
            }
            else if (e.character != '\0' && !char.IsControl(e.character))
            {
                // Characters beyond maxLength are dropped but still consumed, so they do not reach
                // other handlers.
                if (value.Length < maxLength) value += e.character;
                EvrivikGui.Use(e);
            }
        }
        // Focus cue: field drawn in its focused state, with a blinking caret.
        bool caret = focused && Time.realtimeSinceStartup % 1f < 0.5f;
        if (EvrivikGui.Themed) EvrivikGui.DrawField(r, focused);
        else GUI.Box(r, "");
        GUI.Label(new Rect(r.x + 6, r.y, r.width - 12, r.height), value + (caret ? "|" : ""), EvrivikGui.Label);
        return value;
    }

    /// <summary>True while a text field holds focus (shortcuts must stand down).</summary>
    public static bool IsTyping => _focusedField != null;

    /// <summary>Vertical scroll area of a fixed height; content clips to it.</summary>
    public void BeginScroll(float height, string id = null)
    {
        string key = id ?? NextKey();
        var r = Next(-1f, height);
        float scroll = ScrollOffsets.TryGetValue(key, out var s) ? s : 0f;
        float content = ContentHeights.TryGetValue(key, out var c) ? c : 0f;
        var e = Event.current;
        if (e.type == EventType.ScrollWheel && EvrivikGui.Contains(r, e.mousePosition))
        {
            scroll += e.delta.y * 20f;
            EvrivikGui.Use(e);
        }
        // The offset is clamped on every pass, so shrinking content or a smaller height pulls it
        // back into range.
        scroll = Mathf.Clamp(scroll, 0, Math.Max(0f, content - height));
        ScrollOffsets[key] = scroll;
        // Vertical scrollbar thumb; the mouse wheel scrolls the area.
        if (content > height)
        {
            // Thumb size is proportional to the visible fraction, at least 20 pixels: height 200
            // and content 800 give 50.
            float barH = Math.Max(20, height * height / content);
            float barY = r.y + (height - barH) * (scroll / (content - height));
            GUI.Box(new Rect(r.x + r.width - 6, barY, 6, barH), "", EvrivikGui.ScrollThumb);
        }
        GUI.BeginGroup(new Rect(r.x, r.y, r.width - 8, height));
        _frames.Push(_f);
        _scrollKeys.Push((key, height));
        // Content starts at -scroll inside the group, so group-local coordinates stay relative to
        // the visible top.
        _f = new Frame { X = 0, Y = -scroll, Width = r.width - 8 };
    }

    /// <summary>Ends the current scroll area and measures its content.</summary>
    public void EndScroll()
    {
        string key = _scrollKeys.Pop().key;
        ScrollOffsets.TryGetValue(key, out float scroll);
        // Adding the offset back turns the final Y into the full content height, independent of
        // the current scroll position.
        ContentHeights[key] = _f.Y + scroll;
        GUI.EndGroup();
        _f = _frames.Pop();
    }

    private static string _activeSlider;
    private static string _focusedField;

    private struct Frame
    {
        public float X;
        public float Y;
        public float Width;
        public bool Horizontal;
        public float RowX;
        public float RowHeight;
    }
}
