/*
 * Fills a generic two-button dialog from its WindowContext. Each context maps to localization keys
 * for the title, the body and the two buttons, and the quit-level and retry contexts take the body
 * key from the first configuration parameter. Text goes to the TextMeshPro fields when the
 * localization is Romanic and to the legacy Text fields otherwise, and the other set is hidden.
 * OnEnter fires after the text has been set.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;

namespace ObnoNex.UI.PopUps
{
    public class DialogViewConfigurator : WindowViewConfigurator
    {

        [Space(5)][Header("References")]
        public TextMeshProUGUI dialogUpperText; 
        public TextMeshProUGUI dialogText;
        public TextMeshProUGUI yesText;
        public TextMeshProUGUI noText;
 
        public Text dialogUpperTextNonRomanic;
        public Text dialogTextNonRomanic;
        public Text yesTextNonRomanic;
        public Text noTextNonRomanic;

        public UnityEvent OnEnter;


        /// <summary>
        /// Each of these constants is a localization key passed to localization.Get, not text shown
        /// as it is.
        /// </summary>
        private const string DIALOG_EXITAPP_TITLE = "dialog_exit_app_title";
        private const string DIALOG_EXITAPP_TEXT = "dialog_exit_app_text";
        private const string DIALOG_EXITAPP_BUTTON_YES = "yes";
        private const string DIALOG_EXITAPP_BUTTON_NO = "no";

        private const string DIALOG_NO_POSSIBLE_MATCHES_TITLE = "dialog_no_possible_matches_title";
        private const string DIALOG_NO_POSSIBLE_MATCHES_TEXT = "dialog_no_possible_matches";


        private const string DIALOG_QUIT_LEVEL_TITLE = "dialog_quit_game_title";

        private const string DIALOG_RETRY_LEVEL_TITLE = "dialog_retry_level_title";
        private const string DIALOG_RETRY_LEVEL_TEXT = "dialog_retry_level_text";

        private const string DIALOG_BUTTON_END = "dialog_button_end";
        private const string DIALOG_BUTTON_RESTART = "retry";
        private const string DIALOG_BUTTON_PLAY = "button_play";

        private const string DIALOG_QUITAPP_TITLE = "dialog_quit_app_title";
        private const string DIALOG_QUITAPP_TEXT = "dialog_quit_app_text";
        private const string DIALOG_QUITAPP_BUTTON_YES = "yes";
        private const string DIALOG_QUITAPP_BUTTON_NO = "no";

        protected override void DynamicConfigure(WindowViewConfiguration configuration)
        {
            // A context not listed below leaves all four keys empty, and only the title is guarded
            // against an empty key.
            string title = string.Empty;
            string text = string.Empty;
            string yes = string.Empty;
            string no = string.Empty;

            switch (configuration.Context)
            {
                case WindowContext.Dialog_ExitApp:
                    title = DIALOG_EXITAPP_TITLE;
                    text = DIALOG_EXITAPP_TEXT;
                    yes = DIALOG_EXITAPP_BUTTON_YES;
                    no = DIALOG_EXITAPP_BUTTON_NO;
                    break;

                case WindowContext.Dialog_QuitLevel:
                    title = DIALOG_QUIT_LEVEL_TITLE;
                    // The body key comes from the caller; the `as string` cast gives null when the
                    // first parameter is not a string.
                    text = configuration.parameters[0] as string;
                    yes = DIALOG_BUTTON_PLAY;
                    no = DIALOG_BUTTON_END;
                    break;

                case WindowContext.Dialog_NoPossibleMatchedFound:
                    title = DIALOG_NO_POSSIBLE_MATCHES_TITLE;
                    text = DIALOG_NO_POSSIBLE_MATCHES_TEXT;
                    yes = DIALOG_BUTTON_PLAY;
                    no = DIALOG_BUTTON_END;
                    break;

                case WindowContext.Dialog_RetryLevel:
                    title = DIALOG_RETRY_LEVEL_TITLE;
                    text = configuration.parameters[0] as string;
                    yes = DIALOG_BUTTON_PLAY;
                    no = DIALOG_BUTTON_RESTART;
                    break;

                case WindowContext.Dialog_QuitApp:
                    title = DIALOG_QUITAPP_TITLE;
                    text = DIALOG_QUITAPP_TEXT;
                    yes = DIALOG_QUITAPP_BUTTON_YES;
                    no = DIALOG_QUITAPP_BUTTON_NO;
                    break;
            }

            // All eight text references must be assigned, because the unused set is deactivated
            // without null checks.
            if (Singleton<DordaTo>.Instance.localization.IsRomanic)
            {
                // An empty title key skips the lookup and clears the title.
                this.dialogUpperText.text = (title != string.Empty) ? Singleton<DordaTo>.Instance.localization.Get(title) : string.Empty;
                this.dialogText.text = Singleton<DordaTo>.Instance.localization.Get(text);
                this.yesText.text = Singleton<DordaTo>.Instance.localization.Get(yes);
                this.noText.text = Singleton<DordaTo>.Instance.localization.Get(no);

                dialogUpperTextNonRomanic.gameObject.SetActive(false);
                dialogTextNonRomanic.gameObject.SetActive(false);
                yesTextNonRomanic.gameObject.SetActive(false);
                noTextNonRomanic.gameObject.SetActive(false);
            }
            else
            {
                this.dialogUpperTextNonRomanic.text = (title != string.Empty) ? Singleton<DordaTo>.Instance.localization.Get(title) : string.Empty;
                this.dialogTextNonRomanic.text = Singleton<DordaTo>.Instance.localization.Get(text);
                this.yesTextNonRomanic.text = Singleton<DordaTo>.Instance.localization.Get(yes);
                this.noTextNonRomanic.text = Singleton<DordaTo>.Instance.localization.Get(no);

                dialogUpperText.gameObject.SetActive(false);
                dialogText.gameObject.SetActive(false);
                yesText.gameObject.SetActive(false);
                noText.gameObject.SetActive(false);
            }


			// Invoked last, so listeners see the dialog with its text already filled in.
			if(OnEnter != null)
			{
				OnEnter.Invoke();
			}
		}
	}
}
