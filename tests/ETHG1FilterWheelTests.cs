using System;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

using ASCOM;
using ASCOM.RenlaBex;

// The cameras of GXETH_CAMERAS, the CameraHandler list and the profile are shared by the process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ASCOM.RenlaBex.Tests
{
    /// <summary>
    /// The wheel as a client uses it, on the gxeth stand-in; each test starts with no camera id
    /// stored.
    /// </summary>
    public class ETHG1FilterWheelTests
    {
        public ETHG1FilterWheelTests()
        {
            // With no stored id the wheel takes 1001, the first id enumerated; 1002 gives the
            // dialog test a second camera to choose.
            Environment.SetEnvironmentVariable("GXETH_CAMERAS", "1001,1002");
            // Three filters, so the valid positions are 0 to 2 and the offsets read back as 0, 12
            // and -8.
            Environment.SetEnvironmentVariable("GXETH_FILTERS", "L:0,R:12,B:-8");
            // Unregistering deletes the driver's profile key, which removes any camera id stored
            // by an earlier test's setup dialog.
            ETHG1FilterWheel.RegUnregASCOM(false);
        }

        [Fact]
        public void RegisterAddsAndUnregisterRemovesTheProfileEntry()
        {
            const string Key = @"Software\ASCOM\FilterWheel Drivers\ASCOM.RenlaBex.ETHG1FilterWheel";
            ETHG1FilterWheel.RegUnregASCOM(true);
            using (RegistryKey Entry = Registry.CurrentUser.OpenSubKey(Key))
                Assert.Equal("Northwind ETH Filter Wheel 2", Entry.GetValue(""));
            ETHG1FilterWheel.RegUnregASCOM(false);
            Assert.Null(Registry.CurrentUser.OpenSubKey(Key));
        }

        [Fact]
        public void ConnectWithNoIdTakesTheFirstCameraAndReadsItsFilters()
        {
            var Wheel = new ETHG1FilterWheel();
            // Before connecting, the names and offsets are a one-entry placeholder rather than an
            // empty array.
            Assert.Equal(new[] { "<no filters>" }, Wheel.Names);
            Assert.Equal(new[] { 0 }, Wheel.FocusOffsets);

            Wheel.Connected = true;
            Assert.True(Wheel.Connected);
            Assert.NotEqual(0xffffffff, CameraHandler.GetCameraHandle(1001));
            Assert.Equal(new[] { "L", "R", "B" }, Wheel.Names);
            Assert.Equal(new[] { 0, 12, -8 }, Wheel.FocusOffsets);

            Wheel.Connected = false;
            Assert.False(Wheel.Connected);
            Assert.Equal(0xffffffff, CameraHandler.GetCameraHandle(1001));

            // Disposing a connected wheel must release the handle, just as setting Connected to
            // false does.
            Wheel.Connected = true;
            Wheel.Dispose();
            Assert.Equal(0xffffffff, CameraHandler.GetCameraHandle(1001));
        }

        [Fact]
        public void PositionMovesInRangeAndRejectsOutOfRange()
        {
            var Wheel = new ETHG1FilterWheel();
            // Setting a position while disconnected throws; ThrowsAny accepts any exception type.
            Assert.ThrowsAny<Exception>(() => Wheel.Position = 1);

            Wheel.Connected = true;
            int Index;
            CameraEntry Entry = CameraHandler.FindId(1001, out Index);
            // Position 2 is the last of the three filters, and the shared camera entry must record
            // it as well.
            Wheel.Position = 2;
            Assert.Equal(2, Wheel.Position);
            Assert.Equal(2, Entry.FilterPosition);
            // 3 and -1 lie outside 0 to 2; both throw InvalidValueException and leave the wheel
            // and the entry at 2.
            Assert.Throws<InvalidValueException>(() => Wheel.Position = 3);
            Assert.Throws<InvalidValueException>(() => Wheel.Position = -1);
            Assert.Equal(2, Wheel.Position);
            Assert.Equal(2, Entry.FilterPosition);
            Wheel.Connected = false;
        }

        [Fact]
        public void ConnectToAnIdNoCameraAnswersFails()
        {
            var Wheel = new ETHG1FilterWheel();
            // The first connect uses 1001. Once the list no longer holds 1001, the next connect
            // must fail with "Camera not ready." and leave Connected false.
            Wheel.Connected = true;
            Wheel.Connected = false;
            Environment.SetEnvironmentVariable("GXETH_CAMERAS", "1002");

            var Error = Assert.Throws<DriverException>(() => Wheel.Connected = true);
            Assert.Equal("Camera not ready.", Error.Message);
            Assert.False(Wheel.Connected);
        }

        [Fact]
        public void DroppedLinkTurnsConnectedFalse()
        {
            var Wheel = new ETHG1FilterWheel();
            Wheel.Connected = true;
            int Index;
            CameraEntry Entry = CameraHandler.FindId(1001, out Index);
            // Releasing the handle behind the wheel's back imitates a lost link; reading Connected
            // must notice this and clear the shared handle.
            Entry.Driver._Release(Entry.Handle);

            Assert.False(Wheel.Connected);
            Assert.Equal(0xffffffff, CameraHandler.GetCameraHandle(1001));
        }

        [Fact]
        public void CameraUserAndWheelShareOneHandleAndLock()
        {
            // A camera user opens 1001 first, so the wheel must reuse that handle and lock instead
            // of opening its own.
            Assert.True(CameraHandler.ConnectCamera(1001, true, false));
            UInt32 Handle = CameraHandler.GetCameraHandle(1001);
            var Wheel = new ETHG1FilterWheel();
            Wheel.Connected = true;
            int Index;
            Assert.Same(CameraHandler.FindId(1001, out Index).CameraDriverLock, Wheel.CameraDriverLock);
            Assert.Equal(Handle, CameraHandler.GetCameraHandle(1001));

            // The wheel leaving keeps the handle because the camera user still holds it; only the
            // last user's disconnect releases it.
            Wheel.Connected = false;
            Assert.Equal(Handle, CameraHandler.GetCameraHandle(1001));
            CameraHandler.DisconnectCamera(1001, true, false);
            Assert.Equal(0xffffffff, CameraHandler.GetCameraHandle(1001));
        }

        /// <summary>
        /// Set by the timer from the dialog it answered, so the test can check the title after the
        /// modal call returns.
        /// </summary>
        private static string DialogTitle;

        /// <summary>
        /// Types the text into the open setup dialog and presses OK, from the dialog's own loop.
        /// </summary>
        private static void AnswerSetupDialog(string Text)
        {
            // A Windows Forms timer ticks on the UI thread's message loop, so it runs inside the
            // dialog's modal loop while SetupDialog blocks the test.
            var Timer = new Timer();
            Timer.Interval = 100;
            Timer.Tick += delegate
            {
                foreach (Form F in Application.OpenForms)
                {
                    var Dialog = F as WheelSetupDialogForm;
                    // Skips other open forms and a dialog not yet shown; the timer keeps ticking
                    // every 100 ms until one is visible.
                    if ((Dialog == null) || !Dialog.Visible)
                        continue;
                    // Stopped before the click so that this timer cannot answer a later dialog.
                    Timer.Stop();
                    DialogTitle = Dialog.Text;
                    Dialog.textBoxCameraID.Text = Text;
                    ((Button)Dialog.AcceptButton).PerformClick();
                    break;
                }
            };
            Timer.Start();
        }

        [Fact]
        public void SetupDialogStoresANumberAndKeepsTheIdOtherwise()
        {
            // The text 1002 is stored and used. An empty box and non-numeric text leave the stored
            // id unchanged, so the wheel still connects to 1002 rather than 1001.
            foreach (string Text in new[] { "1002", "", "camera" })
            {
                AnswerSetupDialog(Text);
                new ETHG1FilterWheel().SetupDialog();
                Assert.Equal("Northwind ETH Filter Wheel 2 Setup", DialogTitle);

                var Wheel = new ETHG1FilterWheel();
                Wheel.Connected = true;
                Assert.NotEqual(0xffffffff, CameraHandler.GetCameraHandle(1002));
                Assert.Equal(0xffffffff, CameraHandler.GetCameraHandle(1001));
                Wheel.Connected = false;
            }
        }
    }
}
