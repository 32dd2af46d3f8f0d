// Stand-in for UnityEngine.Animator, AnimatorControllerParameter(Type), AnimatorStateInfo and
// StateMachineBehaviour (Unity's engine is not available here): parameters by name hash, and
// triggers that enter the state machine behaviours the start registered for them.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Int = 3,
        Bool = 4,
        Trigger = 9
    }

    public struct AnimatorStateInfo
    {
    }

    [Serializable]
    public class AnimatorControllerParameter
    {
        [SerializeField]
        string nameValue = string.Empty;
        [SerializeField]
        AnimatorControllerParameterType typeValue = AnimatorControllerParameterType.Float;

        public string name
        {
            get { return nameValue; }
            set { nameValue = value; }
        }

        public int nameHash
        {
            get { return Animator.StringToHash(nameValue); }
        }

        public AnimatorControllerParameterType type
        {
            get { return typeValue; }
            set { typeValue = value; }
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    public class Animator : Behaviour
    {
        [Serializable]
        class Parameter
        {
            public AnimatorControllerParameter definition;
            public int hash;
            public float floatValue;
            public int intValue;
            public bool boolValue;
        }

        [Serializable]
        class StateBehaviour
        {
            public string trigger;
            public StateMachineBehaviour behaviour;
        }

        [SerializeField]
        List<Parameter> parameterList = new List<Parameter>();
        [SerializeField]
        List<StateBehaviour> stateBehaviours = new List<StateBehaviour>();

        /// <summary>32-bit FNV-1a of the name's UTF-8 bytes.</summary>
        public static int StringToHash(string name)
        {
            uint hash = 2166136261;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? string.Empty))
            {
                hash = unchecked((hash ^ b) * 16777619);
            }
            return unchecked((int)hash);
        }

        public AnimatorControllerParameter[] parameters
        {
            get { return parameterList.ConvertAll(p => p.definition).ToArray(); }
        }

        /// <summary>Adds a parameter to the controller (as the editor would), holding its type's default value.</summary>
        public void AddParameter(string name, AnimatorControllerParameterType type)
        {
            int hash = StringToHash(name);
            parameterList.RemoveAll(p => p.hash == hash);
            parameterList.Add(new Parameter { definition = new AnimatorControllerParameter { name = name, type = type }, hash = hash });
        }

        /// <summary>Registers a behaviour whose OnStateEnter runs when the trigger is set, as a state entered by that trigger's transition.</summary>
        public void AddStateBehaviour(string trigger, StateMachineBehaviour behaviour)
        {
            stateBehaviours.Add(new StateBehaviour { trigger = trigger, behaviour = behaviour });
        }

        public bool GetBool(int id)
        {
            Parameter p = Find(id, AnimatorControllerParameterType.Bool);
            return p != null && p.boolValue;
        }

        public void SetBool(int id, bool value)
        {
            Parameter p = Find(id, AnimatorControllerParameterType.Bool);
            if (p != null)
            {
                p.boolValue = value;
            }
        }

        public float GetFloat(int id)
        {
            Parameter p = Find(id, AnimatorControllerParameterType.Float);
            return p != null ? p.floatValue : 0f;
        }

        public void SetFloat(int id, float value)
        {
            Parameter p = Find(id, AnimatorControllerParameterType.Float);
            if (p != null)
            {
                p.floatValue = value;
            }
        }

        public int GetInteger(int id)
        {
            Parameter p = Find(id, AnimatorControllerParameterType.Int);
            return p != null ? p.intValue : 0;
        }

        public void SetInteger(int id, int value)
        {
            Parameter p = Find(id, AnimatorControllerParameterType.Int);
            if (p != null)
            {
                p.intValue = value;
            }
        }

        // A trigger's transition consumes it at once; with no state registered for it, it stays set.
        // An inactive or disabled animator runs no state machine, so the trigger is lost.
        public void SetTrigger(string name)
        {
            if (!isActiveAndEnabled)
            {
                return;
            }
            int hash = StringToHash(name);
            List<StateBehaviour> entered = stateBehaviours.FindAll(s => s.trigger == name && s.behaviour != null);
            Parameter p = entered.Count == 0 ? Find(hash, AnimatorControllerParameterType.Trigger) : parameterList.Find(q => q.hash == hash);
            if (p != null)
            {
                p.boolValue = entered.Count == 0;
            }
            // OnStateEnter runs here, inside SetTrigger, before it returns; in Unity the
            // transition and its OnStateEnter happen later, during the animator's update.
            foreach (StateBehaviour s in entered)
            {
                try
                {
                    // The behaviour gets an empty AnimatorStateInfo and layer 0, where Unity
                    // passes the entered state's info and its actual layer index.
                    s.behaviour.OnStateEnter(this, new AnimatorStateInfo(), 0);
                }
                catch (Exception e)
                {
                    Engine.Report(e);
                }
            }
        }

        // Bools and triggers share their getters and setters, as in Unity.
        Parameter Find(int id, AnimatorControllerParameterType type)
        {
            Parameter p = parameterList.Find(q => q.hash == id);
            if (p == null)
            {
                Debug.LogWarning("Animator: parameter with hash " + id + " does not exist.");
            }
            else if (BoolKind(p.definition.type) != BoolKind(type))
            {
                Debug.LogWarning("Animator: parameter '" + p.definition.name + "' is not of type " + type + ".");
                p = null;
            }
            return p;
        }

        static AnimatorControllerParameterType BoolKind(AnimatorControllerParameterType type)
        {
            return type == AnimatorControllerParameterType.Trigger ? AnimatorControllerParameterType.Bool : type;
        }
    }
}
