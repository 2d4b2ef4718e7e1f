/*
 * Keeps the installer's shared UI state in static fields: a stack of forms for the setup chain,
 * the Cancel and Install flags, one progress dialog, and the language code and product name used
 * for translated text. The private handlers all take a string and return an int, where 0 means
 * success. Most progress handlers use InstallProgressDialog without a null check, so one of the
 * launch handlers must run before them and EndProgressDialog must run last. The message-box
 * handlers attach their box to the progress dialog when it exists. StartUIChain shows the top form
 * of the stack modally, again and again, and GoToForm pushes the next form and closes the current
 * one so the loop moves on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

using Obrefen.Installer.Platform.Core;
using Obrefen.Installer.Platform.Core.IO;
using Obrefen.Installer.Platform.Core.UI.Templates;
using Obrefen.Installer.Platform.Core.UI;
using Obrefen.Installer.Platform.Core.StringResolver;
using Obrefen.Installer.Platform.InfoLogging;

using PlatformCore.UIScreens;

namespace PlatformCore
{
	public class UIDriver: LoggingClass
	{
		/// <summary>
		/// Chooses the closing screen in LaunchFinalUIScreen; Success is also used for any value
		/// other than Error and Interrupted.
		/// </summary>
		public enum FinalUIForms { Success, Interrupted, Error }
		public enum StartUIForm { InstallWelcome, WebSite, Eula, Installdir }
		
		
		/// <summary>
		/// Non-generic stack of Form objects whose top is the screen StartUIChain shows next; the
		/// static constructor creates it once, so every caller shares the same instance.
		/// </summary>
		public static Stack UIScreenStack;
		/// <summary>
		/// Read after each modal screen returns; when true, StartUIChain returns false at once,
		/// before Install is checked.
		/// </summary>
		public static bool Cancel;
		/// <summary>
		/// When true after a screen closes, StartUIChain ends the chain and returns true.
		/// </summary>
		public static bool Install;
		/// <summary>
		/// Null until LaunchProgressDialog or LaunchProgressQBDialog runs, and set back to null by
		/// EndProgressDialog.
		/// </summary>
		public static IInstallProgress InstallProgressDialog;
		/// <summary>
		/// Passed to the translation lookups and also given to Convert.ToInt32 for the message-box
		/// string resolver, so it must hold integer text before any message box is shown; other
		/// text throws FormatException.
		/// </summary>
		public static string languageCode;
		/// <summary>
		/// Inserted as the ProductName property into the installing text built by SetProgressText.
		/// </summary>
		public static string productName;		


		static UIDriver()
		{			
			UIScreenStack = new Stack();
		}

        /// <summary>
        /// Stores the argument as it is, with no checks, and always reports success.
        /// </summary>
        private static int SetLanguageCode(string arg)
        {
            PlatformCore.UIDriver.languageCode = arg;
            return 0;
        }

        private static int SetProductName(string arg)
        {
            PlatformCore.UIDriver.productName = arg;
            return 0;
        }

		/// <summary>
		/// Show is modeless, so this returns at once and the caller keeps working while the dialog
		/// stays up. Because the style is set to Marquee, SetProgressStep and SetProgressMax do
		/// nothing until SetProgressStyle changes it.
		/// </summary>
		private static int LaunchProgressDialog(string arg)
		{			
			Application.EnableVisualStyles();

			// Handles pending window messages before the new dialog is created.
			Application.DoEvents();
			PlatformCore.UIDriver.InstallProgressDialog = new PlatformCore.UIScreens.IInstallProgress();
			PlatformCore.UIDriver.InstallProgressDialog.Show();

			PlatformCore.UIDriver.InstallProgressDialog.progressBar.Style = ProgressBarStyle.Marquee;
			return 0;
		}

		/// <summary>
		/// Same as LaunchProgressDialog, except the cancel button is hidden and ControlBox is
		/// false, so the title bar has no close box either.
		/// </summary>
		private static int LaunchProgressQBDialog(string arg)
		{
			Application.EnableVisualStyles();

			Application.DoEvents();
			PlatformCore.UIDriver.InstallProgressDialog = new PlatformCore.UIScreens.IInstallProgress();
			PlatformCore.UIDriver.InstallProgressDialog.HideCancelButton();	// don't let them cancel this one
			PlatformCore.UIDriver.InstallProgressDialog.ControlBox = false; // don't let them cancel this one, and don't let them try to click the X
			PlatformCore.UIDriver.InstallProgressDialog.Show();
			PlatformCore.UIDriver.InstallProgressDialog.progressBar.Style = ProgressBarStyle.Marquee;
			return 0;
		}

		private static int SetProgressStyle(string arg)
		{
			// The match is exact and case-sensitive: only "marquee" and "blocks" are recognised.
			// Any other text, such as "Marquee", and a null string both select Continuous.
			switch(arg)
			{
				case "marquee":
					PlatformCore.UIDriver.InstallProgressDialog.progressBar.Style = ProgressBarStyle.Marquee;
					break;
				case "blocks":
					PlatformCore.UIDriver.InstallProgressDialog.progressBar.Style = ProgressBarStyle.Blocks;
					break;
				default:
					PlatformCore.UIDriver.InstallProgressDialog.progressBar.Style = ProgressBarStyle.Continuous;
					break;
			}

			return 0;
		}

		private static int SetProgressText(string arg)
		{
			// Looks up the installing text in languageCode and replaces its ProductName property
			// with productName.
			PlatformCore.UIDriver.InstallProgressDialog.UpdateText(I18NAtomicTranslation.StrFromEnumWithProperty("SDE_INSTALLING_PRODUCTNAME", false, "ProductName", PlatformCore.UIDriver.productName, PlatformCore.UIDriver.languageCode));
			return 0;
		}


		private static int SetProgressStep(string arg)
		{
			// In marquee style there is no step to set, so this returns 0 without parsing arg; the
			// caller cannot tell that nothing changed.
			if(PlatformCore.UIDriver.InstallProgressDialog.progressBar.Style == ProgressBarStyle.Marquee)
			{
				return 0; // skip silently
			}

			int progressStep = 0;
			// Non-numeric text returns 1 and leaves the dialog unchanged.
			if(! Int32.TryParse(arg, out progressStep))
			{
				return 1;
			}

			PlatformCore.UIDriver.InstallProgressDialog.SetProgressStep(progressStep);
			return 0;
		}

		private static int SetProgressMax(string arg)
		{
			// Same marquee check as SetProgressStep: the maximum is not parsed or applied and 0 is
			// returned.
			if(PlatformCore.UIDriver.InstallProgressDialog.progressBar.Style == ProgressBarStyle.Marquee)
			{
				return 0; // skip silently
			}

			int progressMax = 0;
			if(! Int32.TryParse(arg, out progressMax))
			{
				return 1;
			}

			PlatformCore.UIDriver.InstallProgressDialog.SetProgressMax(progressMax);
			return 0;
		}

		/// <summary>
		/// Unlike the step and maximum handlers, this runs in any style. It clamps the parsed value
		/// into 0..Maximum: with Maximum 100, "150" becomes 100 and "-5" becomes 0; text that is
		/// not a number returns 1.
		/// </summary>
		private static int SetProgress(string arg)
		{
			int progressValue = 0;
			if(! Int32.TryParse(arg, out progressValue))
			{
				return 1;
			}

			if(progressValue > PlatformCore.UIDriver.InstallProgressDialog.progressBar.Maximum)
			{
				progressValue = PlatformCore.UIDriver.InstallProgressDialog.progressBar.Maximum;
			}

			if(progressValue < 0)
			{
				progressValue = 0;
			}

			PlatformCore.UIDriver.InstallProgressDialog.SetProgress(progressValue);
			return 0;
		}

		/// <summary>
		/// Moves the bar forward by the step last given through SetProgressStep.
		/// </summary>
		private static int StepProgress(string arg)
		{
			PlatformCore.UIDriver.InstallProgressDialog.StepProgress();
			return 0;
		}

		private static int GetCanceled(string arg)
		{
			// Here 1 is an answer, meaning the user cancelled, not a failure code.
			if (PlatformCore.UIDriver.InstallProgressDialog.GetCanceled()) return 1;
			else return 0; //not cancelled so return 0
		}

		/// <summary>
		/// CanClose has to be set before Close. After Dispose the static reference is cleared, so
		/// the message boxes show without the window and the other handlers must not be called
		/// until a new dialog is launched.
		/// </summary>
		private static int EndProgressDialog(string arg)
		{
			PlatformCore.UIDriver.InstallProgressDialog.CanClose = true;
			PlatformCore.UIDriver.InstallProgressDialog.Hide();
			PlatformCore.UIDriver.InstallProgressDialog.Close();
			PlatformCore.UIDriver.InstallProgressDialog.Dispose();
			PlatformCore.UIDriver.InstallProgressDialog = null;
			return 0;
		}

		private static int DisableCancelButton(string arg)
		{
			PlatformCore.UIDriver.InstallProgressDialog.DisableCancelButton();
			return 0;
		}

		private static int EnableCancelButton(string arg)
		{
			PlatformCore.UIDriver.InstallProgressDialog.EnableCancelButton();
			return 0;
		}

        /// <summary>
        /// Shows arg as the message under a translated fatal-error title and blocks until OK is
        /// pressed. It always returns 0, and the progress dialog's cancel button stays disabled
        /// afterwards.
        /// </summary>
        private static int MSBFatalExit(string arg)
        {
            if (PlatformCore.UIDriver.InstallProgressDialog != null)
            {
                PlatformCore.UIDriver.InstallProgressDialog.DisableCancelButton();
                // Clears TopMost on the progress dialog so that the modal box owned by it can
                // appear in front of it.
                PlatformCore.UIDriver.InstallProgressDialog.TopMost = false;
                PlatformCore.UIDriver.InstallProgressDialog.Show();
                ObrefenMessageBox tMB = new ObrefenMessageBox(arg, I18NAtomicTranslation.GetStringFromEnum("SDE_FATAL_ERROR", PlatformCore.UIDriver.languageCode), ObrefenMessageBox.ObrefenMessageBoxButtons.Ok, SystemIcons.Exclamation);
                tMB.StringResolver = new TranslationStringResolver(Convert.ToInt32(PlatformCore.UIDriver.languageCode));
                tMB.FormBorderStyle = FormBorderStyle.FixedSingle;
                tMB.TopMost = true;
                tMB.ControlBox = true;
                tMB.MinimizeBox = false;
                tMB.MaximizeBox = false;
                tMB.ShowIcon = false;
                tMB.ShowInTaskbar = false;
                // The progress dialog owns the box, so it stays above the dialog and blocks input
                // to it until it is closed.
                tMB.ShowDialog(PlatformCore.UIDriver.InstallProgressDialog);
                tMB.Dispose();
                // Brings the progress dialog back to the front once the box has been closed.
                PlatformCore.UIDriver.InstallProgressDialog.TopMost = true;
                PlatformCore.UIDriver.InstallProgressDialog.Show();
            }
            else
            {
                ObrefenMessageBox tMB = new ObrefenMessageBox(arg, I18NAtomicTranslation.GetStringFromEnum("SDE_FATAL_ERROR", PlatformCore.UIDriver.languageCode), ObrefenMessageBox.ObrefenMessageBoxButtons.Ok, SystemIcons.Exclamation);
                tMB.StringResolver = new TranslationStringResolver(Convert.ToInt32(PlatformCore.UIDriver.languageCode));
                tMB.FormBorderStyle = FormBorderStyle.FixedSingle;
                tMB.TopMost = true;
                tMB.ControlBox = true;
                tMB.MinimizeBox = false;
                tMB.MaximizeBox = false;
                tMB.ShowIcon = false;
                tMB.ShowInTaskbar = false;
                tMB.ShowDialog();
                tMB.Dispose();
            }
            return 0;
        }

        /// <summary>
        /// Same flow as MSBFatalExit, with the translated error title.
        /// </summary>
        private static int MSBError(string arg)
        {
            if (PlatformCore.UIDriver.InstallProgressDialog != null)
            {
                PlatformCore.UIDriver.InstallProgressDialog.DisableCancelButton();
                PlatformCore.UIDriver.InstallProgressDialog.TopMost = false;
                PlatformCore.UIDriver.InstallProgressDialog.Show();
                ObrefenMessageBox tMB = new ObrefenMessageBox(arg, I18NAtomicTranslation.GetStringFromEnum("SDE_ERROR", PlatformCore.UIDriver.languageCode), ObrefenMessageBox.ObrefenMessageBoxButtons.Ok, SystemIcons.Exclamation);
                tMB.StringResolver = new TranslationStringResolver(Convert.ToInt32(PlatformCore.UIDriver.languageCode));
                tMB.FormBorderStyle = FormBorderStyle.FixedSingle;
                tMB.TopMost = true;
                tMB.ControlBox = true;
                tMB.MinimizeBox = false;
                tMB.MaximizeBox = false;
                tMB.ShowIcon = false;
                tMB.ShowInTaskbar = false;
                tMB.ShowDialog(PlatformCore.UIDriver.InstallProgressDialog);
                tMB.Dispose();
                PlatformCore.UIDriver.InstallProgressDialog.TopMost = true;
                PlatformCore.UIDriver.InstallProgressDialog.Show();
            }
            else
            {
                ObrefenMessageBox tMB = new ObrefenMessageBox(arg, I18NAtomicTranslation.GetStringFromEnum("SDE_ERROR", PlatformCore.UIDriver.languageCode), ObrefenMessageBox.ObrefenMessageBoxButtons.Ok, SystemIcons.Exclamation);
                tMB.StringResolver = new TranslationStringResolver(Convert.ToInt32(PlatformCore.UIDriver.languageCode));
                tMB.FormBorderStyle = FormBorderStyle.FixedSingle;
                tMB.TopMost = true;
                tMB.ControlBox = true;
                tMB.MinimizeBox = false;
                tMB.MaximizeBox = false;
                tMB.ShowIcon = false;
                tMB.ShowInTaskbar = false;
                tMB.ShowDialog();
                tMB.Dispose();
            }
            return 0;
        }

        /// <summary>
        /// Same flow as MSBFatalExit, with the translated warning title; the icon is also
        /// Exclamation.
        /// </summary>
        private static int MSBWarning(string arg)
        {
            if (PlatformCore.UIDriver.InstallProgressDialog != null)
            {
                PlatformCore.UIDriver.InstallProgressDialog.DisableCancelButton();
                PlatformCore.UIDriver.InstallProgressDialog.TopMost = false;
                PlatformCore.UIDriver.InstallProgressDialog.Show();
                ObrefenMessageBox tMB = new ObrefenMessageBox(arg, I18NAtomicTranslation.GetStringFromEnum("SDE_WARNING", PlatformCore.UIDriver.languageCode), ObrefenMessageBox.ObrefenMessageBoxButtons.Ok, SystemIcons.Exclamation);
                tMB.StringResolver = new TranslationStringResolver(Convert.ToInt32(PlatformCore.UIDriver.languageCode));
                tMB.FormBorderStyle = FormBorderStyle.FixedSingle;
                tMB.TopMost = true;
                tMB.ControlBox = true;
                tMB.MinimizeBox = false;
                tMB.MaximizeBox = false;
                tMB.ShowIcon = false;
                tMB.ShowInTaskbar = false;
                tMB.ShowDialog(PlatformCore.UIDriver.InstallProgressDialog);
                tMB.Dispose();
                PlatformCore.UIDriver.InstallProgressDialog.TopMost = true;
                PlatformCore.UIDriver.InstallProgressDialog.Show();
            }
            else
            {
                ObrefenMessageBox tMB = new ObrefenMessageBox(arg, I18NAtomicTranslation.GetStringFromEnum("SDE_WARNING", PlatformCore.UIDriver.languageCode), ObrefenMessageBox.ObrefenMessageBoxButtons.Ok, SystemIcons.Exclamation);
                tMB.StringResolver = new TranslationStringResolver(Convert.ToInt32(PlatformCore.UIDriver.languageCode));
                tMB.FormBorderStyle = FormBorderStyle.FixedSingle;
                tMB.TopMost = true;
                tMB.ControlBox = true;
                tMB.MinimizeBox = false;
                tMB.MaximizeBox = false;
                tMB.ShowIcon = false;
                tMB.ShowInTaskbar = false;
                tMB.ShowDialog();
                tMB.Dispose();
            }
            return 0;
        }

        /// <summary>
        /// Shows the success screen unless the session says the install is silent; in that case it
        /// only logs.
        /// </summary>
        public static void LaunchInstallSuccess()
        {
            Application.EnableVisualStyles();
            logger.OutputImportant("[LaunchInstallSuccess]", null, 3);

            // supress form launch if in silent mode
            bool tIsSilentInstall = Convert.ToBoolean(Session.GetSessionProperty("SILENT_INSTALL"));

            if (!tIsSilentInstall)
            {
                logger.Output("LaunchInstallSuccess", null, 3);
                LaunchFinalUIScreen(FinalUIForms.Success);
            }
            else
            {
                logger.Output("LaunchInstallSuccess. Do not launch Form - this is silent mode.", null, 3);
            }
        }

		/// <summary>
		/// Same silent-mode check as LaunchInstallSuccess, then the interrupted screen.
		/// </summary>
		public static void LaunchSetupInterrupted()
		{
			Application.EnableVisualStyles();

			// supress form launch if in silent mode
			bool tIsSilentInstall = Convert.ToBoolean(Session.GetSessionProperty("SILENT_INSTALL"));

			if (!tIsSilentInstall)
			{
				logger.Output("LaunchSetupInterrupted", null, 3);
				LaunchFinalUIScreen(FinalUIForms.Interrupted);
			}
			else
			{
				logger.Output("LaunchSetupInterrupted. Do not launch Form - this is silent mode.", null, 3);
			}
		}

		/// <summary>
		/// Same silent-mode check as LaunchInstallSuccess, then the error screen.
		/// </summary>
		public static void LaunchSetupError()
		{
			Application.EnableVisualStyles();

			// supress form launch if in silent mode
			bool tIsSilentInstall = Convert.ToBoolean(Session.GetSessionProperty("SILENT_INSTALL"));

			if (!tIsSilentInstall)
			{
				logger.Output("LaunchSetupError", null, 3);
				LaunchFinalUIScreen(FinalUIForms.Error);
			}
			else
			{
				logger.Output("LaunchSetupError. Do not launch Form - this is silent mode.", null, 3);
			}
		}

		/// <summary>
		/// Does not check silent mode itself. Any exception while creating or showing the screen is
		/// logged with its stack trace and not rethrown, so the caller carries on.
		/// </summary>
		public static void LaunchFinalUIScreen(FinalUIForms tForm)
		{
			logger.Output("LaunchFinalUIScreen", null, 3);
			try
			{
				Form tScreen;

				if (tForm == FinalUIForms.Error)
					tScreen = new SetupCompleteError();
				else if (tForm == FinalUIForms.Interrupted)
					tScreen = new SetupInterrupted();
				else
					tScreen = new ExitSuccess();

				tScreen.ShowDialog();
				tScreen.Dispose();
			}
			catch (Exception ex)
			{
				logger.OutputError("LaunchFinalUIScreen: " + ex.Message, null, 3);
				logger.OutputError("StackTrace: " + ex.StackTrace, null, 3);				
			}
			return;
		}

		#region overloader UI launch & FW call procedures
        /// <summary>
        /// Pushes the start form and loops until a screen sets Cancel (returns false), sets Install
        /// (returns true), or leaves the stack empty (returns true). The flags are not reset here,
        /// so a flag left set from an earlier run stops the chain after its first screen.
        /// Exceptions are logged and rethrown.
        /// </summary>
        public static bool StartUIChain(Form pvStartForm)
        {
            Application.EnableVisualStyles();

            Application.DoEvents();

            try
            {
                SetNextForm(pvStartForm);

                while (true)
                {
                    Application.EnableVisualStyles();

                    Application.DoEvents();

                    // Peek does not remove the form, so a screen that closes without pushing a
                    // successor or setting a flag is shown again on the next pass.
                    Form tForm = (Form)UIScreenStack.Peek();
                    logger.Output("InstallWelcome - Peeked (Show): " + tForm.GetType().Name, null, 3);

                    logger.Output("InstallWelcome - Stack Count: " + UIScreenStack.Count, null, 3);

                    Application.EnableVisualStyles();

                    Application.DoEvents();

                    // Blocks until this form closes; GoToForm closes it after pushing the next
                    // form, so the next pass shows that form.
                    tForm.ShowDialog();

                    if (Cancel)
					{
                        return false;
					}

                    if (Install) return true;

                    // Checked only after a screen has closed, so the first Peek always finds the
                    // start form.
                    if (UIScreenStack.Count == 0) break;
                }
                return true;
            }
            catch (Exception ex)
            {
                logger.OutputError("[StartUIChain]exception: " + ex.Message, null, 3);
                throw;
            }
        }

		/// <summary>
		/// Only pushes the form; StartUIChain shows it on its next pass. A null form throws
		/// NullReferenceException in the log call, before the push.
		/// </summary>
		public static void SetNextForm(Form pvNextForm)
		{
			logger.Output("[SetNextForm]", null, 3);
			logger.Output("pvNextForm: " + pvNextForm.ToString(), null, 3);
			UIScreenStack.Push(pvNextForm);
		}

		/// <summary>
		/// Creates the form through its public parameterless constructor; a type without one throws
		/// MissingMethodException, and a type that is not a Form fails the cast. The current top is
		/// read before the push, so the form that gets closed is the previous screen, and it stays
		/// below the new one on the stack. The new instance is returned so the caller can set it up
		/// before StartUIChain shows it.
		/// </summary>
		public static object GoToForm(Type NextForm)
		{
			object tObj = Activator.CreateInstance(NextForm);
			Form tCurrentForm = (Form)UIScreenStack.Peek();

			SetNextForm((Form)tObj);

			// The push happens first, so when the closed form's ShowDialog returns, StartUIChain's
			// Peek finds the new form.
			tCurrentForm.Close();
			return tObj;
		}
		#endregion
	}
}
