/*
 * Drives MainForm through its controls, and through reflection its private fields and handlers,
 * against the server EaiPortServer reaches. xUnit builds a new instance for each test, so each
 * test gets a freshly shown form, which Dispose closes. The assembly attribute turns off parallel
 * runs because tests share the server, the REPS environment variable and the application's list of
 * open forms.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using EaiPortDll;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Display.Tests
{
    public class MainFormTests : IDisposable
    {
        /// <summary>
        /// Includes non-public members, since the designer controls and the form's state are
        /// private fields.
        /// </summary>
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        readonly MainForm form = new MainForm();

        public MainFormTests()
        {
            form.Show();
            // Processes pending window messages so that handlers raised by showing the form run
            // before any assert.
            Application.DoEvents();
        }

        public void Dispose()
        {
            form.Close();
        }

        T Field<T>(string name)
        {
            // GetField returns null for an unknown name, so a misspelt name fails with
            // NullReferenceException rather than an assert message.
            return (T)typeof(MainForm).GetField(name, Members).GetValue(form);
        }

        object Call(string name, params object[] arguments)
        {
            // Invoke wraps any exception thrown by the handler in a TargetInvocationException.
            return typeof(MainForm).GetMethod(name, Members).Invoke(form, arguments);
        }

        void ConnectOverUsbHid()
        {
            // PerformClick runs the Click handler synchronously, so the connection is made before
            // the text is checked.
            Field<Button>("ButtonEnableDisable").PerformClick();
            Assert.Equal("Disable", Field<Button>("ButtonEnableDisable").Text);
        }

        // A second client of the stand-in server, beside the form's own connection.
        static EaiPortServer SecondClient()
        {
            var client = new EaiPortServer();
            // The id 9 matches the first byte of the request HandsetRows sends through this
            // client.
            byte programId = 9;
            Assert.Equal(0u, client.Connect("SecondClient", ref programId));
            return client;
        }

        [Fact]
        public void StartShowsTheDevicePanelWithReadAndWriteDisabled()
        {
            Assert.Equal("GUI snapshot tool", form.Text);
            Assert.True(Field<GroupBox>("DeviceInterfaceControl").Visible);
            Assert.False(Field<Button>("Disp_ReadFromScreen").Enabled);
            Assert.False(Field<Button>("Disp_WriteToScreen").Enabled);
        }

        [Fact]
        public void ConnectOverUsbHidEnablesReadingAndWriting()
        {
            ConnectOverUsbHid();

            Assert.Equal(Color.Green, Field<PictureBox>("StateColor").BackColor);
            Assert.True(Field<Button>("Disp_ReadFromScreen").Enabled);
            Assert.True(Field<Button>("Disp_WriteToScreen").Enabled);
            Assert.Equal("Resolution: 240 x 320", Field<ToolStripStatusLabel>("toolStripStatusLabel1").Text);
        }

        // The stand-in server starts with PortCfg 0, the dongle.
        [Theory]
        [InlineData("radioButton_UARTDongle", 0u)]
        [InlineData("radioButton_UARTCable", 1u)]
        public void ConnectOverUartSetsPortBaudRateAndCable(string option, uint portCfg)
        {
            var ports = Field<ComboBox>("ComPortsBox");
            // The port exists only in the combo box's list; the expected port number 3 comes from
            // the selected name "COM3".
            ports.Items.Add("COM3");
            ports.SelectedItem = "COM3";
            Field<RadioButton>(option).Checked = true;
            Field<Button>("ButtonEnableDisable").PerformClick();

            var parameters = new EaiPortServer.RepsTlParametersType();
            uint type = 0;
            Assert.Equal(0u, Field<EaiPortServer>("m_Eai").GetTransportLayer(ref parameters, ref type));
            Assert.Equal((uint)EaiPortServer.RepsTlIdEnum.TLTYPE_UART, type);
            // The baud rate is expected to be 115200 even though the test never sets one.
            Assert.Equal(115200u, parameters.UartCfg.BaudRate);
            Assert.Equal(3u, parameters.UartCfg.Port);
            Assert.Equal(portCfg, parameters.UartCfg.PortCfg);
        }

        [Fact]
        public void ConnectWithoutRepsFindsNoServer()
        {
            string reps = Environment.GetEnvironmentVariable("REPS");
            // REPS is cleared and restored in finally so that later tests can still find the
            // server.
            Environment.SetEnvironmentVariable("REPS", null);
            try
            {
                var eai = new EaiPortServer();
                byte programId = 1;
                Assert.Equal((uint)EaiPortServer.RepsErrorType.REPS_ERROR_SERVER_NOT_FOUND, eai.Connect("AlvovikEaiPortServerUSB_HID", ref programId));
                Assert.False(eai.Connected());
            }
            finally
            {
                Environment.SetEnvironmentVariable("REPS", reps);
            }
        }

        [Theory]
        [InlineData(4, "Enable", "Red", "Reading screen data is not enabled")]
        [InlineData(0, "Connect to target", "Yellow", "The handset is in an unknown state.")]
        public void SerialRamStatusShowsOnThePanel(byte config, string button, string colour, string info)
        {
            // The form itself is passed as sender; bytes 0 and 1 read little-endian give 0x9232,
            // and byte 3 carries the configuration under test.
            Call("OnDataReceivedEvent", form, new byte[] { 0x32, 0x92, 0, config });

            Assert.Equal(button, Field<Button>("ButtonEnableDisable").Text);
            Assert.Equal(Color.FromName(colour), Field<PictureBox>("StateColor").BackColor);
            Assert.StartsWith(info, Field<TextBox>("SerialRamInfoBox").Text);
            Assert.False(Field<Button>("Disp_ReadFromScreen").Enabled);
        }

        [Fact]
        public void SerialRamNotEnabledHidesThePanelAndEnablesReadAndWrite()
        {
            Call("OnDataReceivedEvent", form, new byte[] { 0x32, 0x92, 0, 5 });

            Assert.False(Field<GroupBox>("DeviceInterfaceControl").Visible);
            Assert.True(Field<Button>("Disp_ReadFromScreen").Enabled);
            Assert.True(Field<Button>("Disp_WriteToScreen").Enabled);
        }

        // The handset's pixels of rows y1 to y2, as its reply to a read packet request gives them.
        static byte[] HandsetRows(EaiPortServer client, ushort y1, ushort y2)
        {
            // The program id, then 0x45, then 0x29 and 0x92 forming 0x9229, whose reply is 0x922A;
            // the 16-bit little-endian fields follow, with 0 and 239 spanning the 240-pixel width
            // and only the low bytes of y1 and y2 filled in, so rows must be below 256.
            byte[] request = { 9, 0x45, 0x29, 0x92, 0, 0, (byte)y1, 0, 239, 0, (byte)y2, 0 };
            byte[] reply = new byte[1024];
            int size;
            Assert.Equal(0u, client.SendPacketQuery(200, request, (uint)request.Length, 0x922A, reply, out size));
            // The reply has a 13-byte header before the pixels; for example, two rows give 2 × 240
            // × 2 = 960 bytes.
            byte[] pixels = new byte[size - 13];
            Array.Copy(reply, 13, pixels, 0, pixels.Length);
            return pixels;
        }

        [Fact]
        public void ReadScreenCopiesTheHandsetsRowsIntoTheFrame()
        {
            ConnectOverUsbHid();
            Field<Button>("Disp_ReadFromScreen").PerformClick();

            byte[] frame = Field<byte[]>("TargetBitmapdata");
            // 240 × 320 pixels at two bytes each gives 153600 bytes.
            Assert.Equal(240 * 320 * 2, frame.Length);
            Assert.False(Field<Button>("Disp_ReadFromScreen").Enabled);
            Assert.False(Field<Button>("Disp_WriteToScreen").Enabled);

            // Each tick requests two rows; the preview that follows throws under Mono's libgdiplus.
            Record.Exception(() => Call("Disp_CommunicationTimerTimeoutRx", form, EventArgs.Empty));
            Record.Exception(() => Call("Disp_CommunicationTimerTimeoutRx", form, EventArgs.Empty));

            var client = SecondClient();
            // Rows 0 and 1 fill frame bytes 0 to 959, and rows 2 and 3 fill bytes 960 to 1919.
            Assert.Equal(HandsetRows(client, 0, 1), new ArraySegment<byte>(frame, 0, 960));
            Assert.Equal(HandsetRows(client, 2, 3), new ArraySegment<byte>(frame, 960, 960));
            // The index counts pixels, not bytes: four rows of 240 pixels give 960, while 1920
            // bytes have been filled.
            Assert.Equal(4 * 240, Field<int>("iPictureIndex"));
        }

        // Starts writing a BMP file of the given size, whose pixel bytes count up, as if it had
        // been loaded before; gives the file.
        byte[] StartWriting(int width, int height)
        {
            ConnectOverUsbHid();
            // A 54-byte header followed by two bytes per pixel; the pixel bytes are i × 7
            // truncated to a byte, so byte 54 holds 378 − 256 = 122.
            byte[] file = new byte[54 + width * height * 2];
            for (int i = 54; i < file.Length; i++)
                file[i] = (byte)(i * 7);
            // Setting both fields directly skips loading a file, so the write uses this data.
            typeof(MainForm).GetField("bitmapData", Members).SetValue(form, file);
            typeof(MainForm).GetField("rgb565Image", Members).SetValue(form, new Bitmap(width, height));

            // The file dialog is cancelled, so the image loaded before is written.
            var cancel = new Timer { Interval = 200 };
            // Ticks are processed while the modal dialog runs its own message loop; every open
            // form except the main one is cancelled.
            cancel.Tick += (sender, e) => Application.OpenForms.Cast<Form>().Where(open => open != form).ToList()
                .ForEach(open => open.DialogResult = DialogResult.Cancel);
            cancel.Start();
            Field<Button>("Disp_WriteToScreen").PerformClick();
            cancel.Dispose();
            return file;
        }

        [Fact]
        public void WriteImagePreparesOneRowAPacket()
        {
            StartWriting(240, 320);

            // The start request carries the image's rows, columns and colour depth.
            Assert.Contains("TX: 9bytes: 0x" + Field<byte>("m_MyProgramID").ToString("X2") + "452B924001F00000",
                Field<TextBox>("OutputTxt").Text);
            Assert.True(form.WritePictureActive);
            // 480 bytes is one row of 240 pixels at two bytes each.
            Assert.Equal(480, Field<int>("ImageTxDataBufSize"));
            // The progress bar counts rows, one per packet.
            Assert.Equal(320, Field<ToolStripProgressBar>("toolStripProgressBar1").Maximum);
            Assert.False(Field<Button>("Disp_WriteToScreen").Enabled);
        }

        [Fact]
        public void WriteImageSendsItsLastRowInItsOwnWidth()
        {
            byte[] file = StartWriting(200, 200);

            // All rows but the last have gone; the BMP file holds the last row first.
            typeof(MainForm).GetField("iPictureIndex", Members).SetValue(form, 200 * 200 * 2);
            Call("Disp_CommunicationTimerTimeoutTx", form, EventArgs.Empty);

            // The row is 200 pixels, or 400 bytes, wide, so only the first 400 of the 480 bytes
            // read across the 240-pixel width are compared.
            Assert.Equal(new ArraySegment<byte>(file, 54, 400), HandsetRows(SecondClient(), 199, 199).Take(400));
            Assert.Equal("Release screen", Field<Button>("Abort").Text);
            Assert.False(Field<Timer>("CommunicationTimeoutTx").Enabled);
        }

        [Fact]
        public void AbortWhileIdleDisconnectsAndClosingStopsTheServer()
        {
            ConnectOverUsbHid();
            var client = SecondClient();
            // With no transfer running, Abort disconnects: the panel reappears, reading and
            // writing are disabled, and the resolution is reset.
            Field<Button>("Abort").PerformClick();

            Assert.True(Field<GroupBox>("DeviceInterfaceControl").Visible);
            Assert.False(Field<Button>("Disp_ReadFromScreen").Enabled);
            Assert.False(Field<Button>("Disp_WriteToScreen").Enabled);
            Assert.Equal("Unknown resolution", Field<ToolStripStatusLabel>("toolStripStatusLabel1").Text);
            // The second client gets the same code, 5, here and after Close below.
            Assert.Equal(5u, client.TestTargetConnection(100));

            ConnectOverUsbHid();
            client = SecondClient();
            form.Close();
            Assert.Equal(5u, client.TestTargetConnection(100));
        }
    }
}
