/*
 * Holds the completion callback for a newspaper page turn and fires it from one of two public end
 * hooks, AnimationOpenFinished or AnimationCloseFinished. Which hook fires depends on what
 * SetCallbackAnimation last recorded; the other hook does nothing. NewspaperManager calls
 * SetCallbackAnimation just before setting each Animator trigger.
 */
using static Unwilling.UI.UIExtensions;
using UnityEngine;

namespace Unwilling.UI.Newspaper
{
  public class NewspaperObject : MonoBehaviour
  {
    private UIAnimComplete animComplete;
    private enum NewspaperState { OPENING,CLOSING,IDLE }
    private NewspaperState m_newspaperState = NewspaperState.IDLE;
    // Use this for initialization
    void Start()
    {
  
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void AnimationOpenFinished()
    {
      if(m_newspaperState == NewspaperState.OPENING)
      {
        if(animComplete != null)
        {
          animComplete();
        }
      }

    }

    public void AnimationCloseFinished()
    {
      if(m_newspaperState == NewspaperState.CLOSING)
      {
        if (animComplete != null)
        {
          animComplete();
        }
      }
     
    }

    /// <summary>
    /// Maps direction and the page before the turn to the expected end: right from 0 or 1 and left
    /// from 0 wait for the open end, while right from 2 and left from 1 or 2 wait for the close
    /// end. Unknown values keep the previous expectation, but the callback is replaced either way
    /// and is not cleared after firing.
    /// </summary>
    public void SetCallbackAnimation(string directionToPass, int currentPage,UIAnimComplete callback = null )
    {
      switch (directionToPass)
      {
        case "right":
          switch (currentPage)
          {
            case 0:
              m_newspaperState = NewspaperState.OPENING;
              break;
            case 1:
              m_newspaperState = NewspaperState.OPENING;
              break;
            case 2:
              m_newspaperState = NewspaperState.CLOSING;
              break;
            default:
              break;
          }

          break;
        case "left":
          switch(currentPage)
          {
            case 0:
              m_newspaperState = NewspaperState.OPENING;
              break;
            case 1:
              m_newspaperState = NewspaperState.CLOSING;
              break;
            case 2:
              m_newspaperState = NewspaperState.CLOSING;
              break;
            default:
              break;
          }
          break;
        default:
          break;
      }
      animComplete = callback;

    }
  }
}
