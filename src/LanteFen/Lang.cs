using UnityEngine;

namespace LanteFen;

/// <summary>
/// Texts in French when the game runs in French, in English otherwise.
/// </summary>
internal static class Lang
{
    public static bool IsFrench => Application.systemLanguage == SystemLanguage.French;

    public static string Pick(string fr, string en) => IsFrench ? fr : en;
}
