using System;
using UnityEngine;

namespace LanteFen;

/// <summary>
/// Sizes, styles and drawing of the windows' controls. The themed look uses textures made on first
/// use inside OnGUI; where they can't be made, the skin's plain box stands in.
/// </summary>
internal static class EvrivikGui
{
    /// <summary>Height of one control row.</summary>
    public const float Row = 24f;
    public const float TitleHeight = 30f;
    public const float Margin = 10f;
    private const float LineHeight = 18f;

    /// <summary>Window height that is not content: title bar and bottom margin.</summary>
    public const float Chrome = TitleHeight + Margin;

    private static bool? _themed;
    private static GUIStyle? _section, _button, _buttonOn, _field, _fieldOn, _thumb, _label;

    /// <summary>True once the themed textures exist; false where they can't be made.</summary>
    public static bool Themed => _themed ??= MakeTheme();

    public static GUIStyle Label => Themed ? _label! : GUI.skin.label;

    public static GUIStyle ScrollThumb => Themed ? _thumb! : GUI.skin.box;

    /// <summary>Owner and position of the last click a control took.</summary>
    public static (int Owner, Vector2 At) LastClick { get; private set; }

    public static float TextHeight(string text) => Math.Max(Row, (text.Split('\n').Length * LineHeight) + 6f);

    public static bool Contains(Rect rect, Vector2 point) => rect.Contains(point);

    public static void NoteClick(int owner, Vector2 at) => LastClick = (owner, at);

    /// <summary>Consumes the event; an IL2CPP build may lack Event.Use, and then the event stays.</summary>
    public static void Use(Event e)
    {
        try
        {
            e.Use();
        }
        catch (Exception)
        {
        }
    }

    public static void DrawSection(Rect rect) => Draw(rect, "", _section);

    /// <summary>Push button; an active one is lit (bold where there is no theme).</summary>
    public static void DrawButton(Rect rect, string text, bool active)
        => Draw(rect, active && !Themed ? "<b>" + text + "</b>" : text, active ? _buttonOn : _button);

    /// <summary>Check box on the left, text beside it.</summary>
    public static void DrawCheck(Rect rect, string text, bool on)
    {
        Draw(new Rect(rect.x, rect.y + (rect.height - 16f) / 2f, 16f, 16f), on ? "✓" : "", on ? _buttonOn : _field);
        GUI.Label(new Rect(rect.x + 20f, rect.y, rect.width - 20f, rect.height), text, Label);
    }

    public static void DrawField(Rect rect, bool focused) => Draw(rect, "", focused ? _fieldOn : _field);

    public static GUIStyle TextureStyle(Texture2D texture) => new() { normal = { background = texture } };

    public static void DrawTexture(Rect rect, GUIStyle style) => GUI.Box(rect, "", style);

    private static void Draw(Rect rect, string text, GUIStyle? themed) => GUI.Box(rect, text, Themed ? themed! : GUI.skin.box);

    private static bool MakeTheme()
    {
        try
        {
            _section = Solid(new Color(0.11f, 0.13f, 0.17f, 0.96f));
            _button = Solid(new Color(0.22f, 0.26f, 0.33f));
            _buttonOn = Solid(new Color(0.25f, 0.45f, 0.75f));
            _field = Solid(new Color(0.07f, 0.08f, 0.1f));
            _fieldOn = Solid(new Color(0.1f, 0.14f, 0.2f));
            _thumb = Solid(new Color(0.55f, 0.6f, 0.7f));
            _label = new GUIStyle { richText = true, alignment = TextAnchor.MiddleLeft, normal = { textColor = new Color(0.92f, 0.94f, 0.97f) } };
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    private static GUIStyle Solid(Color color)
    {
        var texture = new Texture2D(1, 1);
        texture.SetPixel(0, 0, color);
        texture.Apply();
        var style = TextureStyle(texture);
        style.richText = true;
        style.alignment = TextAnchor.MiddleCenter;
        style.normal.textColor = Color.white;
        return style;
    }
}
