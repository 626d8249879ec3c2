/*
 * BepInEx entry point that attaches the Hooks methods to game methods through Harmony. It also
 * holds the tuning constants and builds the eating sound from an embedded resource on first use.
 * Game gathers every lookup over StartOfRound.allPlayerScripts: converting between players and
 * indices, deciding whether a body is edible, averaging a corpse position and picking the nearest
 * corpse. The indices Game returns are the values Net sends between peers.
 */
using System;
using System.IO;
using System.Reflection;
using BepInEx;
using BepInEx.Logging;
using GameNetcodeStuff;
using HarmonyLib;
using UnityEngine;

namespace LethalCannibal;

[BepInPlugin(Guid, Name, Version)]
public class Plugin : BaseUnityPlugin
{
    public const string Guid = "com.lethalcanni.cannibal";
    public const string Name = "LethalCannibal";
    public const string Version = "1.0.0";

    internal const float EatDuration = 4f;   // seconds spent eating
    /// <summary>
    /// FindVictim starts its best distance at this value, so corpses farther than 3.2 units are
    /// never chosen.
    /// </summary>
    internal const float EatRange = 3.2f;    // reach of the check
    internal const int FullHealth = 100;
    /// <summary>
    /// HoverTip uses this exact text both to append the hint and to find and strip it, so both uses
    /// stay consistent.
    /// </summary>
    internal const string TipLine = "Eat body : [F]";

    internal static ManualLogSource Log;
    private static AudioClip eatClip;

    private void Awake()
    {
        Log = Logger;
        // The Harmony instance id is the plugin Guid.
        var harmony = new Harmony(Guid);
        var pc = typeof(PlayerControllerB);

        // Registered on every world join, hosting or joining.
        Patch(harmony, typeof(StartOfRound), "Start", null, nameof(Hooks.RegisterNetwork));
        // Both patches run the same postfix. Register returns early while NetworkManager or its
        // messaging manager is missing, so a later call can still register the handlers.
        Patch(harmony, pc, "ConnectClientToPlayerObject", null, nameof(Hooks.RegisterNetwork));

        // The Update postfix stores hoverVictim, which the hover-tip postfix reads afterwards.
        Patch(harmony, pc, "Update", null, nameof(Hooks.PlayerUpdate));
        Patch(harmony, pc, "SetHoverTipAndCurrentInteractTrigger", null, nameof(Hooks.HoverTip));

        // These inputs are skipped while the local player is eating.
        foreach (var input in new[] {
            "Jump_performed", "Crouch_performed", "Interact_performed",
            "ActivateItem_performed", "Discard_performed", "ScrollMouse_performed",
            "ItemSecondaryUse_performed", "ItemTertiaryUse_performed",
            "InspectItem_performed", "QEItemInteract_performed",
            "Emote1_performed", "Emote2_performed" })
        {
            // A prefix that returns false skips the original method, so each listed input does
            // nothing while the local player eats. Other player instances pass through unchanged.
            Patch(harmony, pc, input, nameof(Hooks.BlockWhileEating), null);
        }

        Log.LogInfo($"{Name} {Version} loaded.");
    }

    /// <summary>
    /// Failures are only logged, so a missing or unpatchable method skips that patch and leaves the
    /// others in place.
    /// </summary>
    private static void Patch(Harmony harmony, Type type, string method, string prefix, string postfix)
    {
        try
        {
            MethodInfo original = AccessTools.Method(type, method);
            // AccessTools.Method returns null when no method of that name exists.
            if (original == null) { Log.LogWarning($"Game method not found, skipped: {type.Name}.{method}"); return; }
            harmony.Patch(original,
                prefix == null ? null : new HarmonyMethod(typeof(Hooks), prefix),
                postfix == null ? null : new HarmonyMethod(typeof(Hooks), postfix));
        }
        catch (Exception e) { Log.LogError($"Could not patch {type.Name}.{method}: {e}"); }
    }

    /// <summary>PCM audio embedded in the dll.</summary>
    internal static AudioClip EatClip
    {
        get
        {
            // The clip is cached after the first successful build. If loading fails, eatClip stays
            // null and the next access tries again.
            if (eatClip != null) return eatClip;
            try
            {
                using Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream("LethalCannibal.eat.pcm");
                using var ms = new MemoryStream();
                // If the resource is missing, s is null and CopyTo throws; the catch logs it and
                // the getter returns null.
                s.CopyTo(ms);
                byte[] raw = ms.ToArray();
                // The data is read as 16-bit little-endian samples, two bytes each; integer
                // division drops an odd trailing byte.
                var data = new float[raw.Length / 2];
                for (int i = 0; i < data.Length; i++)
                    data[i] = (short)(raw[i * 2] | (raw[i * 2 + 1] << 8)) / 32768f;
                // Samples are interleaved stereo, so frames are half the sample count. For
                // example, 128000 bytes give 64000 samples, which is 32000 frames, or one second
                // at 32000 Hz.
                eatClip = AudioClip.Create("CannibalEat", data.Length / 2, 2, 32000, false);
                eatClip.SetData(data, 0);
                // HideAndDontSave keeps the clip out of the hierarchy and scene saving, and stops
                // unused-asset cleanup from unloading it.
                eatClip.hideFlags = HideFlags.HideAndDontSave;
            }
            catch (Exception e) { Log.LogError($"Could not load the eating sound: {e}"); }
            return eatClip;
        }
    }
}

