/*
 * Reads keyboard, joystick, touch or mouse input each frame and forwards it to the assigned
 * PlayerCharacterController as move, look and steer vectors plus trigger presses. Awake resolves
 * the Automatic input method once. Then Update, while time isn't paused, runs CheckInputs to fill
 * the vectors and DoMoves to hand them over. Touch and mouse each keep one finger slot per role
 * (move, look, steer), tracked by finger id, with -1 meaning free. Held triggers are kept in a
 * list and re-sent every frame until they are released or the character dies. Nothing is forwarded
 * until SetControllingCharacter is called, and that call also wires the character's events to show
 * and hide the UI buttons.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Mivalix.Controllers;

namespace Mivalix.Controllers
{
    public class InputControl : MonoBehaviour
    {
        /// <summary>
        /// Hold state for one trigger code. GetOrAddHoldData creates at most one entry per code, on
        /// the first press or release of that code, and entries are only dropped when the list is
        /// cleared on death.
        /// </summary>
        private class HoldData
        {
            public bool holded;   
            public TriggerCode triggerCode;         
        }

        [Tooltip("Input control method")]
        public InputMethod inputMethod = InputMethod.TouchScreen;
        [Tooltip("Reference of controlling charater")]
        [HideInInspector]
        public PlayerCharacterController controllingCharacter;
        [Tooltip("Fire button on the left")]
        public Button leftFireButton;
        [Tooltip("Fire button on the right")]
        public Button rightFireButton;
        [Tooltip("Mount-dismount button")]
        public Button mountDismountButton;
        [Tooltip("Jump button")]
        public Button jumpButton;
        [Tooltip("Reload button")]
        public Button reloadButton;
        [Tooltip("Weapon switch button")]
        public Button weaponSwitchButton;
        /// <summary>
        /// Copied from Input.touchSupported in Awake; when false, every touch path falls back to
        /// the left mouse button instead.
        /// </summary>
        bool touchSupported = false;
        [Tooltip("Move touch control screen position rates")]
        public Rect moveTouchAreaScreenPercentages = new Rect(0, 0, 0.5f, 1f);
        [Tooltip("Look touch control screen position rates")]
        public Rect lookTouchAreaScreenPercentages = new Rect(0.4f, 0, 0.6f, 0.8f);
        [Tooltip("Steer touch control screen position rates")]
        public Rect steerTouchAreaScreenPercentages = new Rect(0.5f, 0, 0.5f, 1f);
        [Tooltip("Move button controlling outer radius by resoulution")]
        public float moveControlOuterRadius = 0.1f;
        [Tooltip("Move button controlling inner radius by resoulution (Dead area)")]
        public float moveControlInnerRadius = 0.02f;
        [Tooltip("Steer button controlling outer radius by resoulution")]
        public float steerControlOuterRadius = 0.1f;
        [Tooltip("Steer button controlling inner radius by resoulution (Dead area)")]
        public float steerControlInnerRadius = 0.02f;

        Vector2 moveInput = Vector2.zero;
        Vector2 lookInput = Vector2.zero;
        Vector2 lookFingerLastPosition;
        Vector2 moveFingerLastPosition;
        Vector2 steerInput = Vector2.zero;
        Vector2 steerFingerLastPosition;
        /// <summary>
        /// -1 means no finger owns the slot; the mouse fallback uses id 0.
        /// </summary>
        private int moveFingerId = -1;
        private int lookFingerId = -1;
        private int steerFingerId = -1;
        /// <summary>
        /// Read from Prefs in Awake and applied in DoMoves to both look and steer.
        /// </summary>
        private float lookSensitivity;

        private List<HoldData> holds = new List<HoldData>();

        /// <summary>
        /// Entry i is polled as trigger code i + 1 by the keyboard path in CheckInputs.
        /// </summary>
        [SerializeField]
        [HideInInspector]
        public List<TriggerData> triggerData = new List<TriggerData>();

        /// <summary>
        /// Assigns the character and subscribes to its events, so the button visibility follows
        /// detection and mounting and the hold state is cleared on death.
        /// </summary>
        public void SetControllingCharacter(PlayerCharacterController player)
        {
            controllingCharacter = player;
            controllingCharacter.ControllableDetected += OnControllableDetected;
            controllingCharacter.ControllableLost += OnControllableLost;
            controllingCharacter.Mount += OnMount;
            controllingCharacter.Dismount += OnDismount;
            controllingCharacter.StateChanged += OnCharacterStateChanged;
        }

        protected void Awake()
        {
            lookSensitivity = Prefs.GetFloat(Options.Sensitivity, 1);
            touchSupported = Input.touchSupported;

            // Automatic is resolved only here. Any connected joystick wins; otherwise, no touch
            // support means keyboard, and anything else means touch screen.
            if (inputMethod == InputMethod.Automatic)
            {
                if (Input.GetJoystickNames().Length > 0)
                {
                    inputMethod = InputMethod.Joystick;
                }
                else if (!touchSupported)
                {
                    inputMethod = InputMethod.Keyboard;
                }
                else
                {
                    inputMethod = InputMethod.TouchScreen;
                }
            }
        }

        protected void Update()
        {
            // A timeScale of 0 skips both reading and forwarding. CheckInputs must run before
            // DoMoves, because DoMoves consumes and then resets what CheckInputs wrote.
            if (Time.timeScale > 0)
            {
                CheckInputs();
                DoMoves();
            }
        }

        /// <summary>
        /// While the character controls a device, look and steer are forwarded (steer to both the
        /// character and the device) and move is not; on foot, look and move are forwarded. Look is
        /// scaled by sensitivity / 1.75, so with a sensitivity of 1 a look of (1.75, 0) arrives as
        /// (1, 0).
        /// </summary>
        private void DoMoves()
        {
            if (controllingCharacter == null)
                return;
            else if (controllingCharacter.controllingDevice != null)
            {
                controllingCharacter.LookInput(lookInput * lookSensitivity / 1.75f);
                controllingCharacter.SteerInput(steerInput * lookSensitivity);
                controllingCharacter.controllingDevice.SteerInput(steerInput * lookSensitivity);
            }
            else
            {
                controllingCharacter.LookInput(lookInput * lookSensitivity / 1.75f);
                controllingCharacter.MoveInput(moveInput);
            }

            // Look and steer are one-frame values and are cleared after forwarding, while
            // moveInput is kept across frames.
            lookInput = Vector3.zero;
            steerInput = Vector3.zero;
        }

        private void CheckInputs()
        {
            if (controllingCharacter == null)
                return;

            // Keyboard and joystick read the same Horizontal and Vertical axes into both move and
            // steer; touch only fills move here.
            switch (inputMethod)
            {
                case InputMethod.Keyboard:
                    moveInput.x = Input.GetAxis("Horizontal");
                    moveInput.y = Input.GetAxis("Vertical");
                    steerInput.x = Input.GetAxis("Horizontal");
                    steerInput.y = Input.GetAxis("Vertical");
                    break;
                case InputMethod.Joystick:
                    moveInput.x = Input.GetAxis("Horizontal");
                    moveInput.y = Input.GetAxis("Vertical");
                    steerInput.x = Input.GetAxis("Horizontal");
                    steerInput.y = Input.GetAxis("Vertical");
                    break;
                case InputMethod.TouchScreen:
                    GetMoveInput();
                    break;
            }

            // These run whatever the inputMethod is, so look and steer also come from touch or
            // left-mouse drags in keyboard and joystick modes.
            if (controllingCharacter.controllingDevice != null)
            {
                GetSteerInput();
            }
            else
            {
                GetLookInput();
            }

            // Only the keyboard path polls triggers here; for the other methods, triggers arrive
            // only through the public TriggerDown and TriggerUp.
            switch(inputMethod)
            {
                case InputMethod.Keyboard:
                    for (var i = 0; i < triggerData.Count; i++)
                    {
                        TriggerData trigger = triggerData[i];

                        // Entries with a null or empty key name are skipped; GetKeyDown and
                        // GetKeyUp take the key by its name.
                        if (trigger.keyCode != null && trigger.keyCode.Length > 0)
                        {
                            if (Input.GetKeyDown(trigger.keyCode))
                                TriggerDown(i + 1);
                            if (Input.GetKeyUp(trigger.keyCode))
                                TriggerUp(i + 1);                            
                        }
                    }
                    break;
            }

            // Every code still marked held is sent to TriggerHold once per frame.
            for (var i = 0; i < holds.Count; i++)
            {
                if (holds[i].holded)
                    controllingCharacter.TriggerHold(holds[i].triggerCode);
            }
        }

        void GetMoveInput()
        {
            // The magnitude shrinks by the factor (1 - 5·dt) each frame; at 60 fps that is about
            // 0.917 per frame, and it snaps to zero below 0.01. While a finger owns the slot, the
            // value is overwritten below anyway.
            moveInput = moveInput.normalized * (moveInput.magnitude * (1 - Time.deltaTime * 5)); // Joystick pushing back slowly.
            if (moveInput.magnitude < 0.01f)
                moveInput = Vector2.zero;

            if (touchSupported)
            {
                foreach (Touch touch in Input.touches)
                {
                    // A new touch inside the area takes over the slot even if another finger held
                    // it. The anchor stays at the start position, so the offset acts as a virtual
                    // joystick measured from where the finger first landed.
                    if (touch.phase == TouchPhase.Began && PositionInRect(touch.position, moveTouchAreaScreenPercentages))
                    {
                        moveFingerLastPosition = touch.position;
                        moveFingerId = touch.fingerId;
                    }
                    if (touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended)
                    {
                        if (touch.fingerId == moveFingerId)
                            moveFingerId = -1;
                    }
                    // Stationary is included so that a finger held still keeps producing the same
                    // offset.
                    if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
                    {
                        if (touch.fingerId == moveFingerId)
                            moveInput = MoveOffsetRatio(touch.position - moveFingerLastPosition);
                    }
                }
            }
            else
            {
                Vector2 pos = Input.mousePosition;

                // A press inside the area claims slot 0; a release, or any frame without the
                // button held, frees it again.
                if (Input.GetMouseButtonDown(0) && PositionInRect(pos, moveTouchAreaScreenPercentages))
                {
                    moveFingerLastPosition = Input.mousePosition;
                    moveFingerId = 0;
                }
                if (Input.GetMouseButtonUp(0))
                {
                    moveFingerId = -1;
                }
                if (Input.GetMouseButton(0) && moveFingerId == 0)
                {
                    moveInput = MoveOffsetRatio(pos - moveFingerLastPosition);
                }
                else
                {
                    moveFingerId = -1;
                }
            }
        }

        void GetSteerInput()
        {
            // Unlike move, the steer magnitude decays linearly by 5·dt, clamped at zero, which is
            // about 0.083 per frame at 60 fps.
            steerInput = steerInput.normalized * Mathf.Max(0f, steerInput.magnitude - Time.deltaTime * 5); // Joystick pushing back slowly.
            if (steerInput.magnitude < 0.01f)
                steerInput = Vector2.zero;

            if (touchSupported)
            {
                foreach (Touch touch in Input.touches)
                {
                    if (touch.phase == TouchPhase.Began && PositionInRect(touch.position, steerTouchAreaScreenPercentages))
                    {
                        steerFingerLastPosition = touch.position;
                        steerFingerId = touch.fingerId;
                    }
                    if (touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended)
                    {
                        if (touch.fingerId == steerFingerId)
                            steerFingerId = -1;
                    }
                    if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
                    {
                        if (touch.fingerId == steerFingerId)
                            steerInput = SteerOffsetRatio(touch.position - steerFingerLastPosition);
                    }
                }
            }
            else
            {
                Vector2 pos = Input.mousePosition;

                if (Input.GetMouseButtonDown(0) && PositionInRect(pos, steerTouchAreaScreenPercentages))
                {
                    steerFingerLastPosition = Input.mousePosition;
                    steerFingerId = 0;
                }
                if (Input.GetMouseButtonUp(0))
                {
                    steerFingerId = -1;
                }
                if (Input.GetMouseButton(0) && steerFingerId == 0)
                {
                    steerInput = SteerOffsetRatio(pos - steerFingerLastPosition);
                }
                else
                {
                    steerFingerId = -1;
                }
            }
        }

        /// <summary>
        /// Look has no decay and no dead zone; it is the change since the last position, so the
        /// anchor moves with every event, unlike move and steer.
        /// </summary>
        void GetLookInput()
        {
            if (touchSupported)
            {
                foreach (Touch touch in Input.touches)
                {
                    if (touch.phase == TouchPhase.Began && PositionInRect(touch.position, lookTouchAreaScreenPercentages))
                    {
                        lookFingerLastPosition = touch.position;
                        lookFingerId = touch.fingerId;
                    }
                    if (touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended)
                    {
                        if (touch.fingerId == lookFingerId)
                            lookFingerId = -1;
                    }
                    if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
                    {
                        if (touch.fingerId == lookFingerId)
                        {
                            // A Stationary touch yields a zero delta, because the anchor was
                            // already updated on the previous event.
                            lookInput = LookOffsetRatio(touch.position - lookFingerLastPosition);
                            lookFingerLastPosition = touch.position;
                        }
                    }
                }
            }
            else
            {
                Vector2 pos = Input.mousePosition;

                if (Input.GetMouseButtonDown(0) && PositionInRect(pos, lookTouchAreaScreenPercentages))
                {
                    lookFingerLastPosition = Input.mousePosition;
                    lookFingerId = 0;
                }
                if (Input.GetMouseButtonUp(0))
                {
                    lookFingerId = -1;
                }
                if (Input.GetMouseButton(0) && lookFingerId == 0)
                {
                    lookInput = LookOffsetRatio(pos - lookFingerLastPosition);
                    lookFingerLastPosition = pos;
                }
                else
                {
                    lookFingerId = -1;
                }
            }
        }

        /// <summary>
        /// Clearing on death stops the per-frame TriggerHold calls; no TriggerUp is sent for the
        /// dropped codes.
        /// </summary>
        void OnCharacterStateChanged(CharacterState oldState, CharacterState newState)
        {
            if (newState == CharacterState.Die)
            {
                holds.Clear();
            }
        }

        /// <summary>
        /// Linear search by code, adding an entry (not held) when none exists. A release of a code
        /// that was never pressed therefore still creates an entry.
        /// </summary>
        HoldData GetOrAddHoldData(TriggerCode code)
        {
            HoldData data = null;

            foreach (HoldData h in holds)
            {
                if (h.triggerCode == code)
                {
                    data = h;
                    break;
                }
            }

            if (data == null)
            {
                data = new HoldData();
                data.triggerCode = code;
                holds.Add(data);
            }

            return data;
        }

        /// <summary>
        /// The int is cast to TriggerCode without a range check, and the switch has only a default
        /// branch, so every code takes the same path.
        /// </summary>
        public void TriggerDown(int action)
        {
            TriggerCode code = (TriggerCode)action;

            switch (code)
            {
                default:
                    GetOrAddHoldData(code).holded = true;
                    controllingCharacter.TriggerDown(code);
                    break;
            }
        }

        public void TriggerUp(int action)
        {
            TriggerCode code = (TriggerCode)action;

            switch (code)
            {
                default:
                    GetOrAddHoldData(code).holded = false;
                    controllingCharacter.TriggerUp(code);
                    break;
            }
        }

        #region UTILITY

        /// <summary>
        /// Maps a drag offset to 0..1 between the inner and outer radius. For example, with a width
        /// of 1000, inner 0.02 and outer 0.1: a 60 px drag gives (60 - 20) / 80 = 0.5 in the drag
        /// direction, under 20 px gives 0, and beyond 100 px gives 1.
        /// </summary>
        Vector2 MoveOffsetRatio(Vector2 input)
        {
            return input.normalized * Mathf.Clamp01((input.magnitude - Screen.width * moveControlInnerRadius) / (Screen.width * (moveControlOuterRadius - moveControlInnerRadius)));
        }

        Vector2 SteerOffsetRatio(Vector2 input)
        {
            return input.normalized * Mathf.Clamp01((input.magnitude - Screen.width * steerControlInnerRadius) / (Screen.width * (steerControlOuterRadius - steerControlInnerRadius)));
        }

        Vector2 LookOffsetRatio(Vector2 input)
        {
			// Makes the deltas independent of resolution: a drag across the full width gives 2000
			// and across the full height gives 1000, so 96 px on a 1920 px wide screen becomes
			// 100.
			input.Scale(new Vector2(2000f / Screen.width, 1000f / Screen.height));
			return input;
        }

        /// <summary>
        /// The bounds are inclusive and are compared in pixels.
        /// </summary>
        bool PositionInRect(Vector2 position, Rect area)
        {
            return position.x >= Screen.width * area.xMin && position.x <= Screen.width * area.xMax && position.y >= Screen.height * area.yMin && position.y <= Screen.height * area.yMax;
        }
        #endregion

        #region ON FOOT CONTROL
        void SetOnFootControls()
        {
            
        }

        /// <summary>
        /// isOn true (on dismount) hides both fire buttons and shows jump and weapon switch; false
        /// (on mount) does the reverse. The reload button is left unchanged.
        /// </summary>
        void ToggleControls(bool isOn)
        {
			leftFireButton.gameObject.SetActive(!isOn);
			rightFireButton.gameObject.SetActive(!isOn);
			jumpButton.gameObject.SetActive(isOn);
			weaponSwitchButton.gameObject.SetActive(isOn);
        }

        #endregion

        #region VEHICLE CONTROL
        void SetInVehicleControls()
        {
            
        }
        #endregion

        #region LISTENERS
        /// <summary>
        /// The mount/dismount button is visible only between ControllableDetected and
        /// ControllableLost.
        /// </summary>
        void OnControllableLost(PlayerCharacterController arg1, IControllable arg2)
        {
			mountDismountButton.gameObject.SetActive(false);
        }

        void OnControllableDetected(PlayerCharacterController arg1, IControllable arg2)
        {
			mountDismountButton.gameObject.SetActive(true);
        }

        void OnDismount(PlayerCharacterController arg1, IControllable arg2)
        {
            ToggleControls(true);
        }

        void OnMount(PlayerCharacterController arg1, IControllable arg2)
        {
            ToggleControls(false);
        }
        #endregion
    }
}
