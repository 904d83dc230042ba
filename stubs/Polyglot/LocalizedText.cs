// Stand-in for Polyglot (localisation): the components that show a key's text in the selected language.
// LocalizedTextComponent<T> writes Localization.Instance.Get(Key) into the T on its GameObject when it is
// enabled, whenever Key is set, and (as a registered listener while enabled) whenever the language changes.
// A Key never set (null) leaves the text as it is; an empty Key writes "".
using UnityEngine;
using UnityEngine.UI;

namespace Polyglot
{
    public abstract class LocalizedTextComponent<T> : MonoBehaviour, ILocalize where T : Component
    {
        private string m_key;

        /// <summary>The table key; setting it writes its text at once.</summary>
        public string Key
        {
            get { return m_key; }
            set
            {
                m_key = value;
                OnLocalize();
            }
        }

        /// <summary>Writes the key's text in the selected language into the text component.</summary>
        public void OnLocalize()
        {
            if (m_key == null || this == null)
            {
                return;
            }
            T text = GetComponent<T>();
            if (text == null)
            {
                return;
            }
            SetText(text, Localization.Instance.Get(m_key));
        }

        protected abstract void SetText(T text, string value);

        private void OnEnable()
        {
            Localization.Instance.AddOnLocalizeEvent(this);
            OnLocalize();
        }

        private void OnDisable()
        {
            Localization.Existing?.RemoveOnLocalizeEvent(this);
        }
    }

    [RequireComponent(typeof(Text))]
    public class LocalizedText : LocalizedTextComponent<Text>
    {
        protected override void SetText(Text text, string value)
        {
            text.text = value;
        }
    }
}