/// <summary>All the game structure knowledge in one place.</summary>
internal static class Game
{
    /// <summary>
    /// This is null until GameNetworkManager exists, so comparisons with it in Hooks then fail.
    /// </summary>
    internal static PlayerControllerB LocalPlayer =>
        GameNetworkManager.Instance != null ? GameNetworkManager.Instance.localPlayerController : null;

    internal static PlayerControllerB PlayerAt(int index)
    {
        StartOfRound round = StartOfRound.Instance;
        if (round == null || round.allPlayerScripts == null) return null;
        // An out-of-range index yields null, which Approve rejects.
        if (index < 0 || index >= round.allPlayerScripts.Length) return null;
        return round.allPlayerScripts[index];
    }

    /// <summary>
    /// Linear search that returns -1 when the player or round is absent or the player is not in the
    /// array.
    /// </summary>
    internal static int IndexOf(PlayerControllerB player)
    {
        StartOfRound round = StartOfRound.Instance;
        if (round == null || round.allPlayerScripts == null || player == null) return -1;
        for (int i = 0; i < round.allPlayerScripts.Length; i++)
            if (round.allPlayerScripts[i] == player) return i;
        return -1;
    }

    /// <summary>A body is edible while it is active, not deactivated and not
    /// yet marked as eaten.</summary>
    internal static bool IsEdible(DeadBodyInfo body)
    {
        return body != null
            && body.gameObject.activeInHierarchy
            && !body.deactivated
            && body.GetComponent<EatenMarker>() == null;
    }

    /// <summary>Corpse position, bodyParts can contain null entries, so the
    /// average is over what is still present.</summary>
    internal static Vector3 CorpsePosition(DeadBodyInfo body)
    {
        Vector3 sum = Vector3.zero;
        int count = 0;
        Rigidbody[] parts = body.bodyParts;
        if (parts != null)
        {
            for (int i = 0; i < parts.Length; i++)
            {
                if (parts[i] == null) continue;
                sum += parts[i].transform.position;
                count++;
            }
        }
        // The position falls back to the body's own transform when bodyParts is missing or every
        // entry is null. For example, parts at (0,0,0) and (2,0,0) average to (1,0,0).
        return count > 0 ? sum / count : body.transform.position;
    }

    /// <summary>What the eater has to be free to do before the corpse
    /// check even starts.</summary>
    internal static bool CanStartEating(PlayerControllerB p)
    {
        if (p == null || p.isPlayerDead || !p.isPlayerControlled) return false;
        // Each of these flags means the player is already occupied by another interaction.
        if (p.inTerminalMenu || p.isTypingChat || p.inSpecialInteractAnimation || p.isClimbingLadder) return false;
        if (p.inAnimationWithEnemy != null || p.inVehicleAnimation) return false;
        if (p.quickMenuManager != null && p.quickMenuManager.isMenuOpen) return false;
        // A player already in a session cannot start another, which mirrors the check in Approve.
        return !EatSession.Active.ContainsKey(IndexOf(p));
    }

    /// <summary>The nearest corpse within reach; beyond close range it must
    /// also lie in the camera direction.</summary>
    internal static int FindVictim(PlayerControllerB me)
    {
        StartOfRound round = StartOfRound.Instance;
        if (round == null || round.allPlayerScripts == null || me == null) return -1;

        // Measuring from the camera makes distance and angle follow where the player looks;
        // without a camera, the body transform is used.
        Transform head = me.gameplayCamera != null ? me.gameplayCamera.transform : me.transform;
        Vector3 from = head.position;

        int best = -1;
        // Each accepted corpse lowers bestDist, so only a strictly closer corpse can replace it.
        float bestDist = Plugin.EatRange;
        for (int i = 0; i < round.allPlayerScripts.Length; i++)
        {
            PlayerControllerB other = round.allPlayerScripts[i];
            if (other == null || other == me) continue;
            if (!IsEdible(other.deadBody)) continue;

            Vector3 to = CorpsePosition(other.deadBody) - from;
            float dist = to.magnitude;
            if (dist > bestDist) continue;
            // Within 1.9 units any direction counts; beyond that, the corpse must be within 50
            // degrees of view. A corpse 2.5 units away at 60 degrees is skipped, while one 1.5
            // units away at 60 degrees is accepted.
            if (dist > 1.9f && Vector3.Angle(head.forward, to) > 50f) continue;

            best = i;
            bestDist = dist;
        }
        // The result is -1 when no corpse qualifies, which keeps the hint hidden and prevents a
        // request.
        return best;
    }
}
