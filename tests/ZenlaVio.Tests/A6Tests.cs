using System.Drawing;
using System.IO;
using Xunit;

namespace ZenlaVio.Tests
{
    public class A6Tests
    {
        [Fact]
        public void ScanToFile()
        {
            using (var bench = new Bench(Bench.A673F).Card("card", 120, 80).With("calibrated"))
            {
                var control = new ScanControl();
                Assert.Equal(ScannerType.SollaNo_A6_73F, control.GetConnectedScanner());
                Assert.Equal(ReturnCode.Success, control.Open(ScannerType.SollaNo_A6_73F));
                string path = bench.Path_("out/card.png");
                var result = Bench.Wait(control, () => control.StartScan(300, ImageType.PNG, path));
                Assert.Equal(ReturnCode.Success, result.Result);
                Assert.Equal(new[] { path }, result.FileName);
                Assert.Equal(new Size(120, 80), Bench.SizeOf(path));
                control.Close();
            }
        }
    }
}
