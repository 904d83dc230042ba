/*
 * Drives one save-slot entry in the load menu: it fills the entry from a saved-file record and
 * runs its DOTween fades, scales and colour changes. Once its options are shown, a highlight image
 * moves between two anchor positions, and hasChangedPosition tracks which option is selected.
 * Deletion goes through an Animator trigger; the caller's callback is stored until
 * CallDeleteCallback runs it. Start must run before ShowOptions, HideOptions, HighlightOTherOption
 * or DeleteFile, because they use the references it caches.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Unwilling.Menu;
using Unwilling.Timer;
using static Unwilling.UI.UIExtensions;
using Unwilling.Utils;

namespace Unwilling.LoadMenu
{
    public class LoadGameIndividualFile : MonoBehaviour
    {
        [SerializeField]
        private Image m_background = null;

        [SerializeField]
        private Image m_highlightedBackground = null;

        [SerializeField]
        private CanvasGroup m_canvasGroup = null;

        [SerializeField]
        private Image m_arthurGenderSprite = null;

        [SerializeField]
        private MenuText m_playerNameText = null;

        [SerializeField]
        private MenuText m_hourAndDayText = null;

        [SerializeField]
        private MenuText m_dayTranslatedText = null;

        // options stuff
        [SerializeField]
        private Image m_highlightOption = null;

        /// <summary>
        /// Cached in Start from m_highlightOption, so the highlight can be moved by position
        /// without repeated GetComponent calls.
        /// </summary>
        private RectTransform m_highlightRectTransf;

        /// <summary>
        /// False while the highlight sits at m_highlightPositions[0] and true while it sits at [1].
        /// ShowOptions resets it, and each HighlightOTherOption call flips it.
        /// </summary>
        private bool hasChangedPosition;

        /// <summary>
        /// Needs at least two entries: index 0 is the load option's spot and index 1 is the delete
        /// option's spot.
        /// </summary>
        [SerializeField]
        private RectTransform[] m_highlightPositions = null;

        [SerializeField]
        private Image m_loadGameIcon = null;

        [SerializeField]
        private Text m_loadGameText = null;

        [SerializeField]
        private Image m_deleteGameIcon = null;

        [SerializeField]
        private Text m_deleteFileText = null;

        /// <summary>
        /// Index 0 is used when isCharacterMale is false and index 1 when it is true, so the array
        /// needs two sprites.
        /// </summary>
        [SerializeField]
        private Sprite[] m_genderSprites = null;

        private Animator m_fileAnimator;
        /// <summary>
        /// Set by DeleteFile and cleared by SetToIdle, which fires the trigger again only if a
        /// delete was started.
        /// </summary>
        private bool m_isDeleted;
        /// <summary>
        /// Holds DeleteFile's callback until CallDeleteCallback runs it, so it fires at most once
        /// per delete.
        /// </summary>
        private UIAnimComplete deleteAnimationComplete = null;

        private int timeHour;
        private int timeMinutes;

        private void Start()
        {
            m_fileAnimator = GetComponent<Animator>();
            m_highlightRectTransf = m_highlightOption.GetComponent<RectTransform>();
        }

        /// <summary>
        /// The time label is the day, two spaces, then zero-padded hour and minutes, so day 3 at
        /// 7:05 shows "3  07 : 05".
        /// </summary>
        public void SetSaveData(LoadGameModel.RuntimeSavedFiles fileSaved)
        {
            if (fileSaved.isCharacterMale)
            {
                m_arthurGenderSprite.sprite = m_genderSprites[1];
            }
            else
            {
                m_arthurGenderSprite.sprite = m_genderSprites[0];
            }

            m_playerNameText.SetText(fileSaved.characterName);

            timeHour = Singleton<GlobalTime>.Instance.GetHourFromSecondsSaved(fileSaved.savedTime);
            timeMinutes = Singleton<GlobalTime>.Instance.GetMinutesFromSecondsSaved(fileSaved.savedTime);

            m_hourAndDayText.SetText(fileSaved.savedDay.ToString() + "  " + timeHour.ToString("D2") + " : " + timeMinutes.ToString("D2"));
        }

        /// <summary>
        /// Puts the highlight back on the load option and clears hasChangedPosition, so the next
        /// HighlightOTherOption moves it to delete. The callback runs when the 0.2 s delete-text
        /// fade completes.
        /// </summary>
        public void ShowOptions(UIAnimComplete callback = null)
        {
            m_highlightRectTransf.position = m_highlightPositions[0].position;
            hasChangedPosition = false;

            m_loadGameIcon.DOFade(1f, 0.2f).SetEase(Ease.InOutSine);
            m_loadGameText.DOFade(1f, 0.2f).SetEase(Ease.InOutSine);
            m_deleteGameIcon.DOFade(1f, 0.2f).SetEase(Ease.InOutSine);
            m_highlightOption.DOFade(1f, 0.2f).SetEase(Ease.InOutSine);
            m_loadGameText.GetComponent<RectTransform>().DOScale(1.2f, 0.15f).SetEase(Ease.InOutSine);
            m_loadGameIcon.GetComponent<RectTransform>().DOScale(1.2f, 0.15f).SetEase(Ease.InOutSine);
            m_deleteFileText.DOFade(1f, 0.2f).SetEase(Ease.InOutSine).OnComplete(() =>
            {
                if (callback != null)
                {
                    callback();
                }
            });
        }

        /// <summary>
        /// Does not reset hasChangedPosition; ShowOptions does that. The highlight snaps back to
        /// position 0 only after the 0.15 s delete-text fade-out completes, so the jump happens
        /// while the highlight is hidden.
        /// </summary>
        public void HideOptions(UIAnimComplete callback = null)
        {
            m_loadGameIcon.DOFade(0f, 0.15f).SetEase(Ease.InOutSine);
            m_loadGameText.DOFade(0f, 0.15f).SetEase(Ease.InOutSine);
            m_deleteGameIcon.DOFade(0f, 0.15f).SetEase(Ease.InOutSine);
            m_highlightOption.DOFade(0f, 0.2f).SetEase(Ease.InOutSine);
            m_loadGameText.GetComponent<RectTransform>().DOScale(1f, 0.15f).SetEase(Ease.InOutSine);
            m_loadGameIcon.GetComponent<RectTransform>().DOScale(1f, 0.15f).SetEase(Ease.InOutSine);
            m_deleteFileText.GetComponent<RectTransform>().DOScale(1f, 0.15f).SetEase(Ease.InOutSine);
            m_deleteGameIcon.GetComponent<RectTransform>().DOScale(1f, 0.15f).SetEase(Ease.InOutSine);
            m_deleteFileText.DOFade(0f, 0.15f).SetEase(Ease.InOutSine).OnComplete(() =>
            {
                m_highlightRectTransf.position = m_highlightPositions[0].position;
                if (callback != null)
                {
                    callback();
                }
            });
        }

        /// <summary>
        /// The animation is started by the "Delete" trigger. The callback is only kept here and
        /// runs once CallDeleteCallback is called.
        /// </summary>
        public void DeleteFile(UIAnimComplete callback = null)
        {
            deleteAnimationComplete = callback;
            m_isDeleted = true;
            m_fileAnimator.SetTrigger("Delete");
        }

        public void SetToIdle()
        {
            if (m_isDeleted)
            {
                m_isDeleted = !m_isDeleted;
                m_fileAnimator.SetTrigger("Delete");
            }
        }

        /// <summary>
        /// Clearing the field after the call means repeated calls do nothing until DeleteFile
        /// stores a new callback.
        /// </summary>
        public void CallDeleteCallback()
        {
            if (deleteAnimationComplete != null)
            {
                deleteAnimationComplete();
                deleteAnimationComplete = null;
            }
        }

        /// <summary>
        /// Grows the newly selected option to 1.2 and shrinks the other to 1. The highlight fades
        /// out over 0.15 s, moves while invisible, then fades back in over 0.15 s.
        /// </summary>
        public void HighlightOTherOption(UIAnimComplete callback = null)
        {
            if (hasChangedPosition)
            {
                m_loadGameText.GetComponent<RectTransform>().DOScale(1.2f, 0.15f).SetEase(Ease.InOutSine);
                m_loadGameIcon.GetComponent<RectTransform>().DOScale(1.2f, 0.15f).SetEase(Ease.InOutSine);
                m_deleteFileText.GetComponent<RectTransform>().DOScale(1f, 0.15f).SetEase(Ease.InOutSine);
                m_deleteGameIcon.GetComponent<RectTransform>().DOScale(1f, 0.15f).SetEase(Ease.InOutSine);
                m_highlightRectTransf.GetComponent<Image>().DOFade(0f, 0.15f).SetEase(Ease.InOutSine).OnComplete(() =>
                {
                    m_highlightRectTransf.position = m_highlightPositions[0].position;
                    m_highlightRectTransf.GetComponent<Image>().DOFade(1f, 0.15f).SetEase(Ease.InOutSine);
                });
            }
            else
            {
                m_loadGameText.GetComponent<RectTransform>().DOScale(1f, 0.15f).SetEase(Ease.InOutSine);
                m_loadGameIcon.GetComponent<RectTransform>().DOScale(1f, 0.15f).SetEase(Ease.InOutSine);
                m_deleteFileText.GetComponent<RectTransform>().DOScale(1.2f, 0.15f).SetEase(Ease.InOutSine);
                m_deleteGameIcon.GetComponent<RectTransform>().DOScale(1.2f, 0.15f).SetEase(Ease.InOutSine);
                m_highlightRectTransf.GetComponent<Image>().DOFade(0f, 0.15f).SetEase(Ease.InOutSine).OnComplete(() =>
                {
                    m_highlightRectTransf.position = m_highlightPositions[1].position;
                    m_highlightRectTransf.GetComponent<Image>().DOFade(1f, 0.15f).SetEase(Ease.InOutSine);
                });
            }

            // The flip happens straight away, not when the tweens finish, so a second call within
            // 0.3 s starts from the new state.
            hasChangedPosition = !hasChangedPosition;

            // 0.3 s equals the 0.15 s fade-out plus the 0.15 s fade-in, so the callback runs
            // roughly when the highlight is visible again.
            DOTween.Sequence().AppendInterval(0.3f).AppendCallback(() =>
            {
                if (callback != null)
                {
                    callback();
                }
            });
        }

        /// <summary>
        /// speed is the tween duration in seconds, not a rate.
        /// </summary>
        public void FadeFileToValue(float value, float speed)
        {
            m_canvasGroup.DOFade(value, speed).SetEase(Ease.InOutSine);
        }

        public void HighlightFile()
        {
            m_highlightedBackground.DOFade(1f, 0.4f).SetEase(Ease.InOutSine);
        }

        public void UnhilightFile()
        {
            m_highlightedBackground.DOFade(0f, 0.4f).SetEase(Ease.InOutSine);
        }

        /// <summary>
        /// colorToChange is a grey level on a 0–255 scale. For example, 128 gives 128/255 ≈ 0.502
        /// on each of R, G and B, with alpha 1, tweened over 0.5 s.
        /// </summary>
        public void ChangeColor(float colorToChange)
        {
            m_background.DOColor(new Color(colorToChange/255f, colorToChange/255f, colorToChange/255f), 0.5f).SetEase(Ease.InOutSine);
            m_arthurGenderSprite.DOColor(new Color(colorToChange / 255f, colorToChange / 255f, colorToChange / 255f), 0.5f).SetEase(Ease.InOutSine);
            m_playerNameText.SetTextColor(new Color(colorToChange / 255f, colorToChange / 255f, colorToChange / 255f), 0.5f);
            m_hourAndDayText.SetTextColor(new Color(colorToChange / 255f, colorToChange / 255f, colorToChange / 255f), 0.5f);
            m_dayTranslatedText.SetTextColor(new Color(colorToChange / 255f, colorToChange / 255f, colorToChange / 255f), 0.5f);
        }
    }
}
