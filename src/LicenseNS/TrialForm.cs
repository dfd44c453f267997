/*
 * Shows a fixed-size dialog that reports how many days of a trial or license remain, taking the
 * count from License.Instance, which must already be constructed. ShowTrialForm decides whether
 * the dialog is worth showing at all. The public constructor then picks the title, message and
 * visible links from the day count. Continue and Extend both close the form with OK and Cancel
 * closes it with Cancel, so callers read the user's choice from the result of ShowDialog.
 */
using GuiTemplates;
using System;
using System.Windows.Forms;

namespace LicenseNS
{
    /// <summary>
    /// The class TrialForm displays the trial days left, if trial days are running short and its time to extend the software
    /// license.
    /// </summary>
    public partial class TrialForm : Form
    {
        /// <summary>
        /// The flag ISTRIAL specifies whether the current software version is a trial version or a released version.
        /// </summary>
        public static bool ISTRIAL = true;

        /// <summary>
        /// Days-left threshold for ShowTrialForm. With the default 30-day duration, daysLeft stays
        /// at or below 30, so this test always passes. It only filters when the duration is raised:
        /// with 365 days the form stays hidden until 60 days remain, apart from the day the count
        /// equals the full duration.
        /// </summary>
        private static readonly int showFormDaysCutoff = 60;


        /// <summary>
        /// Only builds and wires the controls; the public constructor chains here before setting
        /// any text.
        /// </summary>
        private TrialForm()
        {
            InitializeComponent();

            // Overrides the designer's CenterParent setting, so the dialog centres on the screen
            // instead.
            this.StartPosition = FormStartPosition.CenterScreen;

            continueLink.Click += new EventHandler(ContinueLink_Click);
            // Extend shares the Continue handler, so it also returns OK, and a caller cannot tell
            // the two apart by the result.
            extendLink.Click += new EventHandler(ContinueLink_Click);
            cancelLink.Click += new EventHandler(CancelLink_Click);
        }


        private void CancelLink_Click(object sender, EventArgs e)
        {
            // DialogResult is set before Close so that ShowDialog returns Cancel rather than the
            // default.
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Close();
            Dispose();
        }


        private void ContinueLink_Click(object sender, EventArgs e)
        {
            DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Close();
            Dispose();
        }


        /// <param name="softwareName"></param>
        public TrialForm(string softwareName)
            : this()
        {
            // Throws if no License has been constructed, because Instance is then null.
            int daysLeft = License.Instance.getDaysLeft();
            textLabel.Text = this.getExpirationMessageString(softwareName, daysLeft);

            string type = (ISTRIAL) ? "Trial" : "License";

            // Zero or negative counts as expired, matching the getDaysLeft() > 0 test in
            // checkLicense.
            if (daysLeft > 0)
            {
                this.Text = type+" expires in " + daysLeft + " days...";
                continueLink.Visible = true;
                extendLink.Visible = false;
                cancelLink.Visible = false;
            }
            else
            {
                continueLink.Visible = false;
                extendLink.Visible = true;
                cancelLink.Visible = true;
                this.Text = type + " expired!";
            }
        }


        public static bool ShowTrialForm()
        {
            int daysLeft = License.Instance.getDaysLeft();
            // Example: 30 days left out of 30 passes both tests; 90 left out of 365 fails both, so
            // the form stays hidden.
            return (daysLeft <= showFormDaysCutoff || daysLeft == License.TOTAL_DAYS_OF_TRIAL);
        }


        /// <param name="softwareName"></param>
        /// <param name="daysLeft"></param>
        private string getExpirationMessageString(string softwareName, int daysLeft)
        {
            String expirationDate;

            // Uses the stored registry timestamp rather than getActivationDate, so the shown date
            // ignores a checksum mismatch. It falls back to the current time when no timestamp
            // exists.
            DateTime exDateTime = License.Instance.getOriginalActivationDate();
            exDateTime = exDateTime.AddDays(License.TOTAL_DAYS_OF_TRIAL);

            expirationDate = exDateTime.ToShortDateString();

            // if expired..
            if (daysLeft <= 0)
            {
                if (ISTRIAL)
                    return "Thank you for using this trial copy of " + softwareName + ".\n\n" +
                       "Your trial version has expired on " + expirationDate + ".\n" +
                       "We hope you had a great experience with our software!\n\n" +
                       "Please contact support@vendor.example if you like to provide feedback\nor if you have any questions.";
                else
                    return "Thank you for using this copy of " + softwareName + ".\n\n" +
                           "Your license has expired on " + expirationDate + ".\n" +
                           "To renew your license please visit our online shop.\n\n" +
                           "Please contact support@vendor.example if you like to provide feedback\nor if you have any questions.";
            }
            // if only days short before expiration, ready for asking user to extend license...
            else if (ShowTrialForm())
            {
                if (ISTRIAL)
                    return "Thank you for using this trial copy of " + softwareName + ".\n\n" +
                       "Your trial version will expire on " + expirationDate + ".\n" +
                       "We hope you have a great experience with our software!\n\n" +
                       "Please contact support@vendor.example if you like to provide feedback\nor if you have any questions.";
                else
                    return "Thank you for using this copy of " + softwareName + ".\n\n" +
                           "Your license will expire on " + expirationDate + ".\n" +
                           "To renew your license please visit our online shop.\n\n" +
                           "Please contact support@vendor.example if you like to provide feedback\nor if you have any questions.";
            }

            // Reached when days remain but ShowTrialForm is false.
            return null;
        }
    }
}
