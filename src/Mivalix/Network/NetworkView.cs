/*
 * Extends PhotonView with automatic state sync. Each serialize pass writes position, rotation and
 * scale, then every synced animator parameter, then subclass data from OnStreamWrite; non-owning
 * clients read the same sequence into target values and ease toward them in Update. Because the
 * stream is positional, the AutoSync flags and animatorParams list must match on sender and
 * receiver. It also relays master switches to optional ownership transfer and subclass hooks,
 * replays property changes once State becomes Synced, and maps Mivalix RPC targets and player IDs
 * onto Photon's RPC calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Mivalix.Network
{
    public class NetworkView : PhotonView
    {
        /// <summary>
        /// Each flag gates both the write and the read of its value, so enabling one on only some
        /// clients shifts every later value in the stream.
        /// </summary>
        public bool AutoSyncPosition = true;
        public bool AutoSyncRotation = true;
        public bool AutoSyncScale = true;
        public bool AutoSyncAnimation = true;
        /// <summary>
        /// The fraction of the remaining gap closed per frame is Time.deltaTime * LerpSpeed; at 60
        /// fps, 10 closes about a sixth each frame.
        /// </summary>
        public float LerpSpeed = 10;
        /// <summary>
        /// When true, every master switch hands this view to the new master.
        /// </summary>
        public bool TransferOwnershipOnMasterChange = false;

        [HideInInspector]
        [SerializeField]
        public List<AnimatorParam> animatorParams = new List<AnimatorParam>();

        /// <summary>
        /// Assigning Synced, even again, calls PropertyChanged for every key currently in
        /// properties, so subclasses can apply all values at once.
        /// </summary>
        public SyncState State
        {
            get
            {
                return _state;
            }
            set
            {
                _state = value;
                if (_state == SyncState.Synced)
                {
                    foreach (KeyValuePair<byte, object> p in properties)
                    {
                        PropertyChanged(p.Key);
                    }
                }
            }
        }

        /// <summary>
        /// Static, so one master switch reaches every enabled view; the arguments are the old then
        /// the new master ID.
        /// </summary>
        public static Action<int, int> OnMasterSwitchedEvent;

        /// <summary>
        /// Created in Awake and bound to this view.
        /// </summary>
        public PropertyBase properties;

        [HideInInspector]
        public Animator animator;

        /// <summary>
        /// Targets for remote smoothing. Start seeds them from the current transform, so before the
        /// first packet a remote object holds still instead of easing toward zero position and
        /// scale.
        /// </summary>
        private Vector3 correctPos = Vector3.zero;
        private Quaternion correctRot = Quaternion.identity;
        private Vector3 correctScale = Vector3.zero;
        private Transform cachedTransform;
        private SyncState _state;

        protected void Awake()
        {
            // The PhotonView's own Awake runs first, then the property store is created.
            base.Awake();

            properties = new PropertyBase(this);
        }

        /// <summary>
        /// Caches the transform that Update and StreamWrite use, then gives subclasses DSStart.
        /// </summary>
        void Start()
        {
            cachedTransform = GetComponent<Transform>();
            correctPos = cachedTransform.position;
            correctRot = cachedTransform.rotation;
            correctScale = cachedTransform.localScale;

            DSStart();
        }

        /// <summary>
        /// Only views this client does not own are smoothed; owned views feed the stream instead.
        /// After smoothing, DSUpdateMine or DSUpdateOthers runs every frame.
        /// </summary>
        void Update()
        {
            if (AutoSyncPosition && !isMine)
            {
                cachedTransform.position = Vector3.Lerp(cachedTransform.position, correctPos, Time.deltaTime * LerpSpeed);
            }

            if (AutoSyncRotation && !isMine)
            {
                cachedTransform.rotation = Quaternion.Slerp(cachedTransform.rotation, correctRot, Time.deltaTime * LerpSpeed);
            }

            if (AutoSyncScale && !isMine)
            {
                cachedTransform.localScale = Vector3.Lerp(cachedTransform.localScale, correctScale, Time.deltaTime * LerpSpeed);
            }

            if (AutoSyncAnimation && !isMine)
            {
                for (int i = 0; i < animatorParams.Count; i++)
                {
                    // Only Lerp float parameters are eased here; every other synced parameter was
                    // already set directly in StreamRead.
                    if (animatorParams[i].synced && animatorParams[i].syncType == SyncType.Lerp && animatorParams[i].type == AnimatorControllerParameterType.Float)
                    {
                        // Example: current value 0, lerpValue 1, deltaTime 0.02 and LerpSpeed 10
                        // move the parameter to 0.2 this frame.
                        AnimatorParam.SetValue(ref animator, animatorParams[i].ID, Mathf.Lerp((float)AnimatorParam.GetValue(animator, animatorParams[i].ID), animatorParams[i].lerpValue, Time.deltaTime * LerpSpeed), animatorParams[i].type);
                    }
                }
            }


            if (isMine)
            {
                DSUpdateMine();
            }
            else
            {
                DSUpdateOthers();
            }
        }

        /// <summary>
        /// Static event subscriptions follow the enabled state, so disabled views get no master or
        /// player callbacks.
        /// </summary>
        void OnEnable()
        {
            OnMasterSwitchedEvent += MasterSwitched;
            PlayerView.OnPlayerConnected += OnDSPlayerConnected;
        }

        void OnDisable()
        {
            OnMasterSwitchedEvent -= MasterSwitched;
            PlayerView.OnPlayerConnected -= OnDSPlayerConnected;
        }

        /// <summary>
        /// Reads in exactly the order StreamWrite sends; a missing or extra value misaligns every
        /// later cast. Lerp floats only update lerpValue, while the others go straight to the
        /// Animator.
        /// </summary>
        private void StreamRead(PhotonStream stream)
        {
            if (AutoSyncPosition)
            {
                correctPos = (Vector3)stream.ReceiveNext();
            }

            if (AutoSyncRotation)
            {
                correctRot = (Quaternion)stream.ReceiveNext();
            }

            if (AutoSyncScale)
            {
                correctScale = (Vector3)stream.ReceiveNext();
            }

            if (AutoSyncAnimation)
            {
                for (int i = 0; i < animatorParams.Count; i++)
                {
                    if (animatorParams[i].synced)
                    {
                        if (animatorParams[i].syncType == SyncType.Lerp && animatorParams[i].type == AnimatorControllerParameterType.Float)
                        {
                            animatorParams[i].lerpValue = (float)stream.ReceiveNext();
                        }
                        else
                        {
                            AnimatorParam.SetValue(ref animator, animatorParams[i].ID, stream.ReceiveNext(), animatorParams[i].type);
                        }
                    }
                }
            }

            OnStreamRead(stream);
        }

        /// <summary>
        /// Sends raw parameter values for every synced entry, whatever its syncType; the reader
        /// decides whether to ease them.
        /// </summary>
        private void StreamWrite(PhotonStream stream)
        {
            if (AutoSyncPosition)
            {
                stream.SendNext(cachedTransform.position);
            }

            if (AutoSyncRotation)
            {
                stream.SendNext(cachedTransform.rotation);
            }

            if (AutoSyncScale)
            {
                stream.SendNext(cachedTransform.localScale);
            }

            if (AutoSyncAnimation)
            {
                for (int i = 0; i < animatorParams.Count; i++)
                {
                    if (animatorParams[i].synced)
                    {
                        stream.SendNext(AnimatorParam.GetValue(animator, animatorParams[i].ID));
                    }
                }
            }


            OnStreamWrite(stream);
        }

        /// <summary>
        /// Photon calls this with isWriting true on the owner and false on receivers.
        /// </summary>
        private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
        {
            if (stream.isWriting)
            {
                StreamWrite(stream);
            }
            else
            {
                StreamRead(stream);
            }
        }

        /// <summary>
        /// Ownership transfer is requested before the subclass hook runs.
        /// </summary>
        private void MasterSwitched(int oldMaster, int newMaster)
        {
            if (TransferOwnershipOnMasterChange)
            {
                TransferOwnership(newMaster);
            }

            OnDSMasterSwitched(oldMaster, newMaster);
        }

        protected virtual void OnDSMasterSwitched(int oldMaster, int newMaster) { }

        protected virtual void OnDSPlayerConnected(PlayerView player) { }

        protected virtual void DSStart() { }
        protected virtual void DSUpdateMine() { }
        protected virtual void DSUpdateOthers() { }

        protected virtual void OnStreamRead(PhotonStream stream) { }
        protected virtual void OnStreamWrite(PhotonStream stream) { }

        protected virtual void OnStateSynced() { }

        private void RPC(string methodName, PhotonTargets target, params object[] parameters)
        {
        }

        /// <summary>
        /// Casts NetworkTarget to PhotonTargets by number, so the two enums must keep matching
        /// values.
        /// </summary>
        public void RPC(string methodName, NetworkTarget target, params object[] parameters)
        {
            base.RPC(methodName, (PhotonTargets)target, parameters);
        }

        private void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
        {
            base.RPC(methodName, targetPlayer, parameters);
        }

        /// <summary>
        /// Resolves the ID with Player.Find before sending; GameManager sends SyncClock to a single
        /// new player this way.
        /// </summary>
        public void RPC(string methodName, int targetPlayerID, params object[] parameters)
        {
            base.RPC(methodName, Mivalix.Network.Player.Find(targetPlayerID), parameters);
        }

        /// <summary>
        /// Hook raised by the State setter and by each SyncPropertyRPC overload.
        /// </summary>
        protected virtual void PropertyChanged(byte key) { }

        /// <summary>
        /// The base overloads ignore value and only report the key as changed.
        /// </summary>
        public virtual void SyncPropertyRPC(byte key, int value)
        {
            PropertyChanged(key);
        }

        public virtual void SyncPropertyRPC(byte key, float value)
        {
            PropertyChanged(key);
        }

        public virtual void SyncPropertyRPC(byte key, string value)
        {
            PropertyChanged(key);
        }

        public virtual void SyncPropertyRPC(byte key, bool value)
        {
            PropertyChanged(key);
        }

        public virtual void SyncAllPropertiesOnMeRPC(int playerID) { }

        public virtual void SyncAllPropertiesRPC(string properties) { }
    }

    /// <summary>
    /// Inspector-serializable description of one Animator parameter and how NetworkView streams it.
    /// </summary>
    [Serializable]
    public class AnimatorParam
    {
        public bool synced;
        public int ID;
        public string name;
        public AnimatorControllerParameterType type;
        public SyncType syncType;

        /// <summary>
        /// Latest received target for Lerp float parameters; Update eases toward it.
        /// </summary>
        public float lerpValue;

        public AnimatorParam(bool synced, int ID, string name, AnimatorControllerParameterType type, SyncType syncType)
        {
            this.synced = synced;
            this.ID = ID;
            this.name = name;
            this.type = type;
            this.syncType = syncType;

            lerpValue = 0;
        }

        public static object GetValue(Animator animator, int parameterID)
        {
            // Lookup is by parameter nameHash. An unknown hash returns null; a Trigger reads as a bool.
            for (int i = 0; i < animator.parameters.Length; i++)
            {
                if (animator.parameters[i].nameHash == parameterID)
                {
                    switch (animator.parameters[i].type)
                    {
                        case AnimatorControllerParameterType.Bool:
                        case AnimatorControllerParameterType.Trigger:
                            return animator.GetBool(parameterID);
                        case AnimatorControllerParameterType.Float:
                            return animator.GetFloat(parameterID);
                        case AnimatorControllerParameterType.Int:
                            return animator.GetInteger(parameterID);
                        default:
                            return null;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Picks the setter through GetType, so value must unbox to exactly int, bool or float;
        /// Trigger goes through SetBool.
        /// </summary>
        public static void SetValue(ref Animator animator, int parameterID, object value, AnimatorControllerParameterType paramType)
        {
            Type toCast = GetType(paramType);
            if (toCast == typeof(int))
            {
                animator.SetInteger(parameterID, (int)value);
            }
            else if (toCast == typeof(bool))
            {
                animator.SetBool(parameterID, (bool)value);
            }
            else if (toCast == typeof(float))
            {
                animator.SetFloat(parameterID, (float)value);
            }
        }

        /// <summary>
        /// Trigger and any unlisted type map to bool.
        /// </summary>
        public static Type GetType(AnimatorControllerParameterType paramType)
        {
            switch (paramType)
            {
                case AnimatorControllerParameterType.Int:
                    return typeof(int);
                case AnimatorControllerParameterType.Float:
                    return typeof(float);
                case AnimatorControllerParameterType.Bool:
                    return typeof(bool);
                case AnimatorControllerParameterType.Trigger:
                    return typeof(bool);
                default:
                    return typeof(bool);
            }
        }

        /// <summary>
        /// Checks the configured list, while IsInParamArray checks the Animator's own parameters;
        /// both stop at the first matching ID.
        /// </summary>
        public static bool IsInParamList(List<AnimatorParam> animatorParams, int parameterID)
        {
            for (int i = 0; i < animatorParams.Count; i++)
            {
                if (animatorParams[i].ID == parameterID)
                {
                    return true;
                }
            }

            return false;
        }

        public static bool IsInParamArray(Animator animator, int parameterID)
        {
            for (int i = 0; i < animator.parameters.Length; i++)
            {
                if (animator.parameters[i].nameHash == parameterID)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the first entry with the ID, or null if none matches.
        /// </summary>
        public static AnimatorParam GetListParam(List<AnimatorParam> animatorParams, int parameterID)
        {
            for (int i = 0; i < animatorParams.Count; i++)
            {
                if (animatorParams[i].ID == parameterID)
                {
                    return animatorParams[i];
                }
            }

            return null;
        }
    }
}
