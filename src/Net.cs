/*
 * Clients ask the server for an eat with a named message, and the server answers with a Start
 * message to the other clients. OnRequest first checks that the sender controls the eating player.
 * Approve then validates both players and the corpse, sends Start to every connected client except
 * itself, and begins the session locally. OnStart accepts Start only from the server. Every
 * payload is two bytes holding player indices into StartOfRound.allPlayerScripts. Register must
 * have run on a peer before its handlers can receive anything.
 */
using System;
using GameNetcodeStuff;
using Unity.Collections;
using Unity.Netcode;

namespace LethalCannibal;

/// <summary>
/// Clients ask the server to eat through a named message; the server checks
/// the request and tells every client to start the eat.
/// </summary>
internal static class Net
{
    /// <summary>
    /// Handlers are matched by name, so these strings must be identical on every peer running the
    /// plugin.
    /// </summary>
    private const string RequestMsg = "LethalCannibal.Request";
    private const string StartMsg = "LethalCannibal.Start";

    internal static void Register()
    {
        try
        {
            NetworkManager nm = NetworkManager.Singleton;
            if (nm == null || nm.CustomMessagingManager == null) return;
            nm.CustomMessagingManager.RegisterNamedMessageHandler(RequestMsg, OnRequest);
            nm.CustomMessagingManager.RegisterNamedMessageHandler(StartMsg, OnStart);
        }
        catch (Exception e) { Plugin.Log.LogError($"Network setup failed: {e}"); }
    }

    private static void Send(string msg, ulong client, int eater, int victim)
    {
        // The buffer holds just the two index bytes, and the using declaration disposes it when
        // Send returns.
        using var w = new FastBufferWriter(2, Allocator.Temp);
        w.WriteByteSafe((byte)eater);
        w.WriteByteSafe((byte)victim);
        // ReliableSequenced delivers messages in order and resends lost ones.
        NetworkManager.Singleton.CustomMessagingManager.SendNamedMessage(msg, client, w, NetworkDelivery.ReliableSequenced);
    }

    private static void Read(FastBufferReader r, out int eater, out int victim)
    {
        // Bytes are read in the same order Send writes them: eater first, then victim.
        r.ReadByteSafe(out byte e);
        r.ReadByteSafe(out byte v);
        eater = e;
        victim = v;
    }

    internal static void RequestEat(int eater, int victim)
    {
        NetworkManager nm = NetworkManager.Singleton;
        // A negative index is the -1 that IndexOf or FindVictim return when nothing was found, so
        // no request is made.
        if (nm == null || eater < 0 || victim < 0) return;
        try
        {
            // A host is the server, so it approves its own request directly with no message round
            // trip.
            if (nm.IsServer) Approve(eater, victim);
            else Send(RequestMsg, NetworkManager.ServerClientId, eater, victim);
        }
        catch (Exception e) { Plugin.Log.LogError($"Eat request failed: {e}"); }
    }

    /// <summary>Server side: accepts a request only from the client that
    /// controls the eating player.</summary>
    private static void OnRequest(ulong sender, FastBufferReader reader)
    {
        NetworkManager nm = NetworkManager.Singleton;
        if (nm == null || !nm.IsServer) return;
        Read(reader, out int eater, out int victim);

        PlayerControllerB player = Game.PlayerAt(eater);
        // The sender must be the client controlling the eater, so one client cannot make another
        // player eat.
        if (player == null || player.actualClientId != sender) return;
        Approve(eater, victim);
    }

    private static void Approve(int eater, int victim)
    {
        PlayerControllerB player = Game.PlayerAt(eater);
        PlayerControllerB corpse = Game.PlayerAt(victim);
        if (player == null || corpse == null || player == corpse) return;
        if (player.isPlayerDead || !player.isPlayerControlled) return;
        // The corpse is checked again because it may have been eaten after the client's check, and
        // an eater already in a session is refused.
        if (!Game.IsEdible(corpse.deadBody) || EatSession.Active.ContainsKey(eater)) return;

        NetworkManager nm = NetworkManager.Singleton;
        // The eater's own client receives Start too; the server skips itself because it begins the
        // session just below.
        foreach (ulong client in nm.ConnectedClientsIds)
            if (client != nm.LocalClientId) Send(StartMsg, client, eater, victim);

        EatSession.Begin(eater, victim);
    }

    private static void OnStart(ulong sender, FastBufferReader reader)
    {
        // Only the server sends Start; one from a client would skip Approve's checks.
        if (sender != NetworkManager.ServerClientId) return;
        // Clients apply the indices as received, without repeating Approve's checks.
        Read(reader, out int eater, out int victim);
        EatSession.Begin(eater, victim);
    }
}
