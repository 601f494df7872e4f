// Stand-in for the Unity player: the scene "1_AgeGate" (DordaTo.AGEGATE_SCENE). The age gate's state machine opens the
// age keypad window once the game is ready; the scene holds that window (named after its WindowId, with its keypad
// wired) and, over it, the terms form that shows until the terms are accepted.
using ObnoNex.AppManager;
using ObnoNex.UI.Windows;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace StandInPlayer
{
    public static class Scene1AgeGate
    {
        [Scene(DordaTo.AGEGATE_SCENE)]
        private static void Build(Scene scene)
        {
            Make.MainCamera();

            AgeGateFSM fsm = Make.Obj<AgeGateFSM>("AgeGateFSM");
            fsm.menuState = new AgeGateFSM.MenuState();

            Canvas canvas = Make.Canvas("AgeGateCanvas");
            BuildAgeConfirm(canvas.gameObject);
            BuildTerms(Make.Canvas("TermsCanvas", null, 10).gameObject);
        }

        /// <summary>The keypad: digits 0-9, erase and enter.</summary>
        private static void BuildAgeConfirm(GameObject canvas)
        {
            GameObject window = Make.Panel(WindowId.AgeConfirmMain.ToString(), canvas);
            AgeConfirmWindowLogic logic = window.Add<AgeConfirmWindowLogic>();
            Loc.Label(window, "Title", "agegate_title");
            logic.display = Make.Label(window, "display", string.Empty);
            GameObject keypad = Make.Panel("Keypad", window);
            logic.numericButtons = new Button[10];
            for (int i = 0; i < 10; i++)
            {
                int digit = i;
                logic.numericButtons[i] = Make.Button(keypad, digit.ToString(), digit.ToString(), () => logic.EnterNumber(digit));
            }
            logic.backButton = Loc.Button(keypad, "backButton", "agegate_erase", logic.Erase);
            logic.introButton = Loc.Button(keypad, "introButton", "agegate_enter", logic.Enter);
        }

        /// <summary>
        /// The legal form, its backdrop over the keypad: the terms text and the toggle that accepts them, drawn unticked as a
        /// terms form is, its changes sent to AcceptTerms (whose first tick hides the form).
        /// </summary>
        private static void BuildTerms(GameObject canvas)
        {
            AcceptTerms terms = canvas.Add<AcceptTerms>();
            GameObject form = Make.Panel("LegalForm", canvas);
            form.Add<Image>();
            terms.legalForm = form;
            Loc.Label(form, "Text", "terms_text");
            Toggle accept = Make.Obj("AcceptToggle", form, typeof(RectTransform)).Add<Toggle>();
            accept.isOn = false;
            Loc.Label(accept.gameObject, "Label", "terms_accept");
            accept.onValueChanged.AddListener(terms.OnToggleValueChanged);
        }
    }
}
