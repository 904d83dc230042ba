/*
 * Shows one inventory slot: an item image, a localized name whose font size depends on key length,
 * and active or inactive box art. While the ribbon is shown and the key is the warehouse label,
 * Update counts time, and every four seconds SwapText cross-fades the text between that label and
 * the money amount from InventoryModel. SetActive shows the ribbon, which lets the timer run;
 * SetInactive hides it, resets the timer and restores full text alpha.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Unwilling.Inventory
{
    public class InventoryBox : InventoryElement
    {
        #region Globals

        [SerializeField] Image m_boxImg;
        [SerializeField] Image m_objectImg;
        [SerializeField] Text m_objText;
        [SerializeField] Polyglot.LocalizedText m_localizedObjText;
        [SerializeField] Image m_objectTextImgRibbon;
        [SerializeField] Sprite m_boxSpriteActive;
        [SerializeField] Sprite m_boxSpriteInactive;

        private Sprite m_objectTextSprite;

        /// <summary>
        /// Seconds since the last swap; grows only while the ribbon is active in the hierarchy.
        /// </summary>
        private float m_timer = 0f;
        private float m_timerToSwapText = 4f;

        private bool m_isNumberShowing = false;
        private int bigFontSize = 32;
        private int smallFontSize = 28;
        private float smallLineSpacing = 0.87f;

        #endregion

        #region Init
        #endregion

        #region Life Cycle

        /// <summary>
        /// The key stays the warehouse key while the money is displayed, because only
        /// m_objText.text is replaced, so this check keeps alternating the two every four seconds.
        /// </summary>
        private void Update()
        {
            //If the Contemplation Text is shown, start timer for changing to ItemCount
            if (m_localizedObjText.Key == "GAME_UI_INVENTORY_WAREHOUSE" && m_timer > m_timerToSwapText)
            {
                SwapText();
            }
            else if (m_objectTextImgRibbon.gameObject.activeInHierarchy)
            {
                m_timer += Time.deltaTime;
            }
        }

        #endregion

        #region Methods

        public void SetObjectImg(Sprite objSprite)
        {
            m_objectImg.sprite = objSprite;
        }

        public void SetObjectText(string objText)
        {
            // The length test applies to the key, not the translated text: a 20-character key gets
            // size 28 and spacing 0.87, a 10-character key size 32 and spacing 1.
            if (objText != null && (objText.Length >= 18))
            {
                m_objText.fontSize = smallFontSize;
                m_objText.lineSpacing = smallLineSpacing;
                m_localizedObjText.Key = objText;
            }
            else if (objText != null)
            {
                m_objText.fontSize = bigFontSize;
                m_objText.lineSpacing = 1f;
                m_localizedObjText.Key = objText;
            }
            else
            {
                m_objText.text = string.Empty;
                m_localizedObjText.Key = string.Empty;
            }
        }

        public override void SetActive()
        {
            m_boxImg.sprite = m_boxSpriteActive;
            m_isNumberShowing = false;
            m_objectTextImgRibbon.gameObject.SetActive(true);
        }

        public override void SetInactive()
        {
            // Puts text alpha back to 1 in case the slot is deactivated partway through a fade.
            m_objText.color = new Color(m_objText.color.r, m_objText.color.g, m_objText.color.b, 1f);
            m_boxImg.sprite = m_boxSpriteInactive;
            m_timer = 0f;

            if (m_localizedObjText.Key == "GAME_UI_INVENTORY_WAREHOUSE")
                m_localizedObjText.Key = "GAME_UI_INVENTORY_WAREHOUSE";

            m_objectTextImgRibbon.gameObject.SetActive(false);
        }

        /// <summary>
        /// Each swap fades out over 0.8 s, changes the text in the completion callback, then fades
        /// back in over 0.8 s. The flag flips at once, not when the fade ends.
        /// </summary>
        private void SwapText()
        {
            m_timer = 0f;

            if (m_isNumberShowing)
            {
                m_objText.DOFade(0f, 0.8f).SetEase(Ease.InOutSine).OnComplete(() =>
                {
                    m_localizedObjText.Key = "GAME_UI_INVENTORY_WAREHOUSE";
                    m_objText.DOFade(1f, 0.8f).SetEase(Ease.InOutSine);
                });

                m_isNumberShowing = !m_isNumberShowing;
            }
            else
            {
                m_objText.DOFade(0f, 0.8f).SetEase(Ease.InOutSine).OnComplete(() =>
                {
                    m_objText.text = InventoryModel.Instance.Money.ToString() + " £";
                    m_objText.DOFade(1f, 0.8f).SetEase(Ease.InOutSine);
                });

                m_isNumberShowing = !m_isNumberShowing;
            }
        }

        #endregion
    }
}
