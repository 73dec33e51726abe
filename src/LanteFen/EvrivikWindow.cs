using System;
using UnityEngine;

namespace LanteFen;

/// <summary>
/// A mod window: frame and title, then its content laid out by an EvrivikLayout.
/// </summary>
internal class EvrivikWindow
{
    private readonly int _id;
    private readonly Func<string> _title;
    private readonly Action<EvrivikLayout> _draw;
    private readonly EvrivikLayout _layout = new();

    public EvrivikWindow(int id, Rect rect, Func<string> title, Action<EvrivikLayout> draw)
    {
        _id = id;
        Rect = rect;
        _title = title;
        _draw = draw;
    }

    public Rect Rect { get; }

    public void OnGUI()
    {
        EvrivikGui.DrawSection(Rect);
        GUI.Label(new Rect(Rect.x + EvrivikGui.Margin, Rect.y, Rect.width - EvrivikGui.Margin * 2f, EvrivikGui.TitleHeight),
            "<b>" + _title() + "</b>", EvrivikGui.Label);
        // The content area is what the chrome leaves: below the title bar, inside the margins.
        _layout.Begin(new Rect(Rect.x + EvrivikGui.Margin, Rect.y + EvrivikGui.TitleHeight,
            Rect.width - EvrivikGui.Margin * 2f, Rect.height - EvrivikGui.Chrome), _id);
        _draw(_layout);
        _layout.End();
    }
}
