/*
 * The window's code-behind runs two conversions: a list of Bates ranges is expanded into single
 * page numbers, and a list of page numbers is combined into ranges. A Start click disables the
 * controls, and readOptionsFromGUI checks the input path for the selected tab, asks for an output
 * path and, for ranges-to-list, picks the separator. An async void wrapper then runs the worker on
 * a background task. The worker counts lines, reads them into a list, hands the list to a
 * converter and writes the results as UTF-8, sending every control update through
 * Dispatcher.Invoke. The converter's progress events set error-count fields, and the wrapper reads
 * these after the await to choose its completion message.
 */
namespace RangeConverter
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.IO.IsolatedStorage;
    using System.Reflection;
    using System.Text;
    using System.Windows;
    using Microsoft.Win32;

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// Hold the error count from the latest progress event of each converter. The async
        /// wrappers read them once the background task ends. Only _LTRerrorCount is zeroed when a
        /// run starts.
        /// </summary>
        private int _LTRerrorCount = 0;
        private int _RTLerrorCount = 0;
        /// <summary>
        /// Holds the character code of the separator chosen in cbSeparator. readOptionsFromGUI sets
        /// it only when the first tab is selected, and it is passed to the range-to-list converter.
        /// </summary>
        private int _separator;

        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Set by readOptionsFromGUI. The worker methods open their files through these static
        /// properties, so the properties must be set before a conversion starts.
        /// </summary>
        public static string RangeInputPath { get; set; }

        public static string RangeOutputPath { get; set; }

        public static string ListInputPath { get; set; }

        public static string ListOutputPath { get; set; }

        /// <summary>
        /// Controls are disabled before validation so a second run can't start. If validation fails
        /// they are re-enabled here; otherwise the async wrapper re-enables them when the run
        /// succeeds or throws.
        /// </summary>
        private void btnStartRangesToList_Click(object sender, RoutedEventArgs e)
        {
            DisableControls();

            // Start Processing
            if (readOptionsFromGUI())
            {
                ConvertRangesToListAsync(RangeInputPath, RangeOutputPath);
            }
            else
            {
                EnableControls();
            }
        }

        private void btnStartListToRanges_Click(object sender, RoutedEventArgs e)
        {
            // Reset so that a count left from an earlier run is not reported if this run raises no
            // progress event.
            _LTRerrorCount = 0;

            DisableControls();

            // Start Processing
            if (readOptionsFromGUI())
            {
                ConvertListToRangesAsync(ListInputPath, ListOutputPath);
            }
            else
            {
                EnableControls();
            }
        }

        /// <summary>
        /// The chosen file only fills the text box. It is checked for existence later, in
        /// readOptionsFromGUI.
        /// </summary>
        private void btnBrowseInputRtL_Click(object sender, RoutedEventArgs e)
        {
            // Configure open file dialog box
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.DefaultExt = ".txt"; // Default file extension
            dlg.Filter = "List Files (*.txt)|*.txt|All Files (*.*)|*.*"; // Filter files by extension

            // Show open file dialog box
            bool? result = dlg.ShowDialog();

            // Process open file dialog box results
            if (result == true)
            {
                // Open document
                tbInputPathRtL.Text = dlg.FileName;
            }
        }

        private void btnBrowseInputLtR_Click(object sender, RoutedEventArgs e)
        {
            // Configure open file dialog box
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.DefaultExt = ".txt"; // Default file extension
            dlg.Filter = "List Files (*.txt)|*.txt|All Files (*.*)|*.*"; // Filter files by extension

            // Show open file dialog box
            bool? result = dlg.ShowDialog();

            // Process open file dialog box results
            if (result == true)
            {
                // Open document
                tbInputPathLtR.Text = dlg.FileName;
            }
        }

        #region Events

        /// <summary>
        /// The GotFocus/LostFocus handlers keep placeholder text. The box is cleared on focus only
        /// while it shows the exact prompt, and the prompt comes back on losing focus only if the
        /// box is empty. A prompt left in place fails the File.Exists check as an invalid input
        /// path.
        /// </summary>
        private void tbInputPathRtL_GotFocus(object sender, RoutedEventArgs e)
        {
            if (tbInputPathRtL.Text == "Enter Bates Range List Input Path")
            {
                tbInputPathRtL.Text = "";
            }
        }

        private void tbInputPathLtR_GotFocus(object sender, RoutedEventArgs e)
        {
            if (tbInputPathLtR.Text == "Enter Bates List Input Path")
            {
                tbInputPathLtR.Text = "";
            }
        }

        private void tbInputPathRtL_LostFocus(object sender, RoutedEventArgs e)
        {
            if (tbInputPathRtL.Text == "")
            {
                tbInputPathRtL.Text = "Enter Bates Range List Input Path";
            }
        }

        private void tbInputPathLtR_LostFocus(object sender, RoutedEventArgs e)
        {
            if (tbInputPathLtR.Text == "")
            {
                tbInputPathLtR.Text = "Enter Bates List Input Path";
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Set Form Title
            var version = Assembly.GetExecutingAssembly().GetName().Version;
            var name = Assembly.GetExecutingAssembly().GetName().Name;
            Title = name + " v" + version.Major + "." + version.Minor + "." + version.Build;

            // Check License Agreement
            if (CheckLicenseAgreement())
            {
                // CheckLicenseAgreement is true while the marker file is missing. As long as that
                // holds, this modal dialog appears on every window load.
                var EULA = new Agreement();
                EULA.ShowDialog();
            }
        }

        #endregion

        #region Helper Methods

        private bool CheckLicenseAgreement()
        {
            // The store is per user and per assembly, so each user account has its own marker
            // file.
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForAssembly();

            return !store.FileExists("MDWCqwe8");
        }

        /// <summary>
        /// Returns false after a message box when a check fails, and the click handler then
        /// re-enables the controls. Tab index 0 is ranges-to-list. The save dialog opens only after
        /// the input path passes. Cancelling it yields an empty string, which is reported as an
        /// invalid output path.
        /// </summary>
        private bool readOptionsFromGUI()
        {
            if (tabControl.SelectedIndex == 0)
            {
                // Get Range Input Path
                if (string.IsNullOrEmpty(tbInputPathRtL.Text.Trim()) || !File.Exists(tbInputPathRtL.Text.Trim()))
                {
                    MessageBox.Show("Invalid input path", "Exception");
                    return false;
                }

                RangeInputPath = tbInputPathRtL.Text.Trim();

                // Get output path
                RangeOutputPath = GetOutputPath();

                if (string.IsNullOrEmpty(RangeOutputPath.Trim()))
                {
                    MessageBox.Show("Invalid output path", "Exception");
                    return false;
                }

                // Index 0, and any index not listed, including -1 when nothing is selected, maps
                // to tab. The stored value is the character code; for example, ',' becomes 44.
                switch (cbSeparator.SelectedIndex)
                {
                    case 0:
                        {
                            _separator = Convert.ToInt32('\t');
                            break;
                        }

                    case 1:
                        {
                            _separator = Convert.ToInt32(',');
                            break;
                        }

                    case 2:
                        {
                            _separator = Convert.ToInt32('|');
                            break;
                        }

                    case 3:
                        {
                            _separator = Convert.ToInt32('-');
                            break;
                        }

                    default:
                        {
                            _separator = Convert.ToInt32('\t');
                            break;
                        }
                }
            }
            else
            {
                // Get List Input Path
                if (string.IsNullOrEmpty(tbInputPathLtR.Text.Trim()) || !File.Exists(tbInputPathLtR.Text.Trim()))
                {
                    MessageBox.Show("Invalid input path", "Exception");
                    return false;
                }

                ListInputPath = tbInputPathLtR.Text.Trim();

                // Get output path
                ListOutputPath = GetOutputPath();

                if (string.IsNullOrEmpty(ListOutputPath.Trim()))
                {
                    MessageBox.Show("Invalid output path", "Exception");
                    return false;
                }
            }

            return true;
        }

        private void DisableControls()
        {
            // Disable Controls
            tabControl.IsEnabled = false;

            tbInputPathRtL.IsEnabled = false;
            btnBrowseInputRtL.IsEnabled = false;
            btnStartRangesToList.IsEnabled = false;

            tbInputPathLtR.IsEnabled = false;
            btnBrowseInputLtR.IsEnabled = false;
            btnStartListToRanges.IsEnabled = false;
        }

        private void EnableControls()
        {
            // Enable Controls
            tabControl.IsEnabled = true;

            tbInputPathRtL.IsEnabled = true;
            btnBrowseInputRtL.IsEnabled = true;
            btnStartRangesToList.IsEnabled = true;

            tbInputPathLtR.IsEnabled = true;
            btnBrowseInputLtR.IsEnabled = true;
            btnStartListToRanges.IsEnabled = true;
        }

        /// <summary>
        /// Returns an empty string when the dialog is cancelled or closed. FilterIndex is 1-based,
        /// so 2 preselects the "All files" filter.
        /// </summary>
        private string GetOutputPath()
        {
            string path = String.Empty;

            Microsoft.Win32.SaveFileDialog saveFileDialog1 = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog1.Title = "Please Choose Output Path";
            saveFileDialog1.CheckPathExists = true;
            saveFileDialog1.DefaultExt = "txt";
            saveFileDialog1.Filter = "Text files (*.txt)|*.txt|All files (*.*)|*.*";
            saveFileDialog1.FilterIndex = 2;
            saveFileDialog1.RestoreDirectory = true;

            // Show save file dialog box
            bool? result = saveFileDialog1.ShowDialog();

            // Process save file dialog box results
            if (result == true)
            {
                path = saveFileDialog1.FileName;
            }
            else
            {
                path = "";
            }

            return path;
        }

        /// <summary>
        /// An exception thrown inside the task is rethrown at the await and caught below. The code
        /// after the await resumes on the UI thread, so it can touch controls directly, while the
        /// worker has to use Dispatcher.Invoke.
        /// </summary>
        private async void ConvertRangesToListAsync(string InputPath, string OutputPath)
        {
            // Run the conversion on a background task
            try
            {
                await System.Threading.Tasks.Task.Factory.StartNew(() => this.ConvertRangesToList(InputPath, OutputPath));
            }
            catch (Exception ex)
            {
                // A failure, such as a locked output file, is shown and gives the controls back
                // instead of the completion message.
                EnableControls();
                MessageBox.Show(ex.Message, "Exception");
                return;
            }

            EnableControls();

            // Let user know we're done processing
            tbStatus.Text = "Processing Complete";

            // The message depends on the count: none gives the plain notice, 1 the singular
            // wording, and for example 3 gives "3 errors were encountered".
            if (_RTLerrorCount == 0)
            {
                MessageBox.Show("Processing complete without errors.", "Done", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else if (_RTLerrorCount == 1)
            {
                MessageBox.Show("Processing complete. 1 error was encountered. Please see error log for details.", "Done", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            else
            {
                MessageBox.Show("Processing complete. " + _RTLerrorCount.ToString() + " errors were encountered. Please see error log for details.", "Done", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void ConvertRangesToList(string InputPath, string OutputPath)
        {
            // Runs on the background task. The error log is named from the output path plus
            // "_Errors_", a timestamp and ".csv". The timestamp format uses dots in place of the
            // slashes and colons that Windows file names can't contain, and a 12-hour clock with
            // an AM/PM designator.
            using (var ErrorLogger = new Logger(OutputPath + "_Errors_" + DateTime.Now.ToString("M.dd.yyyy hh.mm.ss tt") + ".csv", Logger.LogType.ErrorLog))
            {
                // initialize the Range to List converter
                BatesRangeToListConverter converter = new BatesRangeToListConverter(ErrorLogger, _separator);
                converter.ProgressChanged += RTLConverterProgressChanged;

                List<string> MyDocList = new List<string>();
                List<BatesBreakPair> MyOutputList = new List<BatesBreakPair>();

                // Get Number of Lines in Input List
                int LineCount = 0;

                this.Dispatcher.Invoke(() =>
                    {
                        tbStatus.Text = "Reading Input File";
                    });

                // The true argument lets the reader detect the encoding from a byte order mark.
                using (StreamReader reader = new StreamReader(RangeInputPath, true))
                {
                    // Peek returns -1 at the end of the stream, which stops the loop.
                    while (reader.Peek() > -1)
                    {
                        reader.ReadLine();
                        LineCount++;
                    }
                }

                this.Dispatcher.Invoke(() =>
                    {
                        tbStatus.Text = "Processing Input File";
                        pbStatus.Maximum = LineCount;
                    });

                // Import Document List
                using (var reader = new StreamReader(RangeInputPath, true))
                {
                    int status = 0;
                    string currentline = null;
                    while (reader.Peek() > -1)
                    {
                        currentline = reader.ReadLine();

                        // Every line, blank ones included, goes to the converter unfiltered.
                        MyDocList.Add(currentline);
                        status++;

                        // Report progress every 1000 docs
                        if ((status % 1000) == 0)
                        {
                            this.Dispatcher.Invoke(() =>
                            {
                                pbStatus.Value = status;
                            });
                        }
                    }
                }

                this.Dispatcher.Invoke(() =>
                    {
                        tbStatus.Text = "Splitting Ranges";
                        // The maximum is reset to the list size because the converter's progress
                        // events report positions within this list.
                        pbStatus.Maximum = MyDocList.Count;
                    });

                // During this call the converter raises ProgressChanged, and
                // RTLConverterProgressChanged stores the error count and moves the bar.
                MyOutputList = converter.ConvertRangeToList(MyDocList);
                converter.ProgressChanged += RTLConverterProgressChanged;
                converter = null;

                // Write out results
                this.Dispatcher.Invoke(() =>
                    {
                        tbStatus.Text = "Writing Output";
                        pbStatus.Maximum = MyOutputList.Count;
                    });

                const int filebuffer = 1024 * 1024;
                // The false argument overwrites any existing file, and the 1 MiB buffer cuts down
                // on disk writes. Only PageBates is written; the DocBreak flag of each pair is not
                // used here.
                using (StreamWriter writer = new StreamWriter(RangeOutputPath, false, Encoding.UTF8, filebuffer))
                {
                    int status = 0;
                    foreach (BatesBreakPair result in MyOutputList)
                    {
                        writer.WriteLine(result.PageBates);
                        status++;

                        // Report progress every 1000 results
                        if ((status % 1000) == 0)
                        {
                            this.Dispatcher.Invoke(() =>
                            {
                                pbStatus.Value = status;
                            });
                        }
                    }

                    // The bar is forced to its maximum because a final batch of fewer than 1000
                    // results never triggers an update.
                    writer.Flush();
                    writer.Close();
                    this.Dispatcher.Invoke(() =>
                    {
                        pbStatus.Value = pbStatus.Maximum;
                    });
                }
            }
        }

        /// <summary>
        /// Same flow as ConvertRangesToListAsync, but it reads _LTRerrorCount to choose the
        /// completion message.
        /// </summary>
        private async void ConvertListToRangesAsync(string InputPath, string OutputPath)
        {
            // Run the conversion on a background task
            try
            {
                await System.Threading.Tasks.Task.Factory.StartNew(() => this.ConvertListToRanges(InputPath, OutputPath));
            }
            catch (Exception ex)
            {
                // A failure, such as a locked output file, is shown and gives the controls back
                // instead of the completion message.
                EnableControls();
                MessageBox.Show(ex.Message, "Exception");
                return;
            }

            EnableControls();

            // Let user know we're done processing
            tbStatus.Text = "Processing Complete";

            // Same three-way choice of message as for ranges-to-list, driven by the list-to-range
            // error count.
            if (_LTRerrorCount == 0)
            {
                MessageBox.Show("Processing complete without errors.", "Done", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else if (_LTRerrorCount == 1)
            {
                MessageBox.Show("Processing complete. 1 error was encountered. Please see error log for details.", "Done", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            else
            {
                MessageBox.Show("Processing complete. " + _LTRerrorCount.ToString() + " errors were encountered. Please see error log for details.", "Done", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void ConvertListToRanges(string InputPath, string OutputPath)
        {
            // Same steps as ConvertRangesToList: count lines, read them, convert, then write. This
            // converter takes no separator, and the file paths come from ListInputPath and
            // ListOutputPath.
            using (var ErrorLogger = new Logger(OutputPath + "_Errors_" + DateTime.Now.ToString("M.dd.yyyy hh.mm.ss tt") + ".csv", Logger.LogType.ErrorLog))
            {
                // initialize the List to Range converter
                BatesListToRangeConverter converter = new BatesListToRangeConverter(ErrorLogger);
                converter.ProgressChanged += LTRConverterProgressChanged;

                List<string> MyDocList = new List<string>();
                List<BatesRange> MyOutputList = new List<BatesRange>();

                // Get Number of Lines in Input List
                int LineCount = 0;

                this.Dispatcher.Invoke(() =>
                    {
                        tbStatus.Text = "Reading Input File";
                    });

                // First of two reads of the input: this pass only sets the progress-bar maximum.
                using (StreamReader reader = new StreamReader(ListInputPath, true))
                {
                    while (reader.Peek() > -1)
                    {
                        reader.ReadLine();
                        LineCount++;
                    }
                }

                this.Dispatcher.Invoke(() =>
                    {
                        tbStatus.Text = "Processing Input File";
                        pbStatus.Maximum = LineCount;
                    });

                // Import Document List
                using (var reader = new StreamReader(ListInputPath, true))
                {
                    int status = 0;
                    string currentline = null;
                    while (reader.Peek() > -1)
                    {
                        currentline = reader.ReadLine();

                        MyDocList.Add(currentline);
                        status++;

                        // Report progress every 1000 docs
                        if ((status % 1000) == 0)
                        {
                            this.Dispatcher.Invoke(() =>
                            {
                                pbStatus.Value = status;
                            });
                        }
                    }
                }

                // Reset before converting because LTRConverterProgressChanged reports positions
                // within MyDocList.
                this.Dispatcher.Invoke(() =>
                    {
                        tbStatus.Text = "Combining Bates Numbers to Ranges";
                        pbStatus.Maximum = MyDocList.Count;
                    });

                MyOutputList = converter.ConvertListToRanges(MyDocList);
                // Unsubscribed once the conversion returns, so no later event can reach this
                // window.
                converter.ProgressChanged -= LTRConverterProgressChanged;
                converter = null;

                // Write out results
                this.Dispatcher.Invoke(() =>
                    {
                        tbStatus.Text = "Writing Output";
                        pbStatus.Maximum = MyOutputList.Count;
                    });

                const int filebuffer = 1024 * 1024;
                using (StreamWriter writer = new StreamWriter(ListOutputPath, false, Encoding.UTF8, filebuffer))
                {
                    int status = 0;
                    foreach (BatesRange result in MyOutputList)
                    {
                        // Each range is written in whatever text form BatesRange.ToString
                        // produces, one per line.
                        writer.WriteLine(result.ToString());
                        status++;

                        // Report progress every 1000 results
                        if ((status % 1000) == 0)
                        {
                            this.Dispatcher.Invoke(() =>
                            {
                                pbStatus.Value = status;
                            });
                        }
                    }

                    writer.Flush();
                    writer.Close();
                    // Fills the bar because the last partial batch of results was never reported.
                    this.Dispatcher.Invoke(() =>
                    {
                        pbStatus.Value = pbStatus.Maximum;
                    });
                }
            }
        }

        /// <summary>
        /// Raised from the converter while it works on the background task, so the bar is updated
        /// through Dispatcher.Invoke. The error count is a plain field write that the async wrapper
        /// reads after the await.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Event Handler")]
        private void RTLConverterProgressChanged(object sender, EventArgs e, int currentcount, int errorcount)
        {
            _RTLerrorCount = errorcount;

            this.Dispatcher.Invoke(() =>
            {
                pbStatus.Value = currentcount;
            });
        }

        /// <summary>
        /// Counterpart for the list-to-range converter. It overwrites _LTRerrorCount with the
        /// converter's running total instead of adding to it.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Event Handler")]
        private void LTRConverterProgressChanged(object sender, EventArgs e, int currentcount, int errorcount)
        {
            _LTRerrorCount = errorcount;

            this.Dispatcher.Invoke(() =>
            {
                pbStatus.Value = currentcount;
            });
        }

        #endregion
    }
}
