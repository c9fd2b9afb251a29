using System;
using System.Windows.Forms;
using Xunit;

namespace SolteRia.Tests
{
    [Collection("App")]
    public class MainWindowTests
    {
        private readonly Harness h;
        public MainWindowTests(Harness harness) { h = harness; }

        [Fact]
        public void StartDetectConnectAndSendGetSerial()
        {
            frmMain main = h.StartMain();
            try
            {
                h.Connect(main);
                h.Type(main, "GETSERIAL");
                Harness.Poll(() => h.Log(main).Contains("GETSERIAL" + Environment.NewLine + Harness.Serial));
            }
            finally { h.Close(main); }
        }
    }
}
