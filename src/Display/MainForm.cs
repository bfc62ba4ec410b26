/*
 * Reads and writes a target's display memory over an EAI port-server link: it connects, queries
 * the serial-RAM status, reads the screen into a bitmap and writes a loaded image back one row at
 * a time. Every request goes through DisplayMemoryTaskTx, which sends a packet, blocks for the
 * matching confirmation and passes the reply synchronously to OnDataReceivedEvent. That dispatcher
 * advances the read or write state machine, and it can send further requests while the first send
 * is still on the stack. The two WinForms timers pump both transfers: each tick sends the next
 * packet, and the confirmation handled during that send prepares the one after it. Resolutions,
 * iPictureIndex, TargetBitmapdata, bitmapData and the Active/Abort flags are shared by these
 * handlers, so an Active flag must be set before its start request goes out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing;
using System.IO;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.Runtime.ExceptionServices;

namespace Display
{
    public partial class MainForm : Form
    {
        #region Definitions


        //Display memory task ID's
        static byte DISPLAY_MEMORY_TASK = 0x45;
        /// <summary>
        /// Task byte used in place of DISPLAY_MEMORY_TASK, and only for the ping primitive; see
        /// DisplayMemoryTaskTx.
        /// </summary>
        static byte ALVOVIK_EAI_TASK = 0x00;

        //Display memory primitive ID's
        private const UInt16 DISPLAY_READ_MEMORY_START_REQ = 0x9225;
        /// <summary>
        /// Each confirmation is its request value plus one (0x9225 → 0x9226); DisplayMemoryTaskTx
        /// relies on this pairing to know which reply to wait for.
        /// </summary>
        private const UInt16 DISPLAY_READ_MEMORY_START_CFM = 0x9226;
        private const UInt16 DISPLAY_READ_MEMORY_STOP_REQ = 0x9227;
        private const UInt16 DISPLAY_READ_MEMORY_STOP_CFM = 0x9228;
        private const UInt16 DISPLAY_READ_MEMORY_PACKET_REQ = 0x9229;
        private const UInt16 DISPLAY_READ_MEMORY_PACKET_CFM = 0x922A;
        private const UInt16 DISPLAY_WRITE_MEMORY_START_REQ = 0x922B;
        private const UInt16 DISPLAY_WRITE_MEMORY_START_CFM = 0x922C;
        private const UInt16 DISPLAY_WRITE_MEMORY_STOP_REQ = 0x922D;
        private const UInt16 DISPLAY_WRITE_MEMORY_STOP_CFM = 0x922E;
        private const UInt16 DISPLAY_WRITE_MEMORY_PACKET_REQ = 0x922F;
        private const UInt16 DISPLAY_WRITE_MEMORY_PACKET_CFM = 0x9230;
        private const UInt16 DISPLAY_MEMORY_CONFIG_REQ = 0x9231;
        private const UInt16 DISPLAY_MEMORY_CONFIG_CFM = 0x9232;
        /// <summary>
        /// The ping is the one primitive whose reply carries the same value, and it goes to
        /// ALVOVIK_EAI_TASK rather than the display task.
        /// </summary>
        private const UInt16 ALVOVIK_EAP_TEST_CONNECTION_PING_PONG_IND = 0xFF00;


        /// <summary>
        /// Size of the receive buffer handed to SendPacketQuery; a reply is stored there before its
        /// first two bytes are dropped.
        /// </summary>
        private const UInt32 BYTE_BUFFER_SIZE = 1024;
        /// <summary>
        /// Timeout argument passed to every SendPacketQuery call.
        /// </summary>
        private const UInt32 SEND_QUERY_TIMEOUT = 200;

        #region Data structures
        //Display memory structure for reading a picture
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        class DisplayReadMemoryStartCfmType
        {
            /// <summary>
            /// With Pack = 1 the fields sit back to back with no padding, 2+1+4+2+2 = 11 bytes read
            /// from the start of the reply; MaxBytesDataBuffer later caps the pixel width of each
            /// read request.
            /// </summary>
            public UInt16 Primitive;
            public byte Status;
            public UInt32 MaxBytesDataBuffer;
            public UInt16 RowsResolution;
            public UInt16 ColsResolution;
        }

        /// <summary>
        /// Packed 11-byte header (2+1+4×2) in front of the pixel bytes of a read packet;
        /// ReadPictureFromTarget copies everything after Marshal.SizeOf of this type into
        /// TargetBitmapdata.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        class DisplayReadMemoryPacketCfmType
        {
            public UInt16 Primitive;
            public byte Status;
            public UInt16 X1;
            public UInt16 Y1;
            public UInt16 X2; //this is -1 to use same functionality as write, so X1 = 0 and X2 = 0 will give you 1 pixel of data
            public UInt16 Y2; //this is -1 to use same functionality as write, so X1 = 0 and X2 = 0 will give you 1 pixel of data
        }
        /// <summary>
        /// Packed 8-byte rectangle of four UInt16 values, sent as the payload head of read and
        /// write packet requests and echoed back in write confirmations.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        class DisplayMemoryPacketRectangleType
        {
            public UInt16 X1;
            public UInt16 Y1;
            public UInt16 X2;
            public UInt16 Y2;
        }

        /// <summary>
        /// Packed 5-byte payload of DISPLAY_WRITE_MEMORY_START_REQ; Disp_StartReq_WriteImage fills
        /// it from the loaded image and always sends ColorDepth 0.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        class DisplayMemoryImagePropertyType
        {
            public UInt16 RowsResolution;
            public UInt16 ColsResolution;
            public byte ColorDepth;
            /* 0 = Format16bppRgb565 */
        }

        //Display memory structure for writing a picture
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        class DisplayWriteMemoryStartCfmType
        {
            /// <summary>
            /// Only Status and MaxBytesDataBuffer are shown to the user; the write packet size
            /// comes from the image width instead.
            /// </summary>
            public UInt16 Primitive;
            public byte Status;
            public UInt32 MaxBytesDataBuffer;
        }

        /// <summary>
        /// Confirmation for one written row; its nested Rectangle is shown in TargetInfo.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        class DisplayWriteMemoryPacketCfmType
        {
            public UInt16 Primitive;
            public byte Status;
            public DisplayMemoryPacketRectangleType Rectangle;
        }

        /// <summary>
        /// Byte-sized so that a DisplayMemoryConfigReqType serializes to exactly one byte.
        /// </summary>
        enum DisplayMemoryCfgReqType : byte
        {
            DISPLAY_MEMORY_CFG_REQ_SERRAM_ENABLE = 0,
            DISPLAY_MEMORY_CFG_REQ_SERRAM_DISABLE = 1,
            DISPLAY_MEMORY_CFG_REQ_SERRAM_GETSTATUS = 2,
            DISPLAY_MEMORY_CFG_REQ_MAX = 3
        }
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        class DisplayMemoryConfigReqType
        {
            public DisplayMemoryCfgReqType Config;
        }

        /// <summary>
        /// Values returned in DisplayMemoryConfigCfmType; OnDataReceivedEvent acts on UNKNOWN,
        /// SERRAM_ENABLED, SERRAM_DISABLED and SERRAM_NOT_ENABLED and passes over the rest.
        /// </summary>
        enum DisplayMemoryCfgType : byte
        {
            DISPLAY_MEMORY_CFG_UNKNOWN = 0,
            DISPLAY_MEMORY_CFG_SUCCESS = 1,
            DISPLAY_MEMORY_CFG_FAIL = 2,
            DISPLAY_MEMORY_CFG_SERRAM_ENABLED = 3,
            DISPLAY_MEMORY_CFG_SERRAM_DISABLED = 4,
            DISPLAY_MEMORY_CFG_SERRAM_NOT_ENABLED = 5,
            DISPLAY_MEMORY_CFG_MAX = 6,
        }

        /// <summary>
        /// Packed 4-byte reply to DISPLAY_MEMORY_CONFIG_REQ: primitive, status byte, config byte.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        class DisplayMemoryConfigCfmType
        {
            public UInt16 Primitive;
            public byte Status;
            public DisplayMemoryCfgType Config;
        }

        #endregion
        #endregion

        #region Variables

        /// <summary>
        /// Single port-server client used for every send and for connect and disconnect; it is
        /// created together with the form.
        /// </summary>
        private EaiPortDll.EaiPortServer m_Eai = new EaiPortDll.EaiPortServer();
        /// <summary>
        /// Set just before a start request is sent; ReadPictureFromTarget and WritePictureToTarget
        /// return at once while their flag is false, and only their stop paths clear it again.
        /// </summary>
        public bool ReadPictureActive;
        public bool WritePictureActive;
        
        /// <summary>
        /// Set by Abort_Click; the next call into the matching routine sends the stop request
        /// instead of another packet, and the stop path clears the flag.
        /// </summary>
        public bool AbortPictureRead;
        public bool AbortPictureWrite;

        //variables for reading picture
        private int TargetHorizontalResolution; //must be 256, 128, 32 or 16 
        /// <summary>
        /// Row count taken from RowsResolution of the read start confirmation; it sizes the read
        /// buffer and also caps how many rows a write sends.
        /// </summary>
        private int TargetVerticalResolution;
        /// <summary>
        /// MaxBytesDataBuffer from the read start confirmation, used as the largest number of
        /// pixels per row asked for in one read packet.
        /// </summary>
        private int TargetDataBufSize;
        /// <summary>
        /// The image as loaded; rgb565Image is either this same object or a 16-bit RGB565 copy, and
        /// its size drives the write rectangle and the write preview.
        /// </summary>
        private Bitmap loadedImage;
        private Bitmap rgb565Image;

        /// <summary>
        /// Whole BMP file produced by saving rgb565Image, header included; the write routines take
        /// pixel rows from its end.
        /// </summary>
        private byte[] bitmapData;
        /// <summary>
        /// Progress cursor shared by both transfers: a pixel index into the screen while reading, a
        /// byte offset counted from the end of bitmapData while writing.
        /// </summary>
        private int iPictureIndex;


        /// <summary>
        /// Byte count of one write packet's pixel data, width×2, set at the start of each write.
        /// </summary>
        private int ImageTxDataBufSize;
        /// <summary>
        /// Raw RGB565 screen pixels collected by a read, width×height×2 bytes; stays null until the
        /// first read starts, which SaveFileBtn_Click checks.
        /// </summary>
        private byte[] TargetBitmapdata = null;

        /// <summary>
        /// First byte of every transmitted packet; Connect receives it by reference and can replace
        /// the initial 1.
        /// </summary>
        private byte m_MyProgramID = 1;

        /// <summary>
        /// These delegates let the handlers below re-invoke themselves on the UI thread through
        /// Invoke.
        /// </summary>
        public delegate void OnDataReceivedEvent_invoke(object sender, byte[] message);
        public delegate void TargetInfoAppend_del(String message, bool clear);
        public delegate void TargetTransmitAppend_del(String message, bool clear);

        #endregion


        #region standard
        /// <summary>
        /// Fills ComPortsBox with the serial ports present at startup, skipping a name already in
        /// the list.
        /// </summary>
        public MainForm()
        {
            InitializeComponent();
            foreach (string sPortName in System.IO.Ports.SerialPort.GetPortNames())
            {
                if (!ComPortsBox.Items.Contains(sPortName)) ComPortsBox.Items.Add(sPortName);
            }
        }

        /// <summary>
        /// Warns when processes with the port-server name are running and, if the user agrees,
        /// kills each of them; an exception on any kill ends the loop and its message is shown.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            Process[] remoteByName = Process.GetProcessesByName("AlvovikEaiPortServer");

            //If any instance is present
            if (remoteByName.Length > 0)
            {
                DialogResult result = MessageBox.Show(
                    "Please make sure to stop AlvovikEaiPortServer before proceeding." + Environment.NewLine +
                    "AlvovikEaiPortServer could interfere with communication." + Environment.NewLine +
                    Environment.NewLine + Environment.NewLine +
                    "Do you want to force close on all AlvovikEaiPortServer instances?", "AlvovikEaiPortServer instances running",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (result == DialogResult.Yes)
                {
                    try
                    {
                        foreach (Process process in remoteByName)
                        {
                            process.Kill();
                        }
                    }
                    catch (Exception ee)
                    {
                        MessageBox.Show(ee.Message);
                    }
                }
                else return;


            }
        }

        /// <summary>
        /// Loads a user-chosen image, converts it to 16bpp RGB565 when needed and leaves the
        /// BMP-encoded bytes in bitmapData for the write routine. Cancelling the dialog changes
        /// nothing, so an earlier image stays loaded. Only ArgumentException is caught. The file is
        /// opened twice, once as an Image for drawing and once as a Bitmap for its properties.
        /// </summary>
        private void OpenFileBtn_Click(object sender, EventArgs e)
        {
            //Collect image file
            openFileDialog.DefaultExt = "bmp";
            openFileDialog.Filter = "Bitmap files (*.bmp)|*.bmp|All files (*.*)|*.*";
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    //Display image attributes
                    Image image = Image.FromFile(openFileDialog.FileName);
                    loadedImage = new Bitmap(openFileDialog.FileName);
                    OutputTxt.AppendText("Image size:   " + loadedImage.Size.Width + "x" + loadedImage.Size.Height + Environment.NewLine);
                    Console.WriteLine("Image size:   " + loadedImage.Size.Width + "x" + loadedImage.Size.Height + Environment.NewLine);                    
                    OutputTxt.AppendText("RGB format:   " + loadedImage.PixelFormat.ToString() + Environment.NewLine);

                    //Generate raw bitmap data vector
                    if (loadedImage.PixelFormat != PixelFormat.Format16bppRgb565)
                    {
                        OutputTxt.AppendText("Converting image to Format16bppRgb565 ..." + Environment.NewLine);
                        // New RGB565 bitmap of the same size; drawing the original into it makes
                        // GDI+ do the colour reduction.
                        rgb565Image = new Bitmap(loadedImage.Size.Width, loadedImage.Size.Height, PixelFormat.Format16bppRgb565);
                        //Convert image to Format16bppRgb565
                        using (Graphics gr = Graphics.FromImage(rgb565Image))
                        {
                            gr.DrawImage(image, new Rectangle(0, 0, image.Width, image.Height));
                            gr.Dispose();
                        }
                    }
                    else
                    {
                        // Already RGB565, so the loaded bitmap is used as is and the two fields
                        // share one object.
                        rgb565Image = loadedImage;
                    }
                    image.Dispose();
                    OutputTxt.AppendText("Image size:   " + rgb565Image.Size.Width + "x" + rgb565Image.Size.Height + Environment.NewLine);
                    OutputTxt.AppendText("RGB format:   " + rgb565Image.PixelFormat.ToString() + Environment.NewLine);


                    // Encoding as BMP puts the pixel rows at the end of the array with the bottom
                    // row first, which is why WritePictureToTarget and UpdatePictureTo_pictureBox1
                    // index from the end.
                    MemoryStream memoryStream = new MemoryStream();
                    rgb565Image.Save(memoryStream, ImageFormat.Bmp);

                    bitmapData = memoryStream.ToArray();
                }
                catch (ArgumentException)
                {
                    MessageBox.Show("There was an error." +
                        "Check the path to the image file.");
                }
            }

        }


        /// <summary>
        /// Saves the last read screen as an image file; reached from the menu and from the prompt
        /// shown after a read finishes.
        /// </summary>
        private void SaveFileBtn_Click(object sender, EventArgs e)
        {
            if (TargetBitmapdata == null)
            {
                MessageBox.Show("You must first download an image from target");
                return;
            }

            //Collect image file
            saveFileDialog.DefaultExt = "bmp";
            saveFileDialog.AddExtension = true;
            saveFileDialog.Filter = "Bitmap files (*.bmp)|*.bmp|All files (*.*)|*.*";
            saveFileDialog.Title = "Save imagefile as";
            if (saveFileDialog.ShowDialog() == DialogResult.OK) {
                //save image
                Bitmap tmpImage = new Bitmap(TargetHorizontalResolution, TargetVerticalResolution, PixelFormat.Format16bppRgb565);
                // Marshal.Copy writes the buffer as one block, so the bitmap stride must equal
                // width×2 bytes; for a 240-wide screen that is 480, already a multiple of four.
                BitmapData bitmapdata = tmpImage.LockBits(new Rectangle(0, 0, tmpImage.Width, tmpImage.Height),
                    ImageLockMode.WriteOnly, tmpImage.PixelFormat);
                Marshal.Copy(TargetBitmapdata, 0, bitmapdata.Scan0, TargetBitmapdata.Length);
                tmpImage.UnlockBits(bitmapdata);
                tmpImage.Save(saveFileDialog.FileName);
                tmpImage.Dispose();
            }
            
        }

        /// <summary>
        /// Builds a packet of program ID, task byte, primitive low byte, primitive high byte and
        /// payload, sends it, waits for the confirmation and hands the reply to OnDataReceivedEvent
        /// before returning. Since that handler can send again, one call can nest a whole chain of
        /// exchanges. Example: DISPLAY_READ_MEMORY_START_REQ with no payload from program ID 1 goes
        /// out as 01 45 25 92 and waits for 0x9226.
        /// </summary>
        private void DisplayMemoryTaskTx(UInt16 Primitive, byte[] message)
        {

            List<byte> tmplist = new List<byte>();
            tmplist.Add(m_MyProgramID);

            if (Primitive == ALVOVIK_EAP_TEST_CONNECTION_PING_PONG_IND)
                tmplist.Add(ALVOVIK_EAI_TASK);
            else
                tmplist.Add(DISPLAY_MEMORY_TASK);

            // The primitive goes out little-endian, low byte first.
            tmplist.Add((byte)(Primitive & 0xFF));
            tmplist.Add((byte)((Primitive >> 8) & 0xFF));

            if (message != null)
                tmplist.AddRange(message);

            //Transmit primitive
            byte[] primitiveToTx = tmplist.ToArray();

            //Wait for confirnation on primitive (confirmation primitive = primitive + 1)
            UInt16 primitiveCfm = (UInt16)(Primitive + 1);
            // The ping reply is matched on its own value, not on value + 1.
            if (Primitive == ALVOVIK_EAP_TEST_CONNECTION_PING_PONG_IND)
            {
                primitiveCfm = Primitive;
            }

            byte[] rxMessage = new byte[BYTE_BUFFER_SIZE];
            int rxPacketSize = 0;

            // SendPacketQuery blocks until the matching reply arrives or the timeout passes; a
            // result of 0 means a reply is in rxMessage with its length in rxPacketSize.
            UInt32 result =
                m_Eai.SendPacketQuery(SEND_QUERY_TIMEOUT, primitiveToTx, (uint)primitiveToTx.Length, primitiveCfm, rxMessage, out rxPacketSize);

            // Subscribes the handler on first use only, so each reply reaches it once.
            if (DataReceivedEvent == null)
            {
                DataReceivedEvent += this.OnDataReceivedEvent;
            }
            if (result == 0)
            {
                // The first two reply bytes are skipped and the rest are handed to the receive
                // handler, which expects the primitive ID at offset 0. rxPacketSize is treated as the
                // total reply length and must be at least 2.
                byte[] bytes = new byte[rxPacketSize - 2];
                Array.Copy(rxMessage, 2, bytes, 0, bytes.Length);
                DataReceivedEvent(this, bytes);
            }

            // The TX line is logged after the reply and everything it triggered were handled, so
            // in OutputTxt it follows the lines of those nested sends.
            OutputTxtLog(primitiveToTx, (uint)primitiveToTx.Length, "TX: ");

        }


        /// <summary>
        /// Starts a write: loads an image, sends its size and colour depth in
        /// DISPLAY_WRITE_MEMORY_START_REQ and leaves every further step to the confirmation handler
        /// and the Tx timer.
        /// </summary>
        private void Disp_StartReq_WriteImage(object sender, EventArgs e)
        {
            // Collects file and populates the bitmapData variable            
            OpenFileBtn_Click(sender, e);

            if (bitmapData == null) return;

            /*
             0 = Format16bppRgb565
             */

            DisplayMemoryImagePropertyType ImagePropertyType = new DisplayMemoryImagePropertyType();
            // Width and height are cast to UInt16, so a dimension above 65535 would wrap.
            ImagePropertyType.ColorDepth = 0;
            ImagePropertyType.ColsResolution = (UInt16)rgb565Image.Size.Width;
            ImagePropertyType.RowsResolution = (UInt16)rgb565Image.Size.Height;

            var tmpPayLoad = RawSerialize(ImagePropertyType);


            // Must be set before sending: the START_CFM is handled inside DisplayMemoryTaskTx, and
            // WritePictureToTarget would return at once if the flag were still false.
            WritePictureActive = true;
            DisplayMemoryTaskTx(DISPLAY_WRITE_MEMORY_START_REQ, tmpPayLoad);

            TargetTransmitAppend("Resolution : " + ImagePropertyType.ColsResolution + " x " +
                ImagePropertyType.RowsResolution + "\n", true);
            TargetTransmitAppend("Color depth: " + ImagePropertyType.ColorDepth + "\n", false);


            //Stop function errors
            Abort.Text = "Abort";
            // Enabled here so the transfer can be stopped once rows begin to flow.
            Abort.Enabled = true;

        }

        /// <summary>
        /// Starts a screen read; ReadPictureFromTarget also calls this again when a packet arrives
        /// with no pixel data.
        /// </summary>
        private void Disp_StartReq_ReadImage(object sender, EventArgs e)
        {
            TargetTransmitAppend("",true);
            
            // Set before the send for the same reason as in the write path: the START_CFM is
            // processed during the send.
            ReadPictureActive = true;
            DisplayMemoryTaskTx(DISPLAY_READ_MEMORY_START_REQ, null);

            //Stop function errors
            Abort.Text = "Abort";
            Abort.Enabled = true;
        }

        #endregion


        #region Rx
        /// <summary>
        /// Raised synchronously by DisplayMemoryTaskTx with each reply, trimmed so that the
        /// primitive ID sits at offset 0.
        /// </summary>
        public event DataReceivedEventHandler DataReceivedEvent;
        public delegate void DataReceivedEventHandler(object sender, byte[] message);


        /// <summary>
        /// Dispatches a reply on its first two bytes read as a little-endian primitive, switching
        /// to the UI thread first when needed. Read and write confirmations advance their state
        /// machines; the ping and config replies drive the connect chain of ping, then config
        /// status request, then read start request.
        /// </summary>
        private void OnDataReceivedEvent(object sender, byte[] message)
        {
            if (InvokeRequired)
            {
                Invoke(new OnDataReceivedEvent_invoke(OnDataReceivedEvent), new object[] { sender, message });
            }
            else
            {
                UInt16 primitive = BitConverter.ToUInt16(message, 0);

                switch (primitive)
                {
                    #region Read primitives 
                    case DISPLAY_READ_MEMORY_START_CFM:
                        // Besides starting a read, this confirmation records resolution and buffer
                        // size. It also arrives after every connect, often while ReadPictureActive
                        // is false, which fills these fields and the status label without starting
                        // a transfer.
                        DisplayReadMemoryStartCfmType DisplayReadMemoryStartCfm =
                            (DisplayReadMemoryStartCfmType)RawDeserialize(message, 0, typeof(DisplayReadMemoryStartCfmType));

                        Console.WriteLine("Received DISPLAY_READ_MEMORY_START_CFM primitive " + DisplayReadMemoryStartCfm.Primitive);
                        Console.WriteLine("Resolution: " + DisplayReadMemoryStartCfm.ColsResolution + " x " + DisplayReadMemoryStartCfm.RowsResolution);
                        Console.WriteLine("Buffersize: " + DisplayReadMemoryStartCfm.MaxBytesDataBuffer);
                        Console.WriteLine("Status    : " + DisplayReadMemoryStartCfm.Status);

                        TargetInfoAppend("Resolution: " + DisplayReadMemoryStartCfm.ColsResolution + " x " +
                            DisplayReadMemoryStartCfm.RowsResolution + "\n", true);
                        TargetInfoAppend("Buffersize: " + DisplayReadMemoryStartCfm.MaxBytesDataBuffer + "\n", false);
                        TargetInfoAppend("Status    : " + DisplayReadMemoryStartCfm.Status + "\n", false);



                        TargetHorizontalResolution = DisplayReadMemoryStartCfm.ColsResolution;
                        TargetVerticalResolution = DisplayReadMemoryStartCfm.RowsResolution;
                        TargetDataBufSize = (int)DisplayReadMemoryStartCfm.MaxBytesDataBuffer;

                        toolStripStatusLabel1.Text = "Resolution: " + DisplayReadMemoryStartCfm.ColsResolution + " x " +
                            DisplayReadMemoryStartCfm.RowsResolution;


                        // A null message tells ReadPictureFromTarget that this is the start of a
                        // read.
                        ReadPictureFromTarget(null, false, false);
                        break;

                    case DISPLAY_READ_MEMORY_PACKET_CFM:

                        // The full reply is passed on, header included; ReadPictureFromTarget
                        // deserializes it and takes the pixels after the header.
                        ReadPictureFromTarget(message, false, false);
                        break;
                    #endregion

                    #region Write primitives
                    case DISPLAY_WRITE_MEMORY_START_CFM:
                        DisplayWriteMemoryStartCfmType DisplayWriteMemoryStartCfm =
                            (DisplayWriteMemoryStartCfmType)RawDeserialize(message, 0, typeof(DisplayWriteMemoryStartCfmType));

                        TargetInfoAppend("Max buffersize: " + DisplayWriteMemoryStartCfm.MaxBytesDataBuffer + "\n", true);
                        TargetInfoAppend("Status: " + DisplayWriteMemoryStartCfm.Status + "\n", false);

                        // Resets the write cursor so WritePictureToTarget runs its first-row
                        // setup.
                        iPictureIndex = 0;
                        WritePictureToTarget(false, false);
                        break;

                    case DISPLAY_WRITE_MEMORY_PACKET_CFM:
                        DisplayWriteMemoryPacketCfmType DispWriteMemoryPacketCfm =
                            (DisplayWriteMemoryPacketCfmType)RawDeserialize(message, 0, typeof(DisplayWriteMemoryPacketCfmType));

                        TargetInfoAppend("X : " + DispWriteMemoryPacketCfm.Rectangle.X1 + " to " +
                            DispWriteMemoryPacketCfm.Rectangle.X2 + "\n", true);
                        TargetInfoAppend("Y : " + DispWriteMemoryPacketCfm.Rectangle.Y1 + " to " +
                            DispWriteMemoryPacketCfm.Rectangle.Y2 + "\n", false);
                        TargetInfoAppend("Status: " + DispWriteMemoryPacketCfm.Status + "\n", false);

                        // Prepares the next row; the following Tx timer tick is what sends it.
                        WritePictureToTarget(false, false);
                        break;

                    case DISPLAY_WRITE_MEMORY_STOP_CFM:
                        // stop = true finishes the write and restores the buttons.
                        WritePictureToTarget(false, true);
                        break;
                    #endregion

                    #region Common primitives
                    case DISPLAY_READ_MEMORY_STOP_CFM:
                        // stop = true finishes the read, dumps the data and offers to save it.
                        ReadPictureFromTarget(null, false, true);
                        break;

                    case DISPLAY_MEMORY_CONFIG_CFM:
                        DisplayMemoryConfigCfmType DisplayMemoryConfigCfm =
                            (DisplayMemoryConfigCfmType)RawDeserialize(message, 0, typeof(DisplayMemoryConfigCfmType));

                        // Only four config values change the UI; SUCCESS, FAIL and any other value
                        // go straight on to the read start request below.
                        switch(DisplayMemoryConfigCfm.Config)
                        {
                            // Serial RAM not enabled: the transfer buttons are enabled, the device
                            // panel is hidden and the form shrinks to 290×492.
                            case DisplayMemoryCfgType.DISPLAY_MEMORY_CFG_SERRAM_NOT_ENABLED:
                                Disp_ReadFromScreen.Enabled = true;
                                Disp_WriteToScreen.Enabled = true;
                                Abort.Enabled = true;

                                DeviceInterfaceControl.Visible = false;
                                Size = new Size(290, 492);
                                break;

                            // Serial RAM enabled: the status bar turns green and the transfer
                            // buttons become usable.
                            case DisplayMemoryCfgType.DISPLAY_MEMORY_CFG_SERRAM_ENABLED:
                                ButtonEnableDisable.Text = "Disable";
                                StateColor.BackColor = Color.Green;

                                Disp_ReadFromScreen.Enabled = true;
                                Disp_WriteToScreen.Enabled = true;
                                Abort.Enabled = true;
                                SerialRamInfoBox.Text = "Reading screen data is enabled\r\n\r\nPlease note that this will generate some overhead data on the SPI-interface so it should be disabled once no longer needed.";
                                break;

                            // Serial RAM disabled: the status bar turns red and the transfer
                            // buttons keep their state.
                            case DisplayMemoryCfgType.DISPLAY_MEMORY_CFG_SERRAM_DISABLED:
                                ButtonEnableDisable.Text = "Enable";
                                StateColor.BackColor = Color.Red;
                                SerialRamInfoBox.Text = "Reading screen data is not enabled\r\n\r\nPlese enable and restart the handset in order to read screen data.";
                                break;

                            case DisplayMemoryCfgType.DISPLAY_MEMORY_CFG_UNKNOWN:
                                SerialRamInfoBox.Text = "The handset is in an unknown state.\r\nThis might just be because this is an outdated program which does not support the features in the handset.";
                                StateColor.BackColor = Color.Yellow;
                                break;
                        }

                        // Always followed by a read start request, whose confirmation supplies the
                        // resolution used by later reads and writes.
                        DisplayMemoryTaskTx(DISPLAY_READ_MEMORY_START_REQ, null);
                        break;
                    // A ping reply shows the link works, so the serial-RAM status is requested
                    // next with a one-byte GETSTATUS payload. ButtonEnableDisable_Click sends two
                    // pings, so this chain can run twice.
                    case ALVOVIK_EAP_TEST_CONNECTION_PING_PONG_IND:

                        byte[] tmpPayLoad = RawSerialize(new DisplayMemoryConfigReqType
                        {
                            Config = DisplayMemoryCfgReqType.DISPLAY_MEMORY_CFG_REQ_SERRAM_GETSTATUS
                        });

                        DisplayMemoryTaskTx(DISPLAY_MEMORY_CONFIG_REQ, tmpPayLoad);
                        break;
                    #endregion

                    #region Unhandled primitives
                    default:
                        // Unknown primitives are only logged to the console.
                        Console.WriteLine("Received an undefined primitive: " + primitive);
                        break;
                        #endregion
                }
            }
        }
        #endregion

        #region Process and generate primitives 
        /// <summary>
        /// Function takes the incomming picture data from target and puts it into the 
        /// </summary>
        /// <param name="message">message containing picture bytes</param>
        /// <param name="retransmit">allows for retransmitting cmds</param>
        /// <param name="stop">allows for terminating the reading of picture</param>
        public void ReadPictureFromTarget(byte[] message, bool retransmit, bool stop)
        {
            // Entered in three ways: start (message null), packet confirmation (message set) and
            // Rx timer tick (retransmit true). Packet requests go out only on a tick; the other
            // calls store data and restart the timer.
            if (!ReadPictureActive)
                return;

            // Stop path, reached from READ_MEMORY_STOP_CFM: restores the buttons, clears both
            // flags, writes TargetBitmapdata raw to a file in the working directory and offers to
            // save it as an image.
            if (stop)
            {
                CommunicationTimeoutRx.Stop();
                Disp_ReadFromScreen.Enabled = true;
                Disp_WriteToScreen.Enabled = true;

                ReadScreenFromTargetToolStripMenuItem.Enabled = true;
                WriteImageToTargetToolStripMenuItem.Enabled = true;
                ReadPictureActive = false;
                AbortPictureRead = false;
                Abort.Enabled = true;

                BinaryWriter writer = new BinaryWriter(File.Open("mysecretfile.bmp.txt", FileMode.Create));
                writer.Write(TargetBitmapdata);
                writer.Flush();
                writer.Close();

                DialogResult dialogResult = MessageBox.Show("Do you wish to save the image?", "Read done", MessageBoxButtons.YesNo);
                if (dialogResult == DialogResult.Yes)
                {
                    SaveFileBtn_Click(null, null);
                }
                return;
            }

            // An abort sends the stop request; its confirmation comes back during that send and
            // lands in the stop path above.
            if (AbortPictureRead)
            {
                DisplayMemoryTaskTx(DISPLAY_READ_MEMORY_STOP_REQ, null);
                return;
            }

            if (!retransmit)
            {
                // Every received message restarts the timeout, so the next tick fires a full
                // interval after it.
                CommunicationTimeoutRx.Stop();
                CommunicationTimeoutRx.Start();

                if (message == null)
                {
                    //Received DISPLAY_READ_MEMORY_START_CFM
                    iPictureIndex = 0;
                    // Two bytes per RGB565 pixel, e.g. 240×320×2 = 153600 bytes.
                    TargetBitmapdata = new byte[TargetHorizontalResolution * TargetVerticalResolution * 2];
                    // The progress bar counts rows, from 0 to the screen height.
                    toolStripProgressBar1.Maximum = TargetVerticalResolution;
                    toolStripProgressBar1.Minimum = 0;
                    toolStripProgressBar1.Value = 0;
                    pictureBox1.Visible = false;

                    // The first packet request goes out on the first tick of this timer; the start
                    // handling itself sends none.
                    CommunicationTimeoutRx.Start();
                    CommunicationTimeoutRx.Interval = 1000;

                    Disp_ReadFromScreen.Enabled = false;
                    Disp_WriteToScreen.Enabled = false;

                    ReadScreenFromTargetToolStripMenuItem.Enabled = false;
                    WriteImageToTargetToolStripMenuItem.Enabled = false;
                }
                else
                {
                    //Received DISPLAY_READ_MEMORY_PACKET_CFM
                    //Has been received a confirmation for a reception
                    //Request more content from ram
                    DisplayReadMemoryPacketCfmType DisplayReadMemoryPacketCfm =
                        (DisplayReadMemoryPacketCfmType)RawDeserialize(message, 0, typeof(DisplayReadMemoryPacketCfmType));


                    // A reply holding only the 11-byte header carries no pixels, so the whole read
                    // restarts with a new start request.
                    if ((message.Length - Marshal.SizeOf(typeof(DisplayReadMemoryPacketCfmType))) == 0)
                    {
                        Disp_StartReq_ReadImage(null, null);
                        Console.WriteLine("No imagedata received - restarting request for picturedata");
                        return;

                    }

                    // Pixels land at row-major byte offset (X1 + Y1×width)×2 with length
                    // (X2−X1+1)×(Y2−Y1+1)×2. Example with width 240 and a reply X1=0, Y1=5,
                    // X2=239, Y2=5: offset 2400, length 480.
                    Array.Copy(message, Marshal.SizeOf(typeof(DisplayReadMemoryPacketCfmType)), TargetBitmapdata,
                        (DisplayReadMemoryPacketCfm.X1 + DisplayReadMemoryPacketCfm.Y1 * TargetHorizontalResolution) * 2,
                            (DisplayReadMemoryPacketCfm.X2 - DisplayReadMemoryPacketCfm.X1 + 1) *
                            (DisplayReadMemoryPacketCfm.Y2 - DisplayReadMemoryPacketCfm.Y1 + 1) * 2);

                    // The cursor moves to the pixel after the reply's last one; in the example 239
                    // + 1 + 5×240 = 1440, so the progress bar shows row 6.
                    iPictureIndex = DisplayReadMemoryPacketCfm.X2 + 1 + DisplayReadMemoryPacketCfm.Y2 * TargetHorizontalResolution;
                    toolStripProgressBar1.Value = iPictureIndex / TargetHorizontalResolution;

                    // Rebuilds the partial image after every packet, saves it to a file in the
                    // working directory and shows it; the previous preview image is disposed
                    // first.
                    Bitmap tmpImage = new Bitmap(TargetHorizontalResolution, TargetVerticalResolution, PixelFormat.Format16bppRgb565);
                    BitmapData bitmapdata = tmpImage.LockBits(new Rectangle(0, 0, tmpImage.Width, tmpImage.Height),
                        ImageLockMode.WriteOnly, tmpImage.PixelFormat);
                    Marshal.Copy(TargetBitmapdata, 0, bitmapdata.Scan0, TargetBitmapdata.Length);
                    tmpImage.UnlockBits(bitmapdata);
                    tmpImage.Save("_tmpImageALVOVIK.bmp");

                    pictureBox1.SizeMode = PictureBoxSizeMode.StretchImage;
                    pictureBox1.ClientSize = new System.Drawing.Size(tmpImage.Width, tmpImage.Height);
                    pictureBox1.Image?.Dispose();
                    pictureBox1.Image = tmpImage;
                    pictureBox1.Visible = true;
                    pictureBox1.Update();
                }
            }
            else
            {
                // A tick takes this branch; nothing is stored, and the request is rebuilt from the
                // current cursor below.
                Console.WriteLine("Communication timeout, resending package\n");
            }

            // Next request: X2 is the cursor column plus TargetDataBufSize − 1, clamped to the
            // last column; X1 lies TargetDataBufSize pixels before X2 + 1, or 0. Example with
            // width 240, cursor 1440 and buffer 1024: X2 = 1023 → 239, X1 = 0, Y1 = 6, Y2 = 7.
            DisplayMemoryPacketRectangleType Rectangle = new DisplayMemoryPacketRectangleType();
            Rectangle.X2 = (UInt16)((iPictureIndex % TargetHorizontalResolution + TargetDataBufSize) - 1);
            if (Rectangle.X2 > TargetHorizontalResolution - 1)
                Rectangle.X2 = (UInt16)(TargetHorizontalResolution - 1);

            if (Rectangle.X2 + 1 < TargetDataBufSize)
            {
                Rectangle.X1 = 0;
            }
            else
            {
                Rectangle.X1 = (UInt16)(Rectangle.X2 + 1 - TargetDataBufSize);
            }
            Rectangle.Y1 = (UInt16)(iPictureIndex / TargetHorizontalResolution);
            Rectangle.Y2 = (UInt16)(Rectangle.Y1 + 1);

            // A tick that finds the cursor past the last row has nothing left to ask for, so it
            // closes the read with a stop request.
            if (retransmit)
            {
                if (Rectangle.Y1 >= TargetVerticalResolution)
                {
                    DisplayMemoryTaskTx(DISPLAY_READ_MEMORY_STOP_REQ, null);
                    return;
                }
            }

            // Only a tick sends the request, then rearms the timer with interval 1 so the next
            // tick follows right after this confirmation has been handled.
            if (Rectangle.Y1 < TargetVerticalResolution)
            {
                if (retransmit)
                {
                    byte[] tmpData = RawSerialize(Rectangle);
                    DisplayMemoryTaskTx(DISPLAY_READ_MEMORY_PACKET_REQ, tmpData);
                    CommunicationTimeoutRx.Interval = 1;
                    CommunicationTimeoutRx.Start();
                }
                
            }
        }

        /// <summary>
        /// Function loops through an image and adds the bitmapdata to messagebytes
        /// </summary>
        /// <param name="retransmit">allows for retransmitting cmds</param>
        /// <param name="stop">allows for terminating the writing of picture</param>
        public void WritePictureToTarget(bool retransmit, bool stop)
        {
            // Same shape as the read: the START_CFM and each PACKET_CFM call with retransmit false
            // to prepare a row, and each Tx tick calls with retransmit true, steps back one row
            // and sends it. stop is set only from WRITE_MEMORY_STOP_CFM.
            if (!WritePictureActive)
                return;

            // Stop path: stops the timer, restores the buttons and menu items, fills the progress
            // bar and clears both flags.
            if (stop)
            {
                CommunicationTimeoutTx.Stop();
                Disp_ReadFromScreen.Enabled = true;
                Disp_WriteToScreen.Enabled = true;

                ReadScreenFromTargetToolStripMenuItem.Enabled = true;
                WriteImageToTargetToolStripMenuItem.Enabled = true;

                toolStripProgressBar1.Value = TargetVerticalResolution;

                WritePictureActive = false;
                AbortPictureWrite = false;

                Abort.Enabled = true;


                return;
            }



            // Set from Abort_Click, including the Release screen click; the stop request's
            // confirmation comes back here with stop = true.
            if (AbortPictureWrite)
            {
                DisplayMemoryTaskTx(DISPLAY_WRITE_MEMORY_STOP_REQ, null);
                return;
            }

            // Cursor 0 marks the first row of a new write, so the progress bar, timer, buttons and
            // row size are set up once.
            if (iPictureIndex == 0)
            {
                //Autostart the refresh timer test when we start sending the image payload

                toolStripProgressBar1.Maximum = TargetVerticalResolution;
                toolStripProgressBar1.Minimum = 0;
                toolStripProgressBar1.Value = 0;
                pictureBox1.Visible = false;

                CommunicationTimeoutTx.Start();
                CommunicationTimeoutTx.Interval = 1000;


                Disp_ReadFromScreen.Enabled = false;
                Disp_WriteToScreen.Enabled = false;

                ReadScreenFromTargetToolStripMenuItem.Enabled = false;
                WriteImageToTargetToolStripMenuItem.Enabled = false;
                // The write packet size is one full row of the loaded image in bytes. This
                // assumes an even width, so that the BMP rows carry no padding.
                ImageTxDataBufSize = rgb565Image.Width * 2;
            }


            byte[] tmpPayLoad;
            // Only the rows that both the image and the screen have are written.
            int rowsToWrite = Math.Min(TargetVerticalResolution, rgb565Image.Height);

            //Handle timeouts 
            DisplayMemoryPacketRectangleType Rectangle = new DisplayMemoryPacketRectangleType();
            // Serialized here only to learn the header size (8 bytes) for tmpData; it is rebuilt
            // with real values below.
            tmpPayLoad = RawSerialize(Rectangle);

            // Packet body is the 8-byte rectangle followed by one row of pixels, e.g. 8 + 480 =
            // 488 bytes for width 240.
            byte[] tmpData = new byte[ImageTxDataBufSize + tmpPayLoad.Length];


            // A tick steps back one row so the row prepared by the last confirmation is rebuilt
            // and sent; a cursor at or below one row goes back to 0.
            if (retransmit)
            {
                //If timout we need to resend it 
                if (iPictureIndex <= ImageTxDataBufSize)
                {
                    iPictureIndex = 0;
                }
                else
                {
                    iPictureIndex -= ImageTxDataBufSize;
                }

            }
            else
            {
                // A confirmation restarts the timeout, like the read path does.
                CommunicationTimeoutTx.Stop();
                CommunicationTimeoutTx.Start();
            }

            if (!stop)
            {
                // The row number is the byte cursor divided by the row size (cursor 960 with
                // 480-byte rows is row 2). Rows are copied from the end of bitmapData backwards
                // because BMP stores the bottom row first: cursor 0 copies the final 480 bytes,
                // the image's top row, and the cursor then becomes 480.
                if (iPictureIndex <= (bitmapData.Length))
                {
                    Rectangle.X2 = Convert.ToUInt16(rgb565Image.Width - 1); 
                    Rectangle.Y1 = Convert.ToUInt16(iPictureIndex / ImageTxDataBufSize); //write one line a time
                    Rectangle.X1 = 0;
                    Rectangle.Y2 = Rectangle.Y1;
                    tmpPayLoad = RawSerialize(Rectangle);

                    // Past the last writable row: nothing is sent, the timer stops and the button
                    // offers Release screen.
                    if (Rectangle.Y2 >= rowsToWrite || (Rectangle.Y1 >= rowsToWrite))
                    {
                        Abort.Text = "Release screen";
                        Disp_WriteToScreen.Enabled = true;
                        CommunicationTimeoutTx.Stop();
                        return;
                    }

                    //Add write packet header
                    Array.Copy(tmpPayLoad, 0, tmpData, 0, tmpPayLoad.Length);

                    //Add image content
                    Array.Copy(bitmapData, bitmapData.Length - iPictureIndex - ImageTxDataBufSize, tmpData, tmpPayLoad.Length, ImageTxDataBufSize);

                    // Update write variable
                    iPictureIndex += ImageTxDataBufSize;

                    // Progress shows the row just prepared.
                    toolStripProgressBar1.Value = Rectangle.Y2;

                }
            }

            // The last row is sent as the others, and reaching it switches the Abort button to
            // "Release screen". The screen is released when that button is clicked.
            if (Rectangle.Y2 < (rowsToWrite - 1))
            {   //Stop the screen writer at the last vertical line, the screen is then released
                // Only a tick sends: it redraws the preview up to this row, sends the packet and
                // rearms the timer with interval 1.
                if (retransmit)
                {
                    UpdatePictureTo_pictureBox1(Rectangle.Y2);
                    DisplayMemoryTaskTx(DISPLAY_WRITE_MEMORY_PACKET_REQ, tmpData);

                    CommunicationTimeoutTx.Interval = 1;
                    CommunicationTimeoutTx.Start();
                }
            }
            else
            {
                // On the last row the timer is not rearmed, and WritePictureActive stays true
                // until the stop confirmation that the Release screen click causes.
                if (retransmit)
                    DisplayMemoryTaskTx(DISPLAY_WRITE_MEMORY_PACKET_REQ, tmpData);
                Abort.Text = "Release screen";
                Disp_WriteToScreen.Enabled = true;
                CommunicationTimeoutTx.Stop();
            }
        }

        /// <summary>
        /// Shows the image being written, with rows up to YThreshold drawn normally and later rows
        /// lightened to mark what has not been sent yet.
        /// </summary>
        private void UpdatePictureTo_pictureBox1(UInt16 YThreshold)
        {
           // Built at the loaded image's own size, which can differ from the screen resolution.
           Bitmap tmpImage = new Bitmap(rgb565Image.Width, rgb565Image.Height, PixelFormat.Format16bppRgb565);
            BitmapData bitmapdata = tmpImage.LockBits(new Rectangle(0, 0, tmpImage.Width, tmpImage.Height),
                ImageLockMode.WriteOnly, tmpImage.PixelFormat);
            // Takes the last width×height×2 bytes of bitmapData as the pixel block; this matches
            // the BMP data only when its rows carry no padding.
            Marshal.Copy(bitmapData, bitmapData.Length - tmpImage.Width * tmpImage.Height * 2, bitmapdata.Scan0, tmpImage.Width * tmpImage.Height * 2);
            tmpImage.UnlockBits(bitmapdata);

            //Dont know why, but image needs to be rotated for viewing 
            tmpImage.RotateFlip(RotateFlipType.Rotate180FlipX);

            // After the flip (Rotate180FlipX amounts to a vertical flip, undoing BMP's bottom-up
            // order) each pixel below row YThreshold shifts by this offset: +125 per channel, or
            // −30 for pure white. Black 0,0,0 becomes 125,125,125; white becomes 225,225,225.
            int brightnessOffset = 125;
            for (int ix = 0; ix < tmpImage.Width; ix++)
            {
                for (int iy = 0; iy < tmpImage.Height; iy++)
                {
                    if (iy > YThreshold)
                    {
                        //Make image somewhat brighter
                        Color color = tmpImage.GetPixel(ix, iy);
                        if (color.GetBrightness() == 1.0F)
                        {
                            brightnessOffset = -30;
                        }
                        else
                        {
                            brightnessOffset = 125;
                        }

                        int newR = color.R + brightnessOffset;
                        int newG = color.G + brightnessOffset;
                        int newB = color.B + brightnessOffset;

                        // Channels are clamped to 1..255; a negative result becomes 1, not 0.
                        if (newR < 0) newR = 1;
                        if (newR > 255) newR = 255;
                        if (newG < 0) newG = 1;
                        if (newG > 255) newG = 255;
                        if (newB < 0) newB = 1;
                        if (newB > 255) newB = 255;

                        tmpImage.SetPixel(ix, iy, Color.FromArgb(newR, newG, newB));
                    }
                }
            }

            // Same display steps as the read preview; the previous image is disposed before it is
            // replaced.
            pictureBox1.SizeMode = PictureBoxSizeMode.StretchImage;
            pictureBox1.ClientSize = new System.Drawing.Size(tmpImage.Width, tmpImage.Height);
            pictureBox1.Image?.Dispose();
            pictureBox1.Image = tmpImage;
            pictureBox1.Visible = true;
            pictureBox1.Update();
        }
        #endregion Process

        #region Display and Log 
        public delegate void OutputTxtLog_del(byte[] message, uint length, string Header);

        /// <summary>
        /// Appends the packet as hex without separators to OutputTxt and the console on the UI
        /// thread; e.g. bytes 01 45 25 92 give "TX: 4bytes: 0x01452592".
        /// </summary>
        public void OutputTxtLog(byte[] message, uint length, string Header)
        {
            if (InvokeRequired)
            {
                Invoke(new OutputTxtLog_del(OutputTxtLog),
                    new object[] { message, length, Header });

            }
            else
            {

                String tmpString = BitConverter.ToString(message);
                tmpString = tmpString.Replace("-", "");
                OutputTxt.AppendText(Header + length + "bytes: 0x" + tmpString + "\n");

                Console.Write(Header + "{0}bytes: 0x", length);
                Console.WriteLine(tmpString);
            }
        }

        /// <summary>
        /// clear = true empties the box before appending, so callers pass true for their first line
        /// and false for the lines after it.
        /// </summary>
        public void TargetInfoAppend(String message, bool clear)
        {
            if (InvokeRequired)
            {
                Invoke(new TargetInfoAppend_del(TargetInfoAppend),
                    new object[] { message, clear });
            }
            else
            {
                if (clear)
                    TargetInfo.Clear();



                TargetInfo.AppendText(message);
            }
        }

        /// <summary>
        /// Same clear-then-append rule as TargetInfoAppend, for the TargetTransmit box.
        /// </summary>
        public void TargetTransmitAppend(String message, bool clear)
        {
            if (InvokeRequired)
            {
                Invoke(new TargetTransmitAppend_del(TargetTransmitAppend),
                    new object[] { message, clear });
            }
            else
            {
                if (clear)
                    TargetTransmit.Clear();

                TargetTransmit.AppendText(message);
            }
        }

        /// <summary>
        /// Only writes a shutdown line to the console.
        /// </summary>
        public void OnApplicationExit(object sender, EventArgs e)
        {
            try
            {
                Console.WriteLine("The application is shutting down.");

            }
            catch (NotSupportedException)
            {
                //try again later.
            }
        }

        #endregion
        /// <summary>
        /// Opening the File menu needs no action; each of its items has its own handler.
        /// </summary>
        private void fileToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Shows the about dialog modally, owned by this form.
        /// </summary>
        private void AboutBox(object sender, EventArgs e)
        {
            var dlg = new AboutBox();
            dlg.ShowDialog(this);
        }

        /// <summary>
        /// Each Rx tick is a retransmit call, which is what sends the next read packet request.
        /// </summary>
        private void Disp_CommunicationTimerTimeoutRx(object sender, EventArgs e)
        {
            ReadPictureFromTarget(null, true, false);
        }

        /// <summary>
        /// Each Tx tick is a retransmit call, which is what sends the next write row.
        /// </summary>
        private void Disp_CommunicationTimerTimeoutTx(object sender, EventArgs e)
        {
            WritePictureToTarget(true, false);
        }

        /// <summary>
        /// Copies an object's marshalled layout into a new byte array through unmanaged memory;
        /// with Pack = 1 the size matches the packed layout, e.g. 8 bytes for the rectangle.
        /// </summary>
        public static byte[] RawSerialize(object anything)
        {
            int rawsize = Marshal.SizeOf(anything);
            IntPtr buffer = Marshal.AllocHGlobal(rawsize);
            Marshal.StructureToPtr(anything, buffer, false);
            byte[] rawdata = new byte[rawsize];
            Marshal.Copy(buffer, rawdata, 0, rawsize);
            Marshal.FreeHGlobal(buffer);
            return rawdata;
        }

        /// <summary>
        /// Inverse of RawSerialize, reading Marshal.SizeOf(anyType) bytes from position; returns
        /// null when the whole array is shorter than that size, and Marshal.Copy throws when
        /// position leaves too few bytes.
        /// </summary>
        public static object RawDeserialize(byte[] rawData, int position, Type anyType)
        {
            int rawsize = Marshal.SizeOf(anyType);
            if (rawsize > rawData.Length)
                return null;
            IntPtr buffer = Marshal.AllocHGlobal(rawsize);
            Marshal.Copy(rawData, position, buffer, rawsize);
            object retobj = Marshal.PtrToStructure(buffer, anyType);
            Marshal.FreeHGlobal(buffer);
            return retobj;
        }
        private void MainForm_Close(object sender, FormClosingEventArgs e)
        {
            // Disconnects from the port server when the form closes.
            m_Eai.StopServerAndDisconnect();
        }

        /// <summary>
        /// One button with three meanings: during a read it flags a stop, during a write it flags a
        /// stop or, labelled Release screen, sends the stop at once, and with no transfer active it
        /// disconnects from the port server.
        /// </summary>
        private void Abort_Click(object sender, EventArgs e)
        {
            if (ReadPictureActive == true)
            {
                Abort.Text = "Abort";
                Abort.Enabled = false;
                AbortPictureRead = true;
            }
            else if (WritePictureActive == true)
            {
                Abort.Enabled = false;
                AbortPictureWrite = true;
                // Release screen means the last row was sent and the Tx timer is off, so no
                // further call would come; the stop request is sent right away.
                if (Abort.Text.Equals("Release screen"))
                {
                    WritePictureToTarget(false, false);
                }
                Abort.Text = "Abort";
            }
            else
            {
                // On a successful disconnect the device panel is shown again, the form widens to
                // 540×492 and the transfer controls are reset.
                UInt32 retVal;
                retVal = m_Eai.StopServerAndDisconnect();

                if (retVal == 0)
                {
                    DeviceInterfaceControl.Visible = true;
                    Size = new Size(540, 492);
                    Disp_ReadFromScreen.Enabled = false;
                    Disp_WriteToScreen.Enabled = false;
                    Abort.Enabled = false;
                    toolStripStatusLabel1.Text = "Unknown resolution";
                    toolStripProgressBar1.Value = 0;
                }
            }




            // Always resets the preview to 240×320 and drops its image reference.
            pictureBox1.Size = new Size(240, 320);
            pictureBox1.Image = null;
        }

        /// <summary>
        /// Connects over USB HID or the chosen COM port and pings twice; each ping reply starts the
        /// chain that queries serial-RAM status and screen resolution.
        /// </summary>
        private void ButtonEnableDisable_Click(object sender, EventArgs e)
        {
            if ((ComPortsBox.SelectedIndex == -1) && (!radioButton_USBHID.Checked))
            {
                MessageBox.Show("Please select the COM port device is connected to", "Select COM port", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // For UART the COM number is the selected name with "COM" removed, e.g. COM3 → 3; USB
            // HID passes a fixed string instead.
            if (CreatePortServer(radioButton_USBHID.Checked ? EaiPortDll.EaiPortServer.RepsTlIdEnum.TLTYPE_USBHID.ToString() : EaiPortDll.EaiPortServer.RepsTlIdEnum.TLTYPE_UART.ToString(), radioButton_USBHID.Checked ? "USB_HID" : ComPortsBox.SelectedItem.ToString().Replace("COM", "")))
            {
                DisplayMemoryTaskTx(ALVOVIK_EAP_TEST_CONNECTION_PING_PONG_IND, null);
                DisplayMemoryTaskTx(ALVOVIK_EAP_TEST_CONNECTION_PING_PONG_IND, null);
            }
            else
            {
                MessageBox.Show("There was an error.PortServer could not be opened");
            }
        }

        //Open a Port Server instance of the desired type, leaving MyProgramID filled with your allocated identity (for sending and removing)
        //Note: PortName (Server Name) must be different for every instance that is desired to be opened (running parallely at the same time), if any fail to open
        //one needs to change the PortName used below.
        private bool CreatePortServer(string TransportLayer, string Com)
        {
            // Returns true only when Connect, GetTransportLayer and SetTransportLayer all return
            // 0; the first non-zero result skips the later steps.
            bool result = true;

            // The server name is the fixed prefix plus Com, so COM3 and USB HID give different
            // names.
            string PortName = "AlvovikEaiPortServer" + Com; //Keep it simple, unique per comport...
            string Baudrate = "115200"; //Just pick the one to be used

            //Connect to port server
            UInt32 ReturnResult = m_Eai.Connect(PortName, ref m_MyProgramID);

            if (ReturnResult != 0)
            {
                result = false;
            }
            else
            {
                //Read back setting, to prepare for change (if initial setting is wanted, these lines can be skipped)
                EaiPortDll.EaiPortServer.RepsTlParametersType RepsTlParameters = new EaiPortDll.EaiPortServer.RepsTlParametersType();
                UInt32 ActiveFlag = 0; //Spare only, not normally used...
                ReturnResult = m_Eai.GetTransportLayer(ref RepsTlParameters, ref ActiveFlag);

                if (ReturnResult != 0)
                {
                    result = false;
                }
                else
                {
                    if (TransportLayer.Equals(EaiPortDll.EaiPortServer.RepsTlIdEnum.TLTYPE_UART.ToString()))
                    {
                        // Com must be numeric here; a port name that is not all digits after
                        // removing "COM" makes Convert.ToUInt32 throw.
                        UInt32 Baud = Convert.ToUInt32(Baudrate);
                        UInt32 COM = Convert.ToUInt32(Com);

                        //Directly set parameters (not stored in persistant memory)
                        m_Eai.SetBaudRate(Baud); //Select speed for the UART TL
                        m_Eai.SetComPort(COM); //Select active comport for UART TL

                        //This selects which setting will be used for UART port and is as such not used for USB.
                        if (radioButton_UARTDongle.Checked)
                        {
                            // PortCfg 0 selects the dongle, 1 the cable.
                            RepsTlParameters.UartCfg.PortCfg = 0; // 0 for UART dongle, 1 for UART cable
                        }
                        else RepsTlParameters.UartCfg.PortCfg = 1;

                        // Applies the edited parameters; a non-zero result makes the method return
                        // false.
                        ReturnResult = m_Eai.SetTransportLayer(RepsTlParameters, ActiveFlag); //Activation of the new values... (or rollbacked if unsuccessful)
                    }
                    else if (TransportLayer.Equals(EaiPortDll.EaiPortServer.RepsTlIdEnum.TLTYPE_USBHID.ToString()))
                    {
                        // USB HID reuses the parameters read back above.
                        ReturnResult = m_Eai.SetTransportLayer(RepsTlParameters, (uint)EaiPortDll.EaiPortServer.RepsTlIdEnum.TLTYPE_USBHID);
                    }
                    else
                    {
                        // An unknown transport-layer name is reported as a failure to set the
                        // transport layer.
                        ReturnResult = (uint)EaiPortDll.EaiPortServer.RepsErrorType.REPS_ERROR_FAILED_TO_SET_TL;
                    }
                    
                    if (ReturnResult != 0)
                    {
                        result = false;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// All three radio handlers do the same thing: the COM list is usable whenever USB HID is
        /// not chosen. CheckedChanged fires both for the button turning on and for the one turning
        /// off.
        /// </summary>
        private void radioButton_UARTDongle_CheckedChanged(object sender, EventArgs e)
        {
            ComPortsBox.Enabled = !radioButton_USBHID.Checked;
        }
        private void radioButton_UARTCable_CheckedChanged(object sender, EventArgs e)
        {
            ComPortsBox.Enabled = !radioButton_USBHID.Checked;
        }

        private void radioButton_USBHID_CheckedChanged(object sender, EventArgs e)
        {
            ComPortsBox.Enabled = !radioButton_USBHID.Checked;
        }
    }
}
