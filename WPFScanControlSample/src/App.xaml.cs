/*
 * Opens the connected scanner when the application starts and shows the calibration wizard on it,
 * or reports the failure and shuts down. The one ScanControl field is shared by both handlers, and
 * the exit handler closes it.
 */
using System.Windows;
using ZenlaVio;

namespace WPF_ScanControl_Sample
{
    public partial class App : Application
    {
        private readonly ScanControl _scanControl = new ScanControl();

        private void App_OnStartup(object sender, StartupEventArgs e)
        {
            var result = _scanControl.Open(_scanControl.GetConnectedScanner());
            if (result != ReturnCode.Success)
            {
                MessageBox.Show(WPF_ScanControl_Sample.Properties.Resources.MsgOpenFailed + result, WPF_ScanControl_Sample.Properties.Resources.TitleApp);
                // Shutdown still raises Exit, so Close also runs on this path; the return keeps
                // the wizard from opening.
                Shutdown();
                return;
            }
            new A673F_CalibrateWizard(_scanControl) { Title = WPF_ScanControl_Sample.Properties.Resources.TitleCalibrateA6 }.Show();
        }

        private void App_OnExit(object sender, ExitEventArgs e)
        {
            _scanControl.Close();
        }
    }
}
