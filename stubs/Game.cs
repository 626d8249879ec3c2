// A plain stand-in for the game, not the game itself: the fields the plug-in reads and the
// methods it patches. The game's own logic is not rebuilt, so those methods do nothing, but for
// the input handlers, which count that they ran so that a dropped input can be seen.
using GameNetcodeStuff;
using UnityEngine;

public class StartOfRound : MonoBehaviour
{
    public static StartOfRound Instance;

    public PlayerControllerB[] allPlayerScripts;

    /// <summary>Runs when the world is joined.</summary>
    private void Start() { }
}

public class GameNetworkManager : MonoBehaviour
{
    public static GameNetworkManager Instance;

    public PlayerControllerB localPlayerController;
}

public class DeadBodyInfo : MonoBehaviour
{
    public bool deactivated;
    public Rigidbody[] bodyParts;
}

public class QuickMenuManager : MonoBehaviour
{
    public bool isMenuOpen;
}

/// <summary>The text under the crosshair.</summary>
public class TipText
{
    public string text;
}

public class Enemy : MonoBehaviour { }

namespace GameNetcodeStuff
{
    public class PlayerControllerB : MonoBehaviour
    {
        public ulong actualClientId;
        public int health;
        public bool isPlayerDead, isPlayerControlled;
        public bool inTerminalMenu, isTypingChat, inSpecialInteractAnimation, isClimbingLadder, inVehicleAnimation;
        public Enemy inAnimationWithEnemy;
        public QuickMenuManager quickMenuManager;
        public Camera gameplayCamera;
        public DeadBodyInfo deadBody;
        public TipText cursorTip;

        /// <summary>How many input handlers have run on this player.</summary>
        public int inputsHandled;

        /// <summary>Runs when this client's player object is set up on joining.</summary>
        private void ConnectClientToPlayerObject() { }
        private void Update() { }
        private void SetHoverTipAndCurrentInteractTrigger() { }

        private void Jump_performed() => inputsHandled++;
        private void Crouch_performed() => inputsHandled++;
        private void Interact_performed() => inputsHandled++;
        private void ActivateItem_performed() => inputsHandled++;
        private void Discard_performed() => inputsHandled++;
        private void ScrollMouse_performed() => inputsHandled++;
        private void ItemSecondaryUse_performed() => inputsHandled++;
        private void ItemTertiaryUse_performed() => inputsHandled++;
        private void InspectItem_performed() => inputsHandled++;
        private void QEItemInteract_performed() => inputsHandled++;
        private void Emote1_performed() => inputsHandled++;
        private void Emote2_performed() => inputsHandled++;
    }
}
