using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Polyglot;

namespace Unwilling.UI.Commerce
{
    /// <summary>
    /// One item row on a commerce page. Holds the icon, the localized name, the numeric fields and
    /// the price highlight.
    /// </summary>
    public class CommerceObject : MonoBehaviour
    {
        #region Private Vars
        [SerializeField]
        private Image m_objectImage;
        [SerializeField]
        private Image m_priceHighlightImage;
        [SerializeField]
        private Text m_nameText;
        [SerializeField]
        private LocalizedText m_localizedNameText;
        [SerializeField]
        private Text m_quantityText;
        [SerializeField]
        private Text m_buyText;
        [SerializeField]
        private Text m_buyValueText;
        [SerializeField]
        private Text m_availableValueText;
        [SerializeField]
        private Text m_sellValueText;
        #endregion

        #region Public Properties
        /// <summary>
        /// Sets the image.
        /// </summary>
        /// <value>The name of the object image.</value>
        public Sprite ObjectImage
        {
            set
            {
                this.m_objectImage.sprite = value;
            }
        }

        /// <summary>
        /// Sets the localized text.
        /// </summary>
        /// <value>The name of the name.</value>
        public string NameText
        {
            set
            {
                // This is a localization key, not display text. CommercePage passes
                // "GAME_COMMERCE_ITEM_" plus the object name.
                this.m_localizedNameText.Key = value;             
            }
        }

        /// <summary>
        /// Sets the text.
        /// </summary>
        /// <value>The name of the quantity.</value>
        public string QuantityText
        {
            set
            {
                // Pads single-character values to two digits, e.g. "7" becomes "07" and "12" stays
                // "12". An empty string becomes "0", and null throws. The other three numeric
                // setters follow the same rule.
                if (value.Length < 2)
                    this.m_quantityText.text = "0" + value;
                else
                    this.m_quantityText.text = value;
            }
        }

        /// <summary>
        /// Sets the text.
        /// </summary>
        /// <value>The buy value text.</value>
        public string BuyValueText
        {
            set
            {
                if (value.Length < 2)
                    this.m_buyValueText.text = "0" + value;
                else
                    this.m_buyValueText.text = value;
            }
        }

        /// <summary>
        /// Sets the text.
        /// </summary>
        /// <value>The available value text.</value>
        public string AvailableValueText
        {
            set
            {
                if (value.Length < 2)
                    this.m_availableValueText.text = "0" + value;
                else
                    this.m_availableValueText.text = value;
            }
        }

        /// <summary>
        /// Sets the text.
        /// </summary>
        /// <value>The value of the sell value text.</value>
        public string SellValueText
        {
            set
            {
                if (value.Length < 2)
                    this.m_sellValueText.text = "0" + value;
                else
                    this.m_sellValueText.text = value;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Shows the object.
        /// </summary>
        public void ShowObject()
        {
            this.gameObject.SetActive(true);
        }

        /// <summary>
        /// Hides the object.
        /// </summary>
        public void HideObject()
        {
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// Acitvates the highlight.
        /// </summary>
        public void AcitvateHighlight()
        {
            // Sets alpha to 1 at once, so the row still shows fully if HighlightPrice had left the
            // image at 0 partway through its fade.
            this.m_priceHighlightImage.color = new Color(this.m_priceHighlightImage.color.r, this.m_priceHighlightImage.color.g, this.m_priceHighlightImage.color.b, 1);
            this.m_priceHighlightImage.enabled = true;
        }

        /// <summary>
        /// Deactivates the highlight.
        /// </summary>
        public void DeactivateHighlight()
        {
            // Only disables the image and leaves its alpha as it is. AcitvateHighlight and
            // HighlightPrice each set alpha again.
            this.m_priceHighlightImage.enabled = false;
        }

        /// <summary>
        /// Highlights the price.
        /// </summary>
        public void HighlightPrice()
        {
            // Alpha starts at 0 before enabling, so the highlight fades in over 0.5 s instead of
            // popping.
            this.m_priceHighlightImage.color = new Color(this.m_priceHighlightImage.color.r, this.m_priceHighlightImage.color.g, this.m_priceHighlightImage.color.b, 0);
            this.m_priceHighlightImage.enabled = true;
            this.m_priceHighlightImage.DOFade(1, 0.5f);
        }

        /// <summary>
        /// Unhiglights the price.
        /// </summary>
        public void UnhiglightPrice()
        {
            // The image is disabled only after the 0.3 s tween completes.
            this.m_priceHighlightImage.DOFade(1, 0.3f).OnComplete(() => { this.m_priceHighlightImage.enabled = false; });
        }

        /// <summary>
        /// Activates the visual feedback of the price at buy or sell
        /// </summary>
        public void ActivateVisualFeedback()
        {
            // Scales to 1.2 in x and y over 0.12 s and then yoyos back, about 0.24 s in all. Z
            // stays at 1. The buy value and buy label below pulse the same way.
            this.m_quantityText.GetComponent<RectTransform>().DOScale(new Vector3(1.2f, 1.2f, 1f), 0.12f).SetEase(Ease.InOutSine).SetLoops(2, LoopType.Yoyo);

            this.m_buyValueText.GetComponent<RectTransform>().DOScale(new Vector3(1.2f, 1.2f, 1f), 0.12f).SetEase(Ease.InOutSine).SetLoops(2, LoopType.Yoyo);

            this.m_buyText.GetComponent<RectTransform>().DOScale(new Vector3(1.2f, 1.2f, 1f), 0.12f).SetEase(Ease.InOutSine).SetLoops(2, LoopType.Yoyo);
        }
        #endregion
    }
}
