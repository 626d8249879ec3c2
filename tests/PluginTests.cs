using System.Linq;
using GameNetcodeStuff;
using Unity.Netcode;
using UnityEngine;
using Xunit;

namespace LethalCannibal.Tests;

/// <summary>
/// Each job through Plugin.Awake's patches and the stand-in game's frames. One class, so one
/// collection: the engine's objects, the network manager and the sessions are static.
/// </summary>
public class PluginTests
{
    private const string Request = "LethalCannibal.Request", Start = "LethalCannibal.Start";

    private static CustomMessagingManager Messages => NetworkManager.Singleton.CustomMessagingManager;

    [Fact]
    public void WorldJoin_RegistersBothMessages()
    {
        PlayerControllerB me = World.Round(true)[0];
        // A host's join and a client's, each on a network manager with no handlers yet; there is
        // no player 9, so the handlers return at once.
        NetworkManager.Singleton = new NetworkManager { IsServer = true };
        StartOfRound.Instance.gameObject.SendMessage("Start");
        Assert.True(Messages.Receive(Request, 0, 9, 9) && Messages.Receive(Start, 0, 9, 9));

        NetworkManager.Singleton = new NetworkManager();
        me.gameObject.SendMessage("ConnectClientToPlayerObject");
        Assert.True(Messages.Receive(Request, 0, 9, 9) && Messages.Receive(Start, 0, 9, 9));
    }

    [Fact]
    public void Hint_IsAddedOnceWithinReach_AndGoneOtherwise()
    {
        PlayerControllerB[] p = World.Round(true, new Vector3(0f, 0f, 2f));
        p[0].cursorTip.text = "Grab : [E]";
        World.Frame(p[0]);
        World.Frame(p[0]);
        Assert.Equal("Grab : [E]\nEat body : [F]", p[0].cursorTip.text);

        p[0].inTerminalMenu = true;
        World.Frame(p[0]);
        Assert.Equal("Grab : [E]", p[0].cursorTip.text);

        p[0].inTerminalMenu = false;
        p[1].deadBody.transform.position = new Vector3(0f, 0f, 3.3f);
        World.Frame(p[0]);
        Assert.Equal("Grab : [E]", p[0].cursorTip.text);
    }

    [Fact]
    public void Victim_IsTheNearest_BeyondCloseRangeOnlyWithin50DegreesOfTheCamera()
    {
        // Body 2 lies 3 units ahead; body 1 is nearer, at 2.5 units 60 degrees off the camera.
        PlayerControllerB[] p = World.Round(false, new Vector3(2.165f, 0f, 1.25f), new Vector3(0f, 0f, 3f));
        int Victim()
        {
            World.Frame(p[0], pressF: true);
            return Messages.Sent.Last().bytes[1];
        }
        Assert.Equal(2, Victim());
        p[1].deadBody.transform.position = new Vector3(1.607f, 0f, 1.915f);   // 40 degrees
        Assert.Equal(1, Victim());
        p[1].deadBody.transform.position = new Vector3(0f, 0f, -1.8f);   // close range, behind
        Assert.Equal(1, Victim());
        p[1].deadBody.transform.position = new Vector3(0f, 0f, -2f);
        Assert.Equal(2, Victim());
    }

    [Fact]
    public void ClientF_SendsEaterThenVictimToTheServer_NotAgainWithin075Seconds()
    {
        PlayerControllerB me = World.Round(false, new Vector3(0f, 0f, 2f))[0];
        World.Frame(me, pressF: true);
        World.Frame(me, 0.5f, pressF: true);
        var sent = Assert.Single(Messages.Sent);
        Assert.Equal((Request, NetworkManager.ServerClientId), (sent.name, sent.client));
        Assert.Equal(new byte[] { 0, 1 }, sent.bytes);
        Assert.Empty(EatSession.Active);
    }

    [Fact]
    public void HostF_BeginsTheEatEverywhere_AndHealsAfterFourSeconds()
    {
        PlayerControllerB[] p = World.Round(true, new Vector3(0f, 0f, 2f));
        // The sound plays at the mean of the body parts still there.
        Rigidbody Part(float z)
        {
            Rigidbody part = new GameObject().AddComponent<Rigidbody>();
            part.transform.position = new Vector3(0f, 0f, z);
            return part;
        }
        p[1].deadBody.bodyParts = new[] { Part(1f), null, Part(2f) };
        World.Frame(p[0]);
        World.Frame(p[0], pressF: true);

        var sent = Assert.Single(Messages.Sent);
        Assert.Equal((Start, 1UL), (sent.name, sent.client));
        Assert.True(EatSession.Active.ContainsKey(0));
        Assert.False(Game.IsEdible(p[1].deadBody));
        Assert.Equal("", p[0].cursorTip.text);
        Assert.Equal(1.5f, AudioSource.LastPoint.z);
        AudioClip clip = AudioSource.LastClip;
        Assert.Equal((32000, 2, 32000), (clip.samples, clip.channels, clip.frequency));

        for (int i = 0; i < 3; i++) World.Frame(p[0]);
        Assert.Equal((20, 0), (p[0].health, World.Inputs(p[0])));
        World.Frame(p[0]);
        Assert.Equal(100, p[0].health);
        Assert.Empty(EatSession.Active);
        Assert.Equal(12, World.Inputs(p[0]));
    }

    [Fact]
    public void Server_AcceptsOnlyTheEatersClient_AndRechecksTheBody()
    {
        // Player 1 is another client's, alive; player 2 lies dead.
        PlayerControllerB[] p = World.Round(true, null, new Vector3(0f, 0f, 2f));
        Messages.Receive(Request, 99, 1, 2);
        // A Start sent by a client is ignored, as it would skip those checks.
        Messages.Receive(Start, p[1].actualClientId, 1, 2);
        p[2].deadBody.deactivated = true;
        Messages.Receive(Request, p[1].actualClientId, 1, 2);
        Assert.Empty(EatSession.Active);

        p[2].deadBody.deactivated = false;
        Messages.Receive(Request, p[1].actualClientId, 1, 2);
        Assert.True(EatSession.Active.ContainsKey(1));
    }

    [Fact]
    public void ClientStart_BeginsTheEat_AndDropsOnlyTheLocalPlayersInputs()
    {
        PlayerControllerB[] p = World.Round(false, new Vector3(0f, 0f, 2f), null);
        Messages.Receive(Start, 0, 0, 1);
        Assert.True(EatSession.Active.ContainsKey(0));
        Assert.False(Game.IsEdible(p[1].deadBody));
        Assert.Equal(0, World.Inputs(p[0]));
        Assert.Equal(12, World.Inputs(p[2]));
    }
}
