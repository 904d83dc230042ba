/*
 * Drives a page-flip animation through an Animator trigger and reports its progress. FlipUp or
 * FlipDown stores up to three completion callbacks, makes the Image opaque white and fires the
 * matching trigger. During the flip, PageFlipMaskPos records an index that MaskYPos exposes, and
 * CommercePage reads it each frame to size its mask. EndMaskAnim runs the two page callbacks and
 * resets the index to -1, which makes that reader stop resizing. EndAnim hides the Image again and
 * runs the final callback, and EndBothAnims does both, mask first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Unwilling.UI.Commerce
{
    public class CommercePageFlip : MonoBehaviour
    {
        #region Private Vars
        [SerializeField]
        private List<Transform> m_maskPositions = new List<Transform>();

        private UIExtensions.UIAnimComplete animCompletePage1;
        private UIExtensions.UIAnimComplete animCompletePage2;
        private UIExtensions.UIAnimComplete pageAnimComplete;
        /// <summary>
        /// Holds 0 until PageFlipMaskPos first runs, and -1 after EndMaskAnim; CommercePage uses it
        /// as an index into a two-entry height list.
        /// </summary>
        private int m_currentYPos;

        private Animator m_animator;
        private Image m_image;
        #endregion

        #region Public Properties
        public int MaskYPos
        {
            get
            {
                return this.m_currentYPos;
            }
        }
        #endregion

        #region Unity Callbacks
        private void Awake()
        {
            this.m_animator = this.GetComponent<Animator>();
            this.m_image = this.GetComponent<Image>();
            // Alpha 0 keeps the flip image invisible until a flip starts and whitens it.
            this.m_image.color = new Color(1, 1, 1, 0);
        }
        #endregion

        #region Public Methods
        public void FlipUp(UIExtensions.UIAnimComplete _animCompletePage1 = null, UIExtensions.UIAnimComplete _animCompletePage2 = null, UIExtensions.UIAnimComplete _pageAnimCompleteCallback = null)
        {
            // A new flip replaces any callbacks still pending from an earlier one. Nulls are
            // allowed, since each callback is checked before it is invoked.
            this.animCompletePage1 = _animCompletePage1;
            this.animCompletePage2 = _animCompletePage2;
            this.pageAnimComplete = _pageAnimCompleteCallback;

            this.m_image.color = Color.white;
            this.m_animator.SetTrigger("Flip_Page_Up");
        }

        public void FlipDown(UIExtensions.UIAnimComplete _animCompletePage1 = null, UIExtensions.UIAnimComplete _animCompletePage2 = null, UIExtensions.UIAnimComplete _pageAnimCompleteCallback = null)
        {
            this.animCompletePage1 = _animCompletePage1;
            this.animCompletePage2 = _animCompletePage2;
            this.pageAnimComplete = _pageAnimCompleteCallback;

            this.m_image.color = Color.white;
            this.m_animator.SetTrigger("Flip_Page_Down");
        }
        #endregion

        #region callback functions
        /// <summary>
        /// Pages the flip mask position.
        /// </summary>
        /// <param name="pos">Position.</param>
        private void PageFlipMaskPos(int pos)
        {
            this.m_currentYPos = pos;
        }

        /// <summary>
        /// Ends the mask animation.
        /// </summary>
        private void EndMaskAnim()
        {
            if (this.animCompletePage1 != null)
                this.animCompletePage1();

            if (this.animCompletePage2 != null)
                this.animCompletePage2();

            // Setting -1 after the callbacks tells CommercePage.AnimMask to stop changing the page
            // height.
            this.m_currentYPos = -1;
        }

        /// <summary>
        /// Ends the animation.
        /// </summary>
        private void EndAnim()
        {
            this.m_image.color = new Color(1, 1, 1, 0);

            if (this.pageAnimComplete != null)
                this.pageAnimComplete();
        }

        private void EndBothAnims()
        {
            this.EndMaskAnim();
            this.EndAnim();
        }

        #endregion
    }
}
