// Stand-in for Unity: the UnityEngine.UI components that the scene holds.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text { get; set; }
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite { get; set; }
    }

    public abstract class Selectable : MonoBehaviour
    {
        /// <summary>
        /// What a pointer's click does; Unity's event system reaches it through OnPointerClick.
        /// </summary>
        public abstract void OnPointerClick();
    }

    public class Button : Selectable
    {
        public UnityEvent onClick { get; } = new UnityEvent();

        public override void OnPointerClick()
        {
            // Invokes with no check; Unity's Button does so only when it is active and
            // interactable.
            onClick.Invoke();
        }
    }

    public class Toggle : Selectable
    {
        private bool _isOn;
        private ToggleGroup _group;

        public UnityEvent<bool> onValueChanged { get; } = new UnityEvent<bool>();

        public ToggleGroup group
        {
            get
            {
                return _group;
            }
            set
            {
                // Unlike Unity, the toggle stays in the list of any group it was in before.
                _group = value;
                _group.Toggles.Add(this);
            }
        }

        /// <summary>
        /// A change calls the listeners. A toggle of a group goes off only when another of the group comes on.
        /// </summary>
        public bool isOn
        {
            get
            {
                return _isOn;
            }
            set
            {
                if (value == _isOn || (!value && _group != null))
                    return;
                if (value && _group != null)
                {
                    foreach (Toggle other in _group.Toggles)
                    {
                        if (other != this && other._isOn)
                        {
                            other._isOn = false;
                            other.onValueChanged.Invoke(false);
                        }
                    }
                }
                _isOn = value;
                onValueChanged.Invoke(value);
            }
        }

        public override void OnPointerClick()
        {
            isOn = !isOn;
        }
    }

    public class ToggleGroup : MonoBehaviour
    {
        internal List<Toggle> Toggles { get; } = new List<Toggle>();
    }

    public class InputField : MonoBehaviour
    {
        private string _text = "";

        public UnityEvent<string> onValueChanged { get; } = new UnityEvent<string>();

        public string text
        {
            get
            {
                return _text;
            }
            set
            {
                if (value == _text)
                    return;
                _text = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}
