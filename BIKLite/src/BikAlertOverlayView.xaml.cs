/*
 * Shows a single overlay panel in one of four states (progress, info, warning, error), each with
 * its own background colour, spinner state and OK-button visibility. CheckCompliance drives the
 * panel: it shows progress, asks BIKCloudManager for a version action, logs usage when that action
 * allows it, and leaves the panel in the state that matches the code it returns. The OK button
 * raises OKEvent so the hosting page can decide what to do next.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace BIKLite
{
    public partial class BikAlertOverlayView : ContentView
    {
        /// <summary>
        /// Hex colours for the progress/info, warning and error states; Color.FromHex parses them
        /// each time a state is shown.
        /// </summary>
        const string BGColorInfo = "#C6BBAC";
        const string BGColorWarning = "#b1938b";
        const string BGColorError = "#da635d";
        public BikAlertOverlayView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The click handler only raises this event and does not hide the panel itself, so
        /// subscribers must do that.
        /// </summary>
        public event EventHandler OKEvent;

        /// <summary>
        /// The spinner runs and the OK button is hidden, so the user cannot dismiss the panel while
        /// the check is pending.
        /// </summary>
        void showProgress(string title, string message)
        {
            progressLayout.BackgroundColor = Color.FromHex(BGColorInfo);
            progressLayout.IsVisible = true;
            activityIndicator.IsVisible = true;
            activityIndicator.IsRunning = true;
            activityMessage.IsVisible = true;
            activityOKButton.IsVisible = false;
            activityTitle.Text = title;
            activityMessage.Text = message;
        }

        void showInfo(string title, string message)
        {
            progressLayout.BackgroundColor = Color.FromHex(BGColorInfo);
            progressLayout.IsVisible = true;
            activityIndicator.IsVisible = false;
            activityIndicator.IsRunning = false;
            activityMessage.IsVisible = true;
            activityOKButton.IsVisible = true;
            activityTitle.Text = title;
            activityMessage.Text = message;
        }

        /// <summary>
        /// Unlike showInfo, this does not set progressLayout.IsVisible, so the panel shows only if
        /// it is already visible, as it is after showProgress in CheckCompliance.
        /// </summary>
        void showWarning(string title, string message)
        {
            progressLayout.BackgroundColor = Color.FromHex(BGColorWarning);
            activityIndicator.IsVisible = false;
            activityIndicator.IsRunning = false;
            activityMessage.IsVisible = true;
            activityOKButton.IsVisible = true;
            activityTitle.Text = title;
            activityMessage.Text = message;
        }

        void showError(string title, string message)
        {
            progressLayout.BackgroundColor = Color.FromHex(BGColorError);
            activityIndicator.IsVisible = false;
            activityIndicator.IsRunning = false;
            activityMessage.IsVisible = true;
            activityOKButton.IsVisible = true;
            activityTitle.Text = title;
            activityMessage.Text = message;
        }


        void OnPromptOKButtonClicked(object sender, EventArgs e)
        {
            // The null check stops a NullReferenceException when nobody has subscribed.
            if (OKEvent == null)
                return;
            OKEvent(this, EventArgs.Empty);
        }

        // Returns: 0 - OK proceed with use of service, 1 - NA proceed, 2 - NA terminate
        public async Task<int> CheckCompliance(string itemKey, string itemTitle)
        {
            // check if we have sufficient rights to use item
            showProgress("Pārbaudu datus", itemKey + "...");
            int action = await BIKCloudManager.DefaultManager.getVersionAction();

            // Actions 0 and 1 allow use. Any value of 2 or more goes to the error branch and is
            // returned unchanged, so callers can receive codes above 2.
            if (action < 2)
            {
                // yes, we are allowed to access this, lets send log message to server
                bool result = await BIKCloudManager.DefaultManager.logUsage(itemKey);
                if (result)
                {
                    // For action 1 the warning panel with its OK button replaces the spinner, and
                    // 1 is returned so the caller still proceeds.
                    if (action == 1)
                    {
                        showWarning("Lūdzu atjauniniet lietotni!", BIKCloudManager.DefaultManager.LastVersionActionMessage());
                        return action;
                    }
                    // For action 0 nothing changes the panel, so the progress state with the
                    // running spinner stays until the caller changes it.
                    return action;
                }
                else
                {
                    // failed to send log back to server, we must inform user that connection issue is in place and not
                    // let proceed.
                    showError("Neizdevās pārbaudīt datus no servera", "Lūdzu pārbaudiet Internet pieslēgumu un mēģiniet vēlreiz.");
                    // A failed usage log returns 2 even when the version action was 0 or 1, so the
                    // caller is told to stop.
                    return 2;
                }
            }
            else
            {
                showError("Nepieciešama lietotnes atjaunošana vai zudis pieslēgums Internet!", "Pārbaudiet pieslēgumu Internet un/vai nekavējoties atjaunojiet lietotni AppStore/Google Play.");
                return action;
            }
        }
    }
}
