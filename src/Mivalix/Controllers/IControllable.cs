/*
 * Contract for something a player character controller can drive: it is built, mounted and
 * dismounted, receives move, steer and look vectors, and gets trigger down, up and hold calls by
 * integer action.
 */
using UnityEngine;
using Mivalix.Controllers;

namespace Mivalix.Controllers {
    public interface IControllable {

        /// <summary>
        /// Callers may omit itemID, which then defaults to -1.
        /// </summary>
        void Build(int itemID = -1);

        Transform controllableCameraTransform { get; }
        Transform transformReference { get; }

        // Activation
        bool IsDisabled { get; set; }
        bool IsControlled { get; }


        // Controlling
        PlayerCharacterController Controller { get; set; }
        Transform AttachPosition { get; set; }
        Transform MuzzleTransform { get; set; }

        MouseLook mouseLookRef { get; }
        void MoveInput(Vector2 move);
        void SteerInput(Vector2 steer);
        void LookInput(Vector2 look);

        // Trigger
        void TriggerDown(int action);
        void TriggerUp(int action);
        void TriggerHold(int action);

        // Boarding
        void Mount();
        void Dismount();
    }
}
