/*
 * Shows instructions for inserting a calibration card, runs one calibration on the caller's scan
 * control when the button is clicked, reports the result in a message box, then closes.
 */
using System.Windows;

namespace WPF_ScanControl_Sample
{
    public partial class A673F_CalibrateWizard : Window
    {
        private readonly ZenlaVio.ScanControl _scanControl;

        public A673F_CalibrateWizard(ZenlaVio.ScanControl scanControl)
        {
            InitializeComponent();
            _scanControl = scanControl;
            tbTip.Text = "Please insert the calibration card or any blank card/paper, and click [Calibration].\r\n(Insert the card with blank side face up to the scanner)";
        }

        private void BtnCalibrate_OnClick(object sender, RoutedEventArgs e)
        {
            // Disabled before the call so this window cannot start a second calibration; it is
            // never re-enabled because the window closes afterwards.
            btnCalibrate.IsEnabled = false;
            var result = _scanControl.Calibrate();
            MessageBox.Show(this, $"Calibrate result: {result}");
            this.Close();
        }
    }
}
