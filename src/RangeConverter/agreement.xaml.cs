/*
 * Shows the license agreement as RTF and lets the user accept it once a checkbox is ticked.
 * Accepting records a marker file in per-user isolated storage for the assembly and closes the
 * dialog with a true result. Exiting, closing the window without accepting, or failing to load or
 * record the agreement ends the whole process.
 */
using System;
using System.Windows;
using System.IO;
using System.IO.IsolatedStorage;

namespace RangeConverter
{
    /// <summary>
    /// Interaction logic for agreement.xaml
    /// </summary>
    public partial class Agreement : Window
    {
        private bool _licenseAccepted;

        public Agreement()
        {
            InitializeComponent();
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            Environment.Exit(0);
        }

        private void cbAgreed_Checked(object sender, RoutedEventArgs e)
        {
            btnAccept.IsEnabled = true;
        }

        private void cbAgreed_Unchecked(object sender, RoutedEventArgs e)
        {
            btnAccept.IsEnabled = false;
        }

        private void btnAccept_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Set before DialogResult closes the window, because Window_Closing ends the
                // process while this flag is still false.
                _licenseAccepted = true;
                var IsoFile = IsolatedStorageFile.GetUserStoreForAssembly();
                IsoFile.CreateFile("MDWCqwe8"); // EULA accepted by the user file
                // Setting DialogResult on a window shown with ShowDialog closes it and returns
                // true to the caller.
                DialogResult = true;
            }

             catch
            {
                MessageBox.Show(@"Unable to record your acceptance of the EULA. Please contact us at support@vendor.example for assistance.", "Exception", MessageBoxButton.OK, MessageBoxImage.Error);
                Environment.Exit(0);
            }

        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!_licenseAccepted)
            {
                Environment.Exit(0);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                var info = System.Windows.Application.GetResourceStream(new Uri(@"pack://application:,,,/Resources/EULA2.rtf"));
                // Loading into the selection of the empty box fills it with the resource's
                // formatted text.
                rtbLicenseAgreement.Selection.Load(info.Stream, DataFormats.Rtf);
            }
            catch
            {
                MessageBox.Show(@"Unable to display the EULA. Please contact us at support@vendor.example for assistance.", "Exception", MessageBoxButton.OK, MessageBoxImage.Error);
                Environment.Exit(0);
            }
        }
    }
}
