using System.Reflection;
using GameNetcodeStuff;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.InputSystem;

namespace LethalCannibal.Tests;

/// <summary>
/// Plays the host's part for the tests: the loader, the network, the round and its frames.
/// </summary>
internal static class World
{
    // Loaded once for the whole run, as the loader does: a second Awake would patch every
    // method twice.
    static World() => new GameObject().AddComponent<Plugin>();

    /// <summary>Joins a new round with player 0 as the local one, alive at the origin facing +z;
    /// then a player for each entry: dead with its body at that point, or alive where it is null.</summary>
    internal static PlayerControllerB[] Round(bool host, params Vector3?[] others)
    {
        var network = new NetworkManager { IsServer = host, LocalClientId = host ? 0UL : 1UL };
        network.ConnectedClientsIds.AddRange(new ulong[] { 0, 1 });
        NetworkManager.Singleton = network;
        EatSession.Active.Clear();
        // Past the pause after an earlier test's F.
        Time.realtimeSinceStartup += 10f;

        var players = new PlayerControllerB[others.Length + 1];
        for (int i = 0; i < players.Length; i++)
        {
            Vector3? body = i == 0 ? null : others[i - 1];
            PlayerControllerB p = players[i] = new GameObject().AddComponent<PlayerControllerB>();
            p.actualClientId = i == 0 ? network.LocalClientId : 10UL + (ulong)i;
            p.health = 20;
            p.cursorTip = new TipText { text = "" };
            p.isPlayerControlled = body == null;
            if (body == null) continue;
            p.isPlayerDead = true;
            p.deadBody = new GameObject().AddComponent<DeadBodyInfo>();
            p.deadBody.transform.position = body.Value;
        }
        StartOfRound.Instance = new GameObject().AddComponent<StartOfRound>();
        StartOfRound.Instance.allPlayerScripts = players;
        GameNetworkManager.Instance = new GameObject().AddComponent<GameNetworkManager>();
        GameNetworkManager.Instance.localPlayerController = players[0];
        StartOfRound.Instance.gameObject.SendMessage("Start");
        return players;
    }

    /// <summary>One frame of the given length on the player's object, with F held or not.</summary>
    internal static void Frame(PlayerControllerB p, float seconds = 1f, bool pressF = false)
    {
        Time.deltaTime = seconds;
        Time.realtimeSinceStartup += seconds;
        Keyboard.current.fKey.wasPressedThisFrame = pressF;
        p.gameObject.SendMessage("Update");
        p.gameObject.SendMessage("SetHoverTipAndCurrentInteractTrigger");
        Keyboard.current.fKey.wasPressedThisFrame = false;
    }

    /// <summary>Sends the twelve inputs to the player and counts those the game handled.</summary>
    internal static int Inputs(PlayerControllerB p)
    {
        int before = p.inputsHandled;
        foreach (MethodInfo m in typeof(PlayerControllerB).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic))
            if (m.Name.EndsWith("_performed")) p.gameObject.SendMessage(m.Name);
        return p.inputsHandled - before;
    }
}
