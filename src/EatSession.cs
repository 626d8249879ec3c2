using System.Collections.Generic;
using GameNetcodeStuff;
using UnityEngine;

namespace LethalCannibal;

/// <summary>
/// One player's eat, from the server's approval until the eater is healed. It lives on the
/// eater's object, so the engine's frames count its time.
/// </summary>
internal class EatSession : MonoBehaviour
{
    /// <summary>The running sessions, keyed by the eater's player index.</summary>
    internal static readonly Dictionary<int, EatSession> Active = new Dictionary<int, EatSession>();

    /// <summary>True while the local player is eating.</summary>
    internal static bool LocalEating => Active.ContainsKey(Game.IndexOf(Game.LocalPlayer));

    private int eater;
    private float elapsed;

    /// <summary>Runs on the server and on every client once the server approved.</summary>
    internal static void Begin(int eater, int victim)
    {
        PlayerControllerB player = Game.PlayerAt(eater);
        PlayerControllerB corpse = Game.PlayerAt(victim);
        if (player == null || corpse == null || corpse.deadBody == null || Active.ContainsKey(eater)) return;

        // Marked at once, so the hint, new requests and the server's recheck reject the body.
        corpse.deadBody.gameObject.AddComponent<EatenMarker>();
        AudioSource.PlayClipAtPoint(Plugin.EatClip, Game.CorpsePosition(corpse.deadBody));

        EatSession session = player.gameObject.AddComponent<EatSession>();
        session.eater = eater;
        Active[eater] = session;
    }

    private void Update()
    {
        // Counted in game time, a frame at a time.
        elapsed += Time.deltaTime;
        if (elapsed < Plugin.EatDuration) return;

        GetComponent<PlayerControllerB>().health = Plugin.FullHealth;
        // Leaving Active gives the inputs back and lets a new eat start.
        Active.Remove(eater);
        Destroy(this);
    }
}
