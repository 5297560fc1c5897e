/*
 * Drives a borderless Windows Forms window that runs the report extraction on a BackgroundWorker
 * and mirrors its progress. The constructor wires the worker's DoWork, ProgressChanged and
 * RunWorkerCompleted handlers. It also gives the view model an ExecutionCancellator built around
 * that worker, so the main button's stop request and the view model share one cancel provider. For
 * each run, the Start button subscribes to the view model's ExecutionProgressChanged and forwards
 * it through ReportProgress, so control updates happen on the form's thread. The first report
 * switches the form to its running state and starts the duration timer, and completion
 * unsubscribes, reports errors and restores the controls. The checkboxes and report path are
 * data-bound to the view model, and a font loaded from resource bytes into a private collection
 * styles the labels and buttons.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

using SyviTec.GUIViewAndController.GUI.Controls;
using SyviTec.Model.CommonUtilites.Logging;
using SyviTec.Model.CommonUtilites.WinApi;
using SyviTec.Model.CommonUtilites.WinApi.Libs;
using SyviTec.Model.Exceptions;
using SyviTec.Properties;

namespace SyviTec.GUIViewAndController.GUI.Forms
{
    /// <summary>
    /// The is main class that uses to control extracting system information and GUI.
    /// </summary>
    public partial class MainForm : Form
    {
        /// <summary>
        /// The single worker that runs the view model's Run; its IsBusy state decides whether the
        /// main button starts or stops a run and whether closing must wait.
        /// </summary>
        private BackgroundWorker _backgroundWorker;
        
        // The limit for showing information about current action.
        private const int CurrentActionLengthLimit = 50;
        
        // The “time gone by” counter.
        private TimeSpan _durationTimeSpan = TimeSpan.FromSeconds(0);
        
        // Shows that we just started extracting system information.
        private bool _justStarted = false;

        /// <summary>
        /// Holds the font added from resource bytes; TryCreateFontForPreloadedOne looks families up
        /// here by name.
        /// </summary>
        private readonly PrivateFontCollection _privateFontCollection = new PrivateFontCollection();

        /// <summary>
        /// The font's bytes, which must stay allocated while its fonts draw; freed in Dispose.
        /// </summary>
        private IntPtr _fontMemoryPointer;

        /// <summary>
        /// Logger is using for logging all actions from this batch.
        /// </summary>
        private readonly ILogger _logger;

        /// <summary>
        /// Source of the data bindings, the Run call and the progress event.
        /// </summary>
        private readonly ExecuteGsiViewModel _gsiExecuteViewModel;
        
        /// <summary>
        /// Wraps _backgroundWorker and is handed to the view model as its cancel provider in the
        /// constructor.
        /// </summary>
        private ExecutionCancellator _executionCancellator;

        /// <summary>
        /// Lock object taken only by the close handler.
        /// </summary>
        private object _syncRoot = new object();

        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="viewModel">The GUI controller.</param>
        /// <param name="logger">The logger.</param>
        public MainForm(ExecuteGsiViewModel viewModel, ILogger logger)
        {
            _logger = logger;
            _gsiExecuteViewModel = viewModel;

            // Controls must exist before the font step assigns fonts to them and before the worker
            // handlers can touch them.
            InitializeComponent();

            // The font must be in the collection before SetFontToControls searches it by family
            // name.
            InitFonts();

            SetFontToControls();

            _backgroundWorker = new BackgroundWorker();
            // Both flags are required: without them ReportProgress and CancelAsync throw
            // InvalidOperationException.
            _backgroundWorker.WorkerReportsProgress = true;
            _backgroundWorker.WorkerSupportsCancellation = true;
            _backgroundWorker.DoWork += BackgroundWorker_DoWork;
            _backgroundWorker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;
            _backgroundWorker.ProgressChanged += BackgroundWorker_ProgressChanged;

            // Built only after the worker exists, so the cancellator wraps the same instance whose
            // CancelAsync the buttons call.
            _executionCancellator = new ExecutionCancellator(_backgroundWorker);

            _gsiExecuteViewModel.SetExecutionCancelProvider(_executionCancellator);
        }

        #region Events

        /// <summary>
        /// The “Load” event handler.
        /// </summary>
        /// <param name="sender">Message sender.</param>
        /// <param name="e">Event data.</param>
        private void MainForm_Load(object sender, EventArgs e)
        {
            DoubleBuffered = true;

            // The product version is appended directly to the resource title, with no separator
            // added here.
            var formTitle = Resources.Application_Title + Application.ProductVersion;
            Text = formTitle;

            SetInitialControlsState();
        }

        /// <summary>
        /// Sets initial Properties of Controls. Here we can configure all the controls and form.
        /// But remember all controls customization must be done here.
        /// </summary>
        private void SetInitialControlsState()
        {
            lblCurrentAction.Text = Resources.MainForm_Initial_Current_Action_Text;

            BackgroundImage = Resources.main_form_background_normal;

            txtReportFilePath.UnpressedBorderColor = ColoursConstants.GrayBorderColor;
            txtReportFilePath.PressedBorderColor = ColoursConstants.PressedReportPathTextBoxBorderColor;
            txtReportFilePath.MouseHoverBorderColor = ColoursConstants.MouseHoverReportPathTextBoxBorderColor;
         
            btnCreateReport.Text = Resources.MainForm_btnCreateReport_Start;
            btnCreateReport.UnpressedBorderColor = ColoursConstants.GrayBorderColor;
            btnCreateReport.PressedBorderColor = ColoursConstants.PressedControlsThemeColor;
            btnCreateReport.MouseHoverBorderColor = ColoursConstants.MouseHoverControlsThemeColor;

            btnCreateReport.UnpressedTextColor = ColoursConstants.UnpressedContolsThemeColor;
            btnCreateReport.PressedTextColor = ColoursConstants.PressedControlsThemeColor;
            btnCreateReport.MouseHoverTextColor = ColoursConstants.MouseHoverControlsThemeColor;
            btnCreateReport.BackgroundColor = ColoursConstants.DefaultCommonBackgroundColor;

            btnAppClose.BackgroundColor = ColoursConstants.DefaultCommonBackgroundColor;
            btnAppClose.PressedBorderColor = ColoursConstants.DefaultCommonBackgroundColor;
            btnAppClose.MouseHoverBorderColor = ColoursConstants.DefaultCommonBackgroundColor;

            btnSelectFolder.BackgroundColor = ColoursConstants.DefaultCommonBackgroundColor;
            btnSelectFolder.UnpressedBorderColor = ColoursConstants.GrayBorderColor;
            btnSelectFolder.PressedBorderColor = ColoursConstants.PressedControlsThemeColor;
            btnSelectFolder.MouseHoverBorderColor = ColoursConstants.MouseHoverControlsThemeColor;

            btnSelectFolder.UnpressedTextColor = ColoursConstants.UnpushedSelectFolderButtonColor;
            btnSelectFolder.PressedTextColor = ColoursConstants.PressedControlsThemeColor;
            btnSelectFolder.MouseHoverTextColor = ColoursConstants.MouseHoverControlsThemeColor;

            commonProgressBar.BarColor = ColoursConstants.UnpressedContolsThemeColor;
            commonProgressBar.BorderColor = ColoursConstants.DefaultCommonBackgroundColor;
            commonProgressBar.BackgroundColor = ColoursConstants.MousePressedCommonBackgroundColor;

            ttCurrentAction.ToolTipIcon = ToolTipIcon.None;
            ttCurrentAction.IsBalloon = false;
            ttCurrentAction.ShowAlways = true;

            // OnPropertyChanged pushes each checkbox change to the view model at once, so the
            // flags are current before Run starts.
            chkIncludeAvzLogs.DataBindings.Add(new Binding("Checked", _gsiExecuteViewModel, "IncludeAvzLogs", false, DataSourceUpdateMode.OnPropertyChanged));
            chkIncludeEventLogs.DataBindings.Add(new Binding("Checked", _gsiExecuteViewModel, "IncludeWindowsEventLogs", false, DataSourceUpdateMode.OnPropertyChanged));
            
            // OnValidation means typed text reaches OutputReportArchivePath only when the text box
            // is validated, not on every keystroke.
            var txtBinding = new Binding("Text", _gsiExecuteViewModel, "OutputReportArchivePath", false, DataSourceUpdateMode.OnValidation);
            txtReportFilePath.DataBindings.Add(txtBinding);
        }

        /// <summary>
        /// The “Close Application” button “Control.Click” event handler.
        /// </summary>
        /// <param name="sender">Control that sends message.</param>
        /// <param name="e">Arguments.</param>
        private void btnAppClose_Click(object sender, System.EventArgs e)
        {
            lock (_syncRoot)
            {
                // While a run is active the user must confirm; declining returns at once and
                // leaves both the run and the form alive.
                if (_backgroundWorker.IsBusy)
                {
                    if (!RequestStopConfirmation())
                    {
                        return;
                    }

                    // CancelAsync only raises CancellationPending; the worker keeps running until
                    // Run returns.
                    _backgroundWorker.CancelAsync();
                }

                // Wait for bg thread termination and then close.
                // The controls belong to the form's thread, so the waiting thread changes them
                // through Invoke.
                var applicationExitThread = new Thread(() =>
                    {
                        Invoke(new MethodInvoker(() => Application.UseWaitCursor = true));

                        // IsBusy turns false only when completion is posted back to the UI thread,
                        // so this wait has to run on a separate thread; if nothing was running it
                        // ends immediately.
                        while (_backgroundWorker.IsBusy)
                        {
                        }

                        Invoke(new MethodInvoker(() =>
                        {
                            Application.UseWaitCursor = false;

                            commonProgressBar.Value = 0;
                            Application.Exit();
                        }));
                    }
                );

                applicationExitThread.Start();
            }
        }
        
        /// <summary>
        /// The “Start” || “Restart” button Control.Click event handler.
        /// 
        /// 1. Start extracting
        ///     Buttons_Text = “Start”
        ///           |            |
        ///           V            V
        ///     Buttons_Text      Progress and
        ///      = “Stop”      “time gone by” counters
        ///           |             |
        ///           V             V
        ///     Confirm request   Confirm request
        ///           |             |
        ///           |<<===========|
        ///           V
        ///     Worker.Cancel() Method
        /// 
        /// 2. Extraction complete
        ///     Buttons_Text = “Restart”
        /// </summary>
        /// <param name="sender">Control that sends message.</param>
        /// <param name="e">Arguments.</param>
        private void btnCreateReport_Click(object sender, System.EventArgs e)
        {
            // When idle the button starts a run after an optional overwrite check; when busy the
            // same button asks to stop.
            if (!_backgroundWorker.IsBusy)
            {
                var shouldStartCreatingReport = true;
                
                if (_gsiExecuteViewModel.IsReportFileAlreadyExists())
                {
                    // Three buttons are shown, but only Yes starts the run; No and Cancel both
                    // leave the form idle.
                    var result = MessageBox.Show(
                        string.Format("Are you sure you want to replace existing file {0}?", _gsiExecuteViewModel.OutputReportArchivePath),
                        Application.ProductName,
                        MessageBoxButtons.YesNoCancel,
                        MessageBoxIcon.Question);

                    shouldStartCreatingReport = result == DialogResult.Yes;
                }

                if (shouldStartCreatingReport)
                {
                    // Subscribed once per run and removed in RunWorkerCompleted, so repeated runs
                    // never stack handlers.
                    _gsiExecuteViewModel.ExecutionProgressChanged += OnExecutionProgressChanged;

                    // Set before RunWorkerAsync so the first progress report, which may arrive
                    // very soon, cannot miss it.
                    _justStarted = true;
                    _backgroundWorker.RunWorkerAsync();
                }
            }
            else
            {
                // RequestStopConfirmation returns false if a stop is already pending, so a second
                // click neither asks again nor cancels twice.
                if (RequestStopConfirmation())
                {
                    _backgroundWorker.CancelAsync();
                }
            }
        }

        private void OnExecutionProgressChanged(object sender, OverallProgressChangedEventArgs e)
        {
            // ReportProgress marshals the value to the UI thread; the module name travels as
            // UserState and returns as e.UserState in BackgroundWorker_ProgressChanged.
            _backgroundWorker.ReportProgress(e.Progress, e.ModuleName);
        }

        #endregion

        /// <summary>
        /// The event handler of <see cref="BackgroundWorker.ProgressChanged"/>.
        /// Used for updating the progress bar.
        /// </summary>
        /// <param name="sender">Message sender.</param>
        /// <param name="e">Event data.</param>
        private void BackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // The running-state UI is applied on the first report rather than on the click, so a
            // run that never reports keeps the Start text and hidden timer until it completes.
            if (_justStarted)
            {
                _justStarted = false;

                SetEnableControlsWhileDataExcracting(false); // gray mode

                ShowAndStartDurationTimer();

                btnCreateReport.Text = Resources.MainForm_btnCreateReport_Stop;

                Refresh();
            }

            // The as-cast turns a non-string UserState into null, which
            // ShowCurrentExecutionProgress treats as an empty name.
            ShowCurrentExecutionProgress(e.ProgressPercentage, e.UserState as string);
        }

        /// <summary>
        /// Fires when the <see cref="BackgroundWorker"/> process finishing or has killed,
        /// you just can do what you need with them.
        /// </summary>
        /// <param name="sender">Who send the message</param>
        /// <param name="e">ProgressFinishedEventArgs</param>
        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Unsubscribing first keeps a following run from receiving duplicate progress
            // notifications.
            _gsiExecuteViewModel.ExecutionProgressChanged -= OnExecutionProgressChanged;

            // Exceptions thrown by Run arrive here as e.Error; an archive creation failure is
            // shown to the user, and any other is only logged.
            if (e.Error != null)
            {
                if (e.Error is CannotCreateArchiveException)
                {
                    MessageBox.Show(Resources.Report_File_Path_Is_Incorrect__, GuiConstants.ApplicationFullName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    _logger.WriteError(e.Error.Message);
                }
            }

            // Runs for every outcome, whether finished, failed or stopped.
            RefreshFormAfterDataExtraction();
        }

        /// <summary>
        /// Contains operations to be performed on the background thread.
        /// Here -- gather the needed information,
        /// </summary>
        /// <param name="sender">Message sender.</param>
        /// <param name="e">Event data.</param>
        private void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a thread-pool thread; progress reaches the controls only through
            // OnExecutionProgressChanged and ReportProgress.
            _gsiExecuteViewModel.Run();
        }

        /// <summary>
        /// Shows the confirmation form when user wants to finish all the operation.
        /// </summary>
        /// <returns>Yes - if apply; No - if should continue</returns>
        private bool RequestStopConfirmation()
        {
            // A stop already requested makes this return false without a dialog, which also makes
            // the close handler return without closing.
            if (_backgroundWorker.CancellationPending)
            {
                _logger.WriteDebug("Stop has already been requested");

                return false;
            }

            var result = MessageBox.Show(
                Resources.Are_You_Shure_To_Interopt_Operation,
                Resources.Application_Title,
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question);

            return result == DialogResult.Yes;
        }

        /// <summary>
        /// Updates the progress bar.
        /// </summary>
        /// <param name="currentProgress">Position that must be shows on the progress bar. Calceled to the percents.</param>
        /// <param name="executionstepName">A text in the progress bar.</param>
        private void ShowCurrentExecutionProgress(int currentProgress, string executionstepName)
        {
            // The value is passed as given; the designer sets the bar's range to 0 through 100.
            commonProgressBar.Value = currentProgress;

            var currentActionTitle = executionstepName ?? "";
            // Example: a 70-character step name shows its first 50 characters followed by "...",
            // the tooltip keeps all 70, and a null name shows only "...".
            var currentExecutionmessage = currentActionTitle.Length > CurrentActionLengthLimit
                ? currentActionTitle.Substring(0, CurrentActionLengthLimit)
                : currentActionTitle;

            lblCurrentAction.Text = string.Format("{0}...", currentExecutionmessage);

            ttCurrentAction.SetToolTip(lblCurrentAction, currentActionTitle);

            // Repaints at once so the label and bar update between frequent reports.
            Refresh();
        }

        /// <summary>
        /// Normalizes GUI when extracting is finishing
        /// or it has killed.
        /// <list type="bullet">
        /// <item>Enables all the controls;</item>
        /// <item>Buttons.Text = "Restart";</item>
        /// <item>Stop "time gone by" counter.</item>
        /// </list>
        /// </summary>
        private void RefreshFormAfterDataExtraction()
        {
            //---------------------------
            // Normalize GUI
            //---------------------------
            try
            {
                // The finally block repeats the Restart text and does the remaining steps even if
                // this Refresh throws, so the controls are always re-enabled and the timer
                // stopped.
                btnCreateReport.Text = Resources.MainForm_btnCreateReport_Restart;
                Refresh();
            }
            finally
            {
                Enabled = true; // icon on Taskbar will  not lighten

                lblCurrentAction.Text = Resources.MainForm_Initial_Current_Action_Text;
                btnCreateReport.Enabled = true;

                btnCreateReport.Text = Resources.MainForm_btnCreateReport_Restart;

                // Re-enables the path, folder button and checkboxes that were greyed out on the
                // first progress report.
                SetEnableControlsWhileDataExcracting(true);

                StopDurationTimer();

                Refresh();
            }
        }

        private void ShowAndStartDurationTimer()
        {
            // Resetting here makes each run count from zero rather than continue the previous
            // total.
            _durationTimeSpan = TimeSpan.FromSeconds(0);
            lblDuration.Show();
            DurationTimer.Start();
        }

        private void StopDurationTimer()
        {
            DurationTimer.Stop();
        }

        /// <summary>
        /// Event handler of <see cref="DurationTimer"/> "Timer.Tick" event.
        /// Used for counting "time gone by".
        /// </summary>
        /// <param name="sender">Who send message.</param>
        /// <param name="e">Event argument.</param>
        private void DurationTimer_Tick(object sender, System.EventArgs e)
        {
            // Adds the interval instead of reading a clock: with the designer's 1000 ms interval
            // the label shows 00:00:01, 00:00:02, and so on, and a late tick still counts as one
            // interval.
            _durationTimeSpan = _durationTimeSpan.Add(TimeSpan.FromMilliseconds(DurationTimer.Interval));

            lblDuration.Text = _durationTimeSpan.ToString();
        }

        /// <summary>
        /// Sets the availability of all controls.
        /// </summary>
        /// <param name="enabled">True: enabled; False: disabled.</param>
        private void SetEnableControlsWhileDataExcracting(bool enabled)
        {
            // The Start/Stop button and the close button are left enabled so a running extraction
            // can still be stopped.
            txtReportFilePath.Enabled = enabled;
            btnSelectFolder.Enabled = enabled;
            chkIncludeEventLogs.Enabled = enabled;
            chkIncludeAvzLogs.Enabled = enabled;
        }

        /// <summary>
        /// Handles the "Click" event of "Select folder" button.
        /// </summary>
        /// <param name="sender">Who send message.</param>
        /// <param name="e">Event argument.</param>
        private void btnSelectFolder_Click_1(object sender, System.EventArgs e)
        {
            // Only the file name is carried into the dialog; the dialog's own overwrite prompt is
            // off in the designer, and replacing is confirmed in btnCreateReport_Click instead.
            saveReportFileDialog.FileName = Path.GetFileName(txtReportFilePath.Text);
            if (saveReportFileDialog.ShowDialog() == DialogResult.OK)
            {
                txtReportFilePath.Text = saveReportFileDialog.FileName;
                txtReportFilePath.DataBindings["Text"].WriteValue();
            }
        }

        /// <summary>
        /// Handles the "MouseDown" event of "MainForm".
        /// </summary>
        /// <param name="sender">Who send message.</param>
        /// <param name="e">Event argument.</param>
        private void MainForm_MouseDown(object sender, MouseEventArgs e)
        {
            // Releasing capture and sending WM_NCLBUTTONDOWN with HT_CAPTION makes Windows treat
            // the press as a title-bar drag, so the borderless form can be moved.
            if (e.Button == MouseButtons.Left)
            {
                Refresh();

                User32.ReleaseCapture();
                User32.SendMessage(Handle, WindowsMessages.WM_NCLBUTTONDOWN, WindowsMessages.HT_CAPTION, 0);
            }
        }

        /// <summary>
        /// Handles the "MouseUp" event of "MainForm".
        /// </summary>
        /// <param name="sender">Who send message.</param>
        /// <param name="e">Event argument.</param>
        private void MainForm_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                BackgroundImage = Resources.main_form_background_normal;

                Refresh();

                User32.ReleaseCapture();
                User32.SendMessage(Handle, 162, WindowsMessages.HT_CAPTION, 0);
            }
        }

        private void InitFonts()
        {
            InitFont(Resources.Tahoma);
        }

        private void InitFont(byte[] fontBytes)
        {
            try
            {

                // AddMemoryFont takes an unmanaged pointer, so the bytes are copied into a
                // CoTaskMem block of the same length first.
                var fontDataLength = fontBytes.Length;
                var fontMemoryPointer = Marshal.AllocCoTaskMem(fontDataLength);
                Marshal.Copy(fontBytes, 0, fontMemoryPointer, fontDataLength);

                _privateFontCollection.AddMemoryFont(fontMemoryPointer, fontDataLength);

                _logger.WriteDebug("Loaded font name is \"{0}\"", _privateFontCollection.Families.Last().Name);

                _fontMemoryPointer = fontMemoryPointer;

            }
            catch (Exception exception)
            {
                // Any failure is logged and swallowed; the controls then keep their designer fonts
                // because SetFontToControls finds no families.
                _logger.WriteError("An exception occurred while load MuseoSans font: {0}", exception);
            }
        }

        private void SetFontToControls()
        {
            // Sizes are applied in the order 9, 11, 8, so a later success overwrites an earlier
            // one: when all load, lblApplicationName ends at 11 and lblReportFileTitle at 8.
            Font preloadedTahoma9;

            if (TryCreateFontForPreloadedOne("Tahoma", 9, out preloadedTahoma9))
            {
                lblReportFileTitle.Font = preloadedTahoma9;

                lblApplicationName.Font = preloadedTahoma9;
            }
            else
            {
                _logger.WriteError("Unable to load the Tahoma size 9 font");
            }

            Font preloadedTahoma11;

            if (TryCreateFontForPreloadedOne("Tahoma", 11, out preloadedTahoma11))
            {
                lblApplicationName.Font = preloadedTahoma11;
                
             
                btnCreateReport.Font = preloadedTahoma11;
            }
            else
            {
                _logger.WriteError("Unable to load the Tahoma size 11 font");
            }

            Font preloadedTahoma8;

            if (TryCreateFontForPreloadedOne("Tahoma", 8, out preloadedTahoma8))
            {
                chkIncludeEventLogs.Font = preloadedTahoma8;
                txtReportFilePath.Font = preloadedTahoma8;
                lblCurrentAction.Font = preloadedTahoma8;
                lblReportFileTitle.Font = preloadedTahoma8;
                lblDuration.Font = preloadedTahoma8;
            }
            else
            {
                _logger.WriteError("Unable to load the Tahoma size 8 font");
            }
        }

        private bool TryCreateFontForPreloadedOne(string preloadedFontName, float emSize, out Font font)
        {
            font = null;

            // An empty collection and a missing family both return false with font left null, and
            // the caller keeps the control's existing font.
            if (_privateFontCollection.Families.Length != 0)
            {

                // String == is an ordinal, case-sensitive comparison, so the family name must
                // match exactly.
                var fontFamily = _privateFontCollection.Families.FirstOrDefault(family => family.Name == preloadedFontName);

                if (fontFamily != null)
                {
                    _logger.WriteDebug("{0} was found. Use it for controls.", preloadedFontName);

                    // emSize is in points, the default unit of this Font constructor.
                    font = new Font(fontFamily, emSize);

                    return true;
                }
                else
                {
                    _logger.WriteError("Unable to find {0} font. Use default fonts.", preloadedFontName);

                }
            }

            else
            {
                _logger.WriteError("There are not any elements in current font families collection. Use default fonts.");

            }

            return false;
        }

        /// <summary>
        ///     Handles the MouseLeave event of the MainForm.
        ///     Used for button imitation.
        /// </summary>
        /// <param name="sender">
        ///     Who send message.
        /// </param>
        /// <param name="e">
        ///     Event argument.
        /// </param>
        private void MainForm_MouseLeave(object sender, EventArgs e)
        {
            // Restores the normal background whenever the pointer leaves the form.
            BackgroundImage = Resources.main_form_background_normal;

            Refresh();
        }

        /// <summary>
        ///     Handles the MouseHover event of the MainForm.
        ///     Used for showing hover states for controls.
        /// </summary>
        /// <param name="sender">
        ///     Who send message.
        /// </param>
        /// <param name="e">
        ///     Event argument.
        /// </param>
        private void MainForm_MouseHover(object sender, EventArgs e)
        {
            SetMouseHoverControlsProperties();

            Refresh();
        }

        /// <summary>
        ///     Handles the MouseEnter event of the MainForm.
        ///     Used for showing hover states for controls.
        /// </summary>
        /// <param name="sender">
        ///     Who send message.
        /// </param>
        /// <param name="e">
        ///     Event argument.
        /// </param>
        private void MainForm_MouseEnter(object sender, EventArgs e)
        {
            SetMouseHoverControlsProperties();

            Refresh();
        }
        
        /// <summary>
        /// Only repaints the form, so the hover and enter handlers each end up repainting twice.
        /// </summary>
        private void SetMouseHoverControlsProperties()
        {
            Refresh();
        }
    }
}
