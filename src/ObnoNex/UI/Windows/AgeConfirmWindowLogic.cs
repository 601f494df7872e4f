/*
 * Age gate keypad. Digits come from the public EnterNumber, Erase and Enter methods, or from
 * keyboard keys read in Update, and are appended to a display of at most three characters. Enter
 * parses the text and accepts only values from 1 to 100. It then stores the age, reports it to
 * analytics, saves, closes the window and loads the main scene. The intro button is interactable
 * only while the display holds at least one digit.
 */
using UnityEngine;
using UnityEngine.UI;

using ObnoNex.AppManager;
using ElmeNex.Core.Utils;
using ObnoNex.Menu.Loading;

namespace ObnoNex.UI.Windows
{
  public class AgeConfirmWindowLogic : WindowLogic
  {
    public Text display;

    public Button[] numericButtons;

    public Button backButton;

    public Button introButton;

    private void OnEnable()
    {
      display.text = string.Empty;

      CheckIntroButtonEnabled();
    }

    private void Update()
    {
      // Only the first matching key in this chain is handled per frame, so two digits pressed in
      // the same frame add just one.
      if ((Input.GetKeyDown(KeyCode.Alpha0)) || (Input.GetKeyDown(KeyCode.Keypad0)))
      {
        EnterNumber(0);
      }
      else if ((Input.GetKeyDown(KeyCode.Alpha1)) || (Input.GetKeyDown(KeyCode.Keypad1)))
      {
        EnterNumber(1);
      }
      else if ((Input.GetKeyDown(KeyCode.Alpha2)) || (Input.GetKeyDown(KeyCode.Keypad2)))
      {
        EnterNumber(2);
      }
      else if ((Input.GetKeyDown(KeyCode.Alpha3)) || (Input.GetKeyDown(KeyCode.Keypad3)))
      {
        EnterNumber(3);
      }
      else if ((Input.GetKeyDown(KeyCode.Alpha4)) || (Input.GetKeyDown(KeyCode.Keypad4)))
      {
        EnterNumber(4);
      }
      else if ((Input.GetKeyDown(KeyCode.Alpha5)) || (Input.GetKeyDown(KeyCode.Keypad5)))
      {
        EnterNumber(5);
      }
      else if ((Input.GetKeyDown(KeyCode.Alpha6)) || (Input.GetKeyDown(KeyCode.Keypad6)))
      {
        EnterNumber(6);
      }
      else if ((Input.GetKeyDown(KeyCode.Alpha7)) || (Input.GetKeyDown(KeyCode.Keypad7)))
      {
        EnterNumber(7);
      }
      else if ((Input.GetKeyDown(KeyCode.Alpha8)) || (Input.GetKeyDown(KeyCode.Keypad8)))
      {
        EnterNumber(8);
      }
      else if ((Input.GetKeyDown(KeyCode.Alpha9)) || (Input.GetKeyDown(KeyCode.Keypad9)))
      {
        EnterNumber(9);
      }
      else if (Input.GetKeyDown(KeyCode.Backspace))
      {
        Erase();
      }
      else if ((Input.GetKeyDown(KeyCode.KeypadEnter)) || (Input.GetKeyDown(KeyCode.Return)))
      {
        Enter();
      }
    }

    public void EnterNumber(int number)
    {
      // Input is capped at three digits, enough for 100; a fourth press is ignored but still
      // rechecks the intro button.
      if (display.text.Length < 3)
      {
        display.text += number.ToString();        
      }

      CheckIntroButtonEnabled();
    }

    public void Erase()
    {
      if (display.text.Length > 0)
      {
        display.text = display.text.Remove(display.text.Length - 1, 1);
      }

      CheckIntroButtonEnabled();
    }

    public void Enter()
    {
      if (display.text.Length <= 0)
      {
        return;
      }

      // The text holds at most three appended digits, so "007" parses to 7 and "000" to 0, which
      // the range check below then rejects.
      int ageConfirmed = int.Parse(display.text);

      if ((ageConfirmed <= 0) || (ageConfirmed > 100))
      {
        return;
      }

      Singleton<DordaTo>.Instance.memoryCard.user.SetAge(ageConfirmed);
      Singleton<DordaTo>.Instance.analyticsController.SendAgeGate(ageConfirmed);

      // Saving happens before leaving so the stored age is written before the window closes and
      // the next scene loads.
      Save();

      Singleton<WindowManager>.Instance.Back(true, NavigationActionPriority.ExecuteIfReady);
			
		  LoadingScreen.Instance.LoadScene("1_Main", ScreenOrientation.Portrait, -1, true, true);
		}

    private void CheckIntroButtonEnabled()
    {
      if (display.text.Length <= 0)
      {
        introButton.interactable = false;
      }
      else
      {
        introButton.interactable = true;
      }
    }

    private void Save()
    {
      Singleton<DordaTo>.Instance.SaveGame(false, null);
    }
	}
}
