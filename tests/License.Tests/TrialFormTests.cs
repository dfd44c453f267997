/*
 * Builds TrialForm after a License for a license file that doesn't exist. It checks the title, the
 * text and the visible links for the default trial and for a trial of 0 days, and checks that
 * ShowTrialMessage is OK without a dialog when expiration checks are off.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using LicenseNS;
using Xunit;

// the tests change and read License's static settings: they run one after the other
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace License.Tests
{
    public class TrialFormTests
    {
        private static string[] shownLinks(TrialForm form)
        {
            // The form is shown first, because a child control reports Visible as false until its
            // form is shown. Sorting keeps the comparison independent of control order.
            form.Show();
            string[] links = form.Controls.OfType<LinkLabel>().Where(link => link.Visible).Select(link => link.Text).OrderBy(text => text).ToArray();
            form.Close();
            return links;
        }

        [Fact]
        public void TrialFormCountsTheDaysLeftOfTheTrial()
        {
            new LicenseNS.License("4711", "/nonexistent/license", "1.0", true);
            TrialForm form = new TrialForm("Product");

            // Thirty days assumes TOTAL_DAYS_OF_TRIAL holds 30, which the tests that change it
            // restore.
            Assert.Equal("Trial expires in 30 days...", form.Text);
            Assert.Contains(DateTime.Now.AddDays(30).ToShortDateString(), form.Controls["textLabel"].Text);
            Assert.Equal(new[] { "Continue" }, shownLinks(form));
        }

        [Fact]
        public void TrialFormWithoutDaysLeftSaysExpired()
        {
            new LicenseNS.License("4711", "/nonexistent/license", "1.0", true);
            int days = LicenseNS.License.TOTAL_DAYS_OF_TRIAL;
            // Zero days left selects the expired title and the Cancel and Extend License links.
            LicenseNS.License.TOTAL_DAYS_OF_TRIAL = 0;
            try
            {
                TrialForm form = new TrialForm("Product");

                Assert.Equal("Trial expired!", form.Text);
                Assert.Equal(new[] { "Cancel", "Extend License" }, shownLinks(form));
            }
            finally
            {
                LicenseNS.License.TOTAL_DAYS_OF_TRIAL = days;
            }
        }

        [Fact]
        public void ShowTrialMessageWithoutExpirationCheckIsOkWithoutDialog()
        {
            // Expects the static flag at false, so this fails if earlier code in the run left it
            // true.
            Assert.False(LicenseNS.License.CHECK_LICENSE_EXPIRATION);
            Assert.Equal(DialogResult.OK, new LicenseNS.License("4711", "/nonexistent/license", "1.0", true).ShowTrialMessage("Product"));
        }
    }
}
