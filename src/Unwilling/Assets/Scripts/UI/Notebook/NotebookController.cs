/*
 * Runs the notebook screen. ShowNotebook pauses the global timer, loads mission data from
 * NotebookModel, hands it to NotebookView and enables input once the view's show animation ends.
 * While UIManager reports NOTEBOOK, Update drives a state machine that reads input only in READING
 * or DESCRIPTION and only while m_allowInput is true. Closing saves the same list back to the
 * model, then unpauses time and calls the stored callback after the view's hide animation.
 */
using DG.Tweening;
using FMODUnity;
using System.Collections.Generic;
using Unwilling.Environment;
using Unwilling.Hud;
using Unwilling.Input;
using Unwilling.UI.Pause;
using Unwilling.Utils;
using UnityEngine;
using static Unwilling.UI.UIExtensions;

namespace Unwilling.UI.Notebook
{
  public class NotebookController : MonoBehaviour
  {
    private UIAnimComplete notebookClosedCallback;

    [SerializeField]
    private NotebookModel m_notebookModel;

    [SerializeField]
    private NotebookView m_notebookView;

    [SerializeField]
    private DocumentScrollText m_documentScrollText;

    [SerializeField]
    [EventRef]
    private string m_nextPageNotebookInterfaceSound;

    /// <summary>
    /// The list loaded in ShowNotebook, handed to the view and passed back to SaveNotebookData on
    /// close.
    /// </summary>
    private List<NotebookModel.NotebookMissionDataView> m_notebookDataView;
    private enum NotebookState { HIDDEN,IN_TRANSITION,READING,IDLE,DESCRIPTION };
    private NotebookState m_notebookState;
    /// <summary>
    /// Index of the selected mission in m_notebookDataView, kept within 0..Count-1 by MoveUp and
    /// MoveDown.
    /// </summary>
    private int m_selectedObjIndex;

    /// <summary>
    /// False during show/hide and mission-selection animations, so a press cannot start another
    /// selection before the view calls AllowInput.
    /// </summary>
    private bool m_allowInput = false;

    private void Update()
    {
     
      if(Singleton<UIManager>.Instance.State == UIManager.UIState.NOTEBOOK)
      {
        UpdateNotebookState();
      }
    }

    public void ShowNotebook(UIAnimComplete callback = null)
    {
      Singleton<Timer.GlobalTime>.Instance.SetTimePaused(true);
      notebookClosedCallback = callback;
      m_notebookState = NotebookState.IN_TRANSITION;
      m_selectedObjIndex = 0;

      m_notebookDataView = m_notebookModel.LoadNotebook();
      m_notebookView.SetMissionData(m_selectedObjIndex, m_notebookDataView);
      m_notebookView.ShowNotebookInterface(() =>
      {
        m_notebookState = NotebookState.READING;
        m_allowInput = true;

      });
    }

    /// <summary>
    /// Input is blocked and data saved before the hide animation starts; the timer unpause and the
    /// callback wait for that animation to finish.
    /// </summary>
    private void HideNotebook()
    { 
      m_notebookState = NotebookState.IN_TRANSITION;
      m_allowInput = false;
      m_notebookModel.SaveNotebookData(m_notebookDataView);

      PauseController.EvCloseGame();
      m_notebookView.HideNotebookInterface(() =>
      {
        Singleton<Timer.GlobalTime>.Instance.SetTimePaused(false);
        m_notebookState = NotebookState.HIDDEN;
        if (notebookClosedCallback != null)
        {
          notebookClosedCallback();
        }
      });
    }

    private void UpdateNotebookState()
    {
      switch (m_notebookState)
      {
        case NotebookState.HIDDEN:
          break;
        case NotebookState.IN_TRANSITION:
          break;
        case NotebookState.READING:
          if (m_allowInput)
          {
            CheckForInput();
          }
          break;
        case NotebookState.IDLE:
          break;
        case NotebookState.DESCRIPTION:
          if (m_allowInput)
          {
            CheckForInputInDescription();
          }
          break;
      }
    }

    /// <summary>
    /// The branches are exclusive, so at most one action per frame. Down calls MoveUp and Up calls
    /// MoveDown; MoveUp raises the index, so Down selects the next mission. X and B both close the
    /// notebook.
    /// </summary>
    private void CheckForInput()
    {
      if(InputRewiredManager.Instance.Y_ButtonPressed)
      {
      }
      else if(InputRewiredManager.Instance.Down_KeyPressed)
      {
        MoveUp();
      }
      else if (InputRewiredManager.Instance.Up_KeyPressed)
      {
        MoveDown();
      }
      else if (InputRewiredManager.Instance.Right_KeyPressed || InputRewiredManager.Instance.RIGHT_BUMPER_ButtonPressed)
      {
        GoToNextPage();
      }
      else if (InputRewiredManager.Instance.Left_KeyPressed || InputRewiredManager.Instance.LEFT_BUMPER_ButtonPressed)
      {
        GoToPreviousPage();
      }
      else if (InputRewiredManager.Instance.X_ButtonPressed)
      {
        Close();
      }
      else if(InputRewiredManager.Instance.B_ButtonPressed)
      {
        Close();
      }
    }

    private void CheckForInputInDescription()
    {
      if (InputRewiredManager.Instance.B_ButtonPressed || InputRewiredManager.Instance.Y_ButtonPressed)
      {
        HideDescription();
      }
      else if (InputRewiredManager.Instance.Right_KeyPressed || InputRewiredManager.Instance.RIGHT_BUMPER_ButtonPressed)
      {
        GoToNextPage();
      }
      else if (InputRewiredManager.Instance.Left_KeyPressed || InputRewiredManager.Instance.LEFT_BUMPER_ButtonPressed)
      {
        GoToPreviousPage();
      }
    }

    /// <summary>
    /// IDLE while the scroll panel animates, so no branch reads input until DESCRIPTION is set.
    /// </summary>
    private void ShowDescription()
    {
      m_notebookState = NotebookState.IDLE;
      m_documentScrollText.ShowScrollText(() =>
      {
        m_notebookState = NotebookState.DESCRIPTION;
      });
    }

    private void HideDescription()
    {
      m_notebookState = NotebookState.IDLE;
      m_documentScrollText.HideScrollText(() =>
      {
        m_notebookState = NotebookState.READING;
      });
    }

    /// <summary>
    /// Increments only while below Count-1; with 4 missions, index 3 is the end and further presses
    /// do nothing. Input stays off until the view's SelectNextMission calls AllowInput.
    /// </summary>
    private void MoveUp()
    {
      if (m_selectedObjIndex < m_notebookDataView.Count - 1)
      {
        m_selectedObjIndex++;
        m_allowInput = false;
        m_notebookView.SelectNextMission(AllowInput);
      }
      else
      {

      }
    }

    private void MoveDown()
    {
      if (m_selectedObjIndex > 0)
      {
        m_selectedObjIndex--;
        m_allowInput = false;
        m_notebookView.SelectPreviousMission(AllowInput);
      }
      else
      {
      
      }
    }

    /// <summary>
    /// Page turns leave input enabled, unlike mission selection.
    /// </summary>
    private void GoToNextPage()
    {
      m_notebookView.SelectNextPage();
      RuntimeManager.PlayOneShot(m_nextPageNotebookInterfaceSound);
    }

    private void GoToPreviousPage()
    {
      m_notebookView.SelectPreviousPage();
      RuntimeManager.PlayOneShot(m_nextPageNotebookInterfaceSound);
    }

    private void Close()
    {
      HideNotebook();
    }

    private void AllowInput()
    {
      m_allowInput = true;
    }
  }
}
