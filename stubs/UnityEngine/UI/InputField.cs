// Stand-in for UnityEngine.UI.InputField (Unity's engine is not available here): its text and
// onEndEdit; the start types by setting text, then invoking onEndEdit.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [SerializeField]
        string textValue = string.Empty;
        [SerializeField]
        SubmitEvent onEndEditValue = new SubmitEvent();

        public string text
        {
            get { return textValue; }
            set { textValue = value ?? string.Empty; }
        }

        public SubmitEvent onEndEdit
        {
            get { return onEndEditValue; }
            set { onEndEditValue = value; }
        }
    }
}
