/*
 * Left-hand speaker without character swapping; its Swap only logs an error and still invokes the
 * callback, so waiting callers continue.
 */
using UnityEngine;

namespace Unwilling.UI.Dialogue
{
    public class SpeakerL : Speaker
    {
        public override void Swap(string characterName, float speedRegulator, Sprite characterSprite, Sprite characterClosedEyes, UIExtensions.UIAnimComplete callback = null)
        {
            Debug.LogError("You should not call the Swap method for the LEFT speaker.");
            if (callback != null)
            {
                callback();
            }
        }
    }
}
