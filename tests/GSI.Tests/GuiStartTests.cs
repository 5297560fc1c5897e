/*
 * Starts Program.Run on its own thread, where a Forms timer calls AnswerOpenForms. That method
 * copies the licence text and the report path box into fields and then clicks through. The test
 * asserts on those fields after the thread ends, so they are reset between runs. The progress bar
 * test stands alone.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using SyviTec;
using SyviTec.GUIViewAndController.GUI.Controls;
using SyviTec.GUIViewAndController.GUI.Forms;
using Xunit;

namespace GSI.Tests
{
    /// <summary>
    /// Runs the GUI start (Program.Run, which calls RunGui) on an STA thread under Xvfb. A timer on
    /// that thread answers the licence dialog and clicks the main window's close button once each
    /// has shown; a control touched from another thread fails the start.
    /// </summary>
    public class GuiStartTests
    {
        private const string ReportPath = "/tmp/gsi-gui-start-test.zip";

        /// <summary>
        /// Set on the GUI thread and read after Join; null means the matching form was never
        /// handled.
        /// </summary>
        private string _licenceText;
        private string _reportBoxText;

        [Fact]
        public void AcceptedLicenceOpensTheMainWindowWithTheReportPathAndDeclinedEndsTheStart()
        {
            RunGuiAnswering("Accept");
            Assert.Contains("END USER LICENSE AGREEMENT", _licenceText);
            Assert.Equal(ReportPath, _reportBoxText);

            // The reset is needed because the Decline run expects the report box to stay null. The
            // MainForm branch also only acts while _reportBoxText is null.
            _licenceText = _reportBoxText = null;
            RunGuiAnswering("Decline");
            Assert.Contains("END USER LICENSE AGREEMENT", _licenceText);
            Assert.Null(_reportBoxText);
        }

        [Fact]
        public void ProgressBarFillsTheShareOfItsRangeAboveTheMinimum()
        {
            // With a range of 50 to 100 and a value of 75, the value is half of the range above
            // the minimum. So x=25 is expected to be filled red and x=75 to show the white
            // background.
            using (var bar = new ColorProgressBar(Color.Red) { Size = new Size(100, 10), BackgroundColor = Color.White, Minimum = 50, Maximum = 100, Value = 75 })
            using (var bitmap = new Bitmap(100, 10))
            {
                bar.DrawToBitmap(bitmap, new Rectangle(0, 0, 100, 10));

                Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(25, 5).ToArgb());
                Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(75, 5).ToArgb());
            }
        }

        private void RunGuiAnswering(string licenceButton)
        {
            Exception error = null;
            // This static makes control access from a wrong thread throw inside the GUI thread,
            // which the catch records. It is reset after Join so other tests are not affected.
            Control.CheckForIllegalCrossThreadCalls = true;
            // WinForms needs an STA thread. IsBackground lets the process exit even if the GUI
            // never ends within the timeout.
            var thread = new Thread(() =>
            {
                try
                {
                    // A Forms timer ticks on the thread that pumps its messages, so
                    // AnswerOpenForms touches the forms from the thread that owns them. Its ticks
                    // can fire only once Run shows a form or runs a message loop.
                    using (var timer = new System.Windows.Forms.Timer { Interval = 200 })
                    {
                        timer.Tick += (sender, e) => AnswerOpenForms(licenceButton);
                        timer.Start();
                        var run = typeof(AppArguments).Assembly.GetType("SyviTec.Program").GetMethod("Run", BindingFlags.NonPublic | BindingFlags.Static);
                        // Run gets the real resolver and /output ReportPath, which is what the
                        // Accept case expects to find in the main window's report box.
                        run.Invoke(null, new object[] { GsiRun.CreateResolver(), AppArguments.Parse(new[] { "/output", ReportPath }) });
                    }
                }
                catch (Exception exception)
                {
                    error = exception;
                }
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();

            // Waits at most 60 seconds. The cross-thread flag is reset before the asserts, so a
            // timeout does not leave it set.
            var ended = thread.Join(TimeSpan.FromSeconds(60));
            Control.CheckForIllegalCrossThreadCalls = false;
            Assert.True(ended, "The GUI start did not end");
            Assert.Null(error);
        }

        private void AnswerOpenForms(string licenceButton)
        {
            // ToList takes a snapshot because clicking a button can close a form and change
            // OpenForms during the loop.
            foreach (var form in Application.OpenForms.Cast<Form>().Where(form => form.Visible).ToList())
            {
                var licence = form.Controls.OfType<RichTextBox>().FirstOrDefault();
                // The test waits for the licence box to have text, since a tick can come before it
                // is filled. The button is looked up by caption among panel buttons, and Single
                // throws if there is not exactly one.
                if (form is EulaForm && licence != null && licence.TextLength > 0)
                {
                    _licenceText = licence.Text;
                    form.Controls.OfType<Panel>().SelectMany(panel => panel.Controls.OfType<Button>())
                        .Single(button => button.Text == licenceButton).PerformClick();
                }
                else if (form is MainForm && _reportBoxText == null)
                {
                    _reportBoxText = form.Controls.Find("txtReportFilePath", true).Single().Text;
                    // OnClick is protected, so it is invoked by reflection with a left-click event
                    // on the close control.
                    typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(form.Controls.Find("btnAppClose", true).Single(), new object[] { new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0) });
                }
            }
        }
    }
}
