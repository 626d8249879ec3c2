using GameNetcodeStuff;
using UnityEngine;

namespace LethalCannibal;

/// <summary>The patch methods that Plugin.Awake joins to the game's methods.</summary>
internal static class Hooks
{
    /// <summary>Re-registers on every world join, hosting included.</summary>
    public static void RegisterNetwork() => Net.Register();

    /// <summary>Cuts the local player's inputs off for the duration of the eat.</summary>
    public static bool BlockWhileEating(PlayerControllerB __instance)
    {
        // Only the local player is blocked; other players' controllers run as usual.
        return !(EatSession.LocalEating && __instance == Game.LocalPlayer);
    }

    private static float lastRequest = -10f;
    private static int hoverVictim = -1;

    /// <summary>Looks for an edible corpse for the hover hint and sends an eat
    /// request when F is pressed.</summary>
    public static void PlayerUpdate(PlayerControllerB __instance)
    {
        if (__instance != Game.LocalPlayer) return;

        // Cleared every frame so HoverTip never shows a stale target.
        hoverVictim = -1;
        if (EatSession.LocalEating || !Game.CanStartEating(__instance)) return;
        hoverVictim = Game.FindVictim(__instance);
        if (hoverVictim < 0) return;

        UnityEngine.InputSystem.Keyboard kb = UnityEngine.InputSystem.Keyboard.current;
        if (kb == null || !kb.fKey.wasPressedThisFrame) return;
        // Presses within 0.75 s of the last request are ignored. Starting at -10 lets the first
        // press through.
        if (Time.realtimeSinceStartup - lastRequest < 0.75f) return;

        lastRequest = Time.realtimeSinceStartup;
        Net.RequestEat(Game.IndexOf(__instance), hoverVictim);
    }

    /// <summary>Adds the eat hint as an extra line on the hover tip while an
    /// edible corpse is within reach, and removes it otherwise.</summary>
    public static void HoverTip(PlayerControllerB __instance)
    {
        if (__instance != Game.LocalPlayer || __instance.cursorTip == null) return;

        string text = __instance.cursorTip.text ?? "";
        int at = text.IndexOf(Plugin.TipLine, System.StringComparison.Ordinal);
        // The earlier hint and its separator are stripped first, so the line is never added twice
        // when the game leaves the text unchanged.
        if (at >= 0) text = text.Remove(at).TrimEnd('\n');

        if (hoverVictim >= 0 && !EatSession.LocalEating)
            text = text.Length > 0 ? text + "\n" + Plugin.TipLine : Plugin.TipLine;

        // Writes only when the text actually differs.
        if (text != __instance.cursorTip.text) __instance.cursorTip.text = text;
    }
}
