/*
 * Empty component; a corpse that carries it fails Game.IsEdible.
 */
using UnityEngine;

namespace LethalCannibal;

internal class EatenMarker : MonoBehaviour { }
