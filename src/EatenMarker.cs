using BepInEx;
using BepInEx.Logging;
using Unity.Collections;
using Unity.Netcode;
using HarmonyLib;
using UnityEngine;

namespace LethalCannibal;

/// <summary>
/// Added to an eaten body so Game.IsEdible rejects it from then on.
/// </summary>
internal class EatenMarker : MonoBehaviour { }
