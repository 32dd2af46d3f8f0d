// Stand-in for UnityEngine.UI.Selectable, Button, Toggle and Slider (Unity's engine is not
// available here): plain state and events; the start presses them by invoking their events.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        [SerializeField]
        bool interactableValue = true;

        /// <summary>
        /// Only stores the flag; Unity's Selectable also updates its visual state on a change.
        /// </summary>
        public bool interactable
        {
            get { return interactableValue; }
            set { interactableValue = value; }
        }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField]
        ButtonClickedEvent onClickValue = new ButtonClickedEvent();

        /// <summary>
        /// Runs only when invoked directly, whatever interactable holds; Unity's Button invokes it
        /// on a click only while active and interactable.
        /// </summary>
        public ButtonClickedEvent onClick
        {
            get { return onClickValue; }
            set { onClickValue = value; }
        }
    }

    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField]
        bool isOnValue;

        public ToggleEvent onValueChanged = new ToggleEvent();

        /// <summary>Setting a new value invokes onValueChanged.</summary>
        public bool isOn
        {
            get { return isOnValue; }
            set
            {
                if (value == isOnValue)
                {
                    return;
                }
                isOnValue = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField]
        float minValueValue;
        [SerializeField]
        float maxValueValue = 1f;
        [SerializeField]
        float valueValue;
        [SerializeField]
        SliderEvent onValueChangedValue = new SliderEvent();

        public SliderEvent onValueChanged
        {
            get { return onValueChangedValue; }
            set { onValueChangedValue = value; }
        }

        // A new range clamps the value again, which may change it.
        public float minValue
        {
            get { return minValueValue; }
            set
            {
                minValueValue = value;
                Set(valueValue);
            }
        }

        public float maxValue
        {
            get { return maxValueValue; }
            set
            {
                maxValueValue = value;
                Set(valueValue);
            }
        }

        /// <summary>Clamped to [minValue, maxValue]; a new value invokes onValueChanged.</summary>
        public float value
        {
            get { return valueValue; }
            set { Set(value); }
        }

        void Set(float input)
        {
            float clamped = Mathf.Clamp(input, minValueValue, maxValueValue);
            if (clamped == valueValue)
            {
                return;
            }
            valueValue = clamped;
            onValueChangedValue.Invoke(clamped);
        }
    }
}
