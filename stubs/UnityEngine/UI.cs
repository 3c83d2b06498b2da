// Stand-in for Unity's UI and TextMesh Pro (UnityEngine.UI, UnityEngine.Events, TMPro): texts keep
// their text and colour; an active InputField takes each typed character through onValidateInput.
using UnityEngine;

namespace UnityEngine.Events {
    /// <summary>
    /// Only the members the game's tests use are kept.
    /// </summary>
    public delegate void UnityAction();
}

namespace UnityEngine.UI {
    public class Text : Behaviour {
        public string text = "";
        public Color color = Color.white;
    }

    public class InputField : MonoBehaviour {
        public enum LineType {
            SingleLine,
            MultiLineSubmit,
            MultiLineNewline
        }

        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        public LineType lineType;
        public OnValidateInput onValidateInput;
        public string text = "";
        private bool activated;

        /// <summary>
        /// Select does nothing here, unlike Unity, where it makes the field the EventSystem's
        /// selected object.
        /// </summary>
        public void Select() {
        }

        public void ActivateInputField() {
            activated = true;
        }

        private void Update() {
            if (!activated) return;
            foreach (char c in Input.inputString) {
                char added = onValidateInput == null ? c : onValidateInput(text, text.Length, c);
                if (added != '\0') text += added;
            }
        }
    }
}

namespace TMPro {
    public class TMP_Text : Behaviour {
        public string text = "";
        public Color color = Color.white;
        public float fontSize = 36f;
    }

    public class TextMeshPro : TMP_Text {
    }
}
