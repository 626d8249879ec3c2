// Plays the host's part for one eat: the loader loads the plug-in, a round with a dead teammate
// starts, and the frames run while the local player looks at the body, presses F and eats.
using System;
using GameNetcodeStuff;
using LethalCannibal;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.InputSystem;

// This machine hosts, with one other client connected.
var network = new NetworkManager { IsServer = true, LocalClientId = 0 };
network.ConnectedClientsIds.AddRange(new ulong[] { 0, 1 });
NetworkManager.Singleton = network;

// The loader adds the plug-in to a new object, so Plugin.Awake runs and patches the game.
new GameObject().AddComponent<Plugin>();

// The local player stands at the origin facing ahead; its teammate lies dead two units ahead.
PlayerControllerB me = new GameObject().AddComponent<PlayerControllerB>();
me.isPlayerControlled = true;
me.health = 35;
me.cursorTip = new TipText { text = "" };
me.gameplayCamera = new GameObject().AddComponent<Camera>();
PlayerControllerB mate = new GameObject().AddComponent<PlayerControllerB>();
mate.actualClientId = 1;
mate.isPlayerDead = true;
mate.deadBody = new GameObject().AddComponent<DeadBodyInfo>();
mate.deadBody.transform.position = new Vector3(0f, 0f, 2f);

StartOfRound.Instance = new GameObject().AddComponent<StartOfRound>();
StartOfRound.Instance.allPlayerScripts = new[] { me, mate };
GameNetworkManager.Instance = new GameObject().AddComponent<GameNetworkManager>();
GameNetworkManager.Instance.localPlayerController = me;
// Joining the world.
StartOfRound.Instance.gameObject.SendMessage("Start");

void Frame()
{
    Time.deltaTime = 0.5f;
    Time.realtimeSinceStartup += Time.deltaTime;
    me.gameObject.SendMessage("Update");
    me.gameObject.SendMessage("SetHoverTipAndCurrentInteractTrigger");
}

Frame();
Console.WriteLine($"Looking at the body, the tip reads: \"{me.cursorTip.text}\"");

Keyboard.current.fKey.wasPressedThisFrame = true;
Frame();
Keyboard.current.fKey.wasPressedThisFrame = false;
Console.WriteLine("F pressed; messages sent:");
foreach (var (name, client, bytes) in network.CustomMessagingManager.Sent)
    Console.WriteLine($"  {name} to client {client}: [{string.Join(", ", bytes)}]");
Console.WriteLine($"The tip now reads: \"{me.cursorTip.text}\"");

me.gameObject.SendMessage("Jump_performed");
Console.WriteLine($"Jump while eating: {(me.inputsHandled == 0 ? "blocked" : "handled")}");

for (int frame = 0; frame < 8; frame++) Frame();
Console.WriteLine($"After 4 seconds of frames the health is {me.health}");
me.gameObject.SendMessage("Jump_performed");
Console.WriteLine($"Jump after the eat: {(me.inputsHandled == 1 ? "handled" : "blocked")}");
