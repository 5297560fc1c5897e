using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using SyviTec;
using SyviTec.GUIViewAndController.GUI.Forms;
using Xunit;

namespace GSI.Tests
{
    /// <summary>
    /// Runs the GUI start (Program.Run, which calls RunGui) on an STA thread under Xvfb. A timer on
    /// that thread answers the licence dialog and closes the main window once each has shown.
    /// </summary>
    public class GuiStartTests
    {
        private const string ReportPath = "/tmp/gsi-gui-start-test.zip";

        private string _licenceText;
        private string _reportBoxText;

        [Fact]
        public void AcceptedLicenceOpensTheMainWindowWithTheReportPathAndDeclinedEndsTheStart()
        {
            RunGuiAnswering("Accept");
            Assert.Contains("END USER LICENSE AGREEMENT", _licenceText);
            Assert.Equal(ReportPath, _reportBoxText);

            _licenceText = _reportBoxText = null;
            RunGuiAnswering("Decline");
            Assert.Contains("END USER LICENSE AGREEMENT", _licenceText);
            Assert.Null(_reportBoxText);
        }

        private void RunGuiAnswering(string licenceButton)
        {
            Exception error = null;
            var thread = new Thread(() =>
            {
                try
                {
                    using (var timer = new System.Windows.Forms.Timer { Interval = 200 })
                    {
                        timer.Tick += (sender, e) => AnswerOpenForms(licenceButton);
                        timer.Start();
                        var run = typeof(AppArguments).Assembly.GetType("SyviTec.Program").GetMethod("Run", BindingFlags.NonPublic | BindingFlags.Static);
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

            Assert.True(thread.Join(TimeSpan.FromSeconds(60)), "The GUI start did not end");
            Assert.Null(error);
        }

        private void AnswerOpenForms(string licenceButton)
        {
            foreach (var form in Application.OpenForms.Cast<Form>().Where(form => form.Visible).ToList())
            {
                var licence = form.Controls.OfType<RichTextBox>().FirstOrDefault();
                if (form is EulaForm && licence != null && licence.TextLength > 0)
                {
                    _licenceText = licence.Text;
                    form.Controls.OfType<Panel>().SelectMany(panel => panel.Controls.OfType<Button>())
                        .Single(button => button.Text == licenceButton).PerformClick();
                }
                else if (form is MainForm)
                {
                    _reportBoxText = form.Controls.Find("txtReportFilePath", true).Single().Text;
                    form.Close();
                }
            }
        }
    }
}
