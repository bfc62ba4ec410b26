using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Threading;

namespace EaiPortDll
{
    // Description: This is a wrapper class for the EAI port server. This wrapper simplifies the use of the EAI port server.
    // The allocation and control of memory buffers for the EAI port server function calls shall be handled by the
    // wrapper class. This shall simplify the use of the server for phones that have a simple data hardware interface. 
    // The functions within the wrapper shall provide a simplified mechanism for controlling the EAI port server
    // and REPS phone interface. These functions shall connect to the server driver and store the connection for use 
    // within the other functions in the object. 
    internal class EaiPortServer
    {
        /// <summary>
        /// Holds the transport-layer parameters as raw bytes in the layout of RepsTlParametersType,
        /// which is 72 bytes with Pack = 1: UartCfg is 8 uints (32 bytes), ClientPid is 4 bytes,
        /// and SocketCfg is 16 address bytes plus 5 uints (36 bytes). The setters patch it in
        /// place, and it is passed unchanged to the dll by both SetTransportLayer overloads.
        /// </summary>
        private byte[] RepsTlParameters = new Byte[Marshal.SizeOf(typeof(RepsTlParametersType))];

        /// <summary>
        /// Serializes calls into the client dll across threads. Connect, Disconnect and the stop
        /// methods take it before touching the connection state. The data methods test
        /// m_ConnectionEstablished first and take it only around the dll call.
        /// </summary>
        private Mutex mut = new Mutex();

        /// <summary>
        /// Memory selectors passed as MemoryId to ReadMemory, MemoryWrite and MemorySet. The
        /// numbering must match what the server expects.
        /// </summary>
        public enum EapMemoryIdEnum : ushort
        {
            RAM_EAP_MEMORY_ID = 0,
            REGISTER_EAP_MEMORY_ID = 1,
            NVS_EAP_MEMORY_ID = 2,
            DSP_EAP_MEMORY_ID = 3,
            FPGA_EAP_MEMORY_ID = 4,
            SEQUENCER_EAP_MEMORY_ID = 5
        };

        // This enum shall provide for ID's for the supported transport layers.
        public enum RepsTlIdEnum : ulong
        {
            TLTYPE_DISABLED = 0,
            TLTYPE_UART = 1,
            TLTYPE_UNIUSB = 2,
            TLTYPE_FLEXUSB = 3,
            TLTYPE_LOOP = 4,
            TLTYPE_REPS_CLIENT = 5,
            TLTYPE_SOCKET = 6,
            TLTYPE_USBHID = 7,
            TLTYPE_MAX
        };

        // This enum shall provide the identifier for the RTS level for which to configure the serial port.
        public enum RepsRtsLevelEnum : ulong
        {
            RTS_LEVEL_LOW,
            RTS_LEVEL_HIGH,
            RTS_LEVEL_MANUAL_HIGH,
            RTS_LEVEL_MANUAL_LOW,
            RTS_LEVEL_MAX
        };

        // This enum shall provide flags which are used when executing the server
        public enum RepsStartFlagsType : ulong
        {
            REPS_SF_NONE = 0,
            REPS_SF_READ_INIFILE = 0x00000001,
            REPS_SF_STEALTH_MODE = 0x00000002,
            REPS_SF_NO_MESSAGES_LOG = 0x00000004,
            REPS_SF_LOG_BIN_DATA = 0x00000008,
            REPS_SF_LOG_TXT_DATA = 0x00000010,
            REPS_SF_LOG_TXT_DATA_TO_SCREEN = 0x00000020
        };

        /// <summary>
        /// Substituted for the server executable name in the path read from the REPS variable, so
        /// the dll is loaded from the server's folder.
        /// </summary>
        private const string PORT_SERVER_DLL_NAME = "RepsClient.dll";
        private const string PORT_SERVER_DLL64_NAME = "RepsClient64.dll";
        /// <summary>
        /// The environment variable is expected to hold the full path of the server executable. It
        /// is used both to locate the dll and as the executable to start.
        /// </summary>
        private const string EAI_PORT_SERVER_ENVIRONMENT_VARIABLE = "REPS";

        /// <summary>
        /// Default timeout for the memory and NVS calls and for GetSwBuildInfo. It is passed
        /// through to the dll unchanged.
        /// </summary>
        private const uint MAIL_TIMEOUT = 500;
        /// <summary>
        /// Size of the staging buffer in SendPacket, which caps the packet length that method can
        /// send.
        /// </summary>
        private const uint BYTE_BUFFER_SIZE = 1024;

        // This structure defines the windows socket configuration
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
        public struct RepsSocketCfgType
        {
            public byte IP00;
            public byte IP01;
            public byte IP02;
            public byte IP03;

            public byte IP04;
            public byte IP05;
            public byte IP06;
            public byte IP07;

            public byte IP08;
            public byte IP09;
            public byte IP10;
            public byte IP11;

            public byte IP12;
            public byte IP13;
            public byte IP14;
            public byte IP15;

            public uint Port;
            public uint Protocol;
            public uint Id;
            public uint Options;
            public uint SocketType;
        };

        // This structure defines the usb configuration
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
        public struct RepsUartCfgType
        {
            public uint Port;
            public uint BaudRate;
            public uint PortCfg;

            public uint PacketBasedFlowControl;
            public uint RetransmitTimeout;
            public uint RetransmitCount;
            public uint SingleWire;

            public uint WindowBasedFlowControl;
        };

        // This structure defines the address where this data is being sent.
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
        public struct RepsTlParametersType
        {
            public RepsUartCfgType UartCfg;
            public uint ClientPid;
            public RepsSocketCfgType SocketCfg;
        }

        /// <summary>
        /// Program id recorded by Connect only on the path where the server had to be started first.
        /// </summary>
        private uint _progid_;

        // Description: Remote procedure call, which calls pointer to pointer.
        // Parameters:
        // - [in] error_code: the error code returned by the server i.e. REPS_ERROR_TypeEnumClient.
        // - [in] name: The name by which this connection shall be known.
        // - [in] programid: The identifier for this connection, useful when there is the need to
        //                   identify multiple connections to the server.
        // - [out] nci: Returns error code
        // Returns: A connection identifier that is relevant to the server.
        private delegate IntPtr RepsConnectLocal(
            [MarshalAs(UnmanagedType.LPArray)] Byte[] error_code,
            [MarshalAs(UnmanagedType.LPArray)] Byte[] name,
            Byte programid);
        /// <summary>
        /// The delegates are static, so every instance shares the bindings made by the most recent
        /// LoadDll.
        /// </summary>
        private static RepsConnectLocalAutoPid DllFunc_RepsConnectLocalAutoPid = null;
        private static RepsConnectLocal DllFunc_RepsConnectLocal = null;

        // Description: Remote procedure call, which calls pointer to pointer to allow
        // dynamic program id.
        // Parameters:
        // - [in] error_code: REPS_ERROR_TypeEnumClient error codes
        // - [in] name: The name by which this connection shall be known.
        // - [in,out] programid: The identifier for this connection, useful when there is the need to
        //            identify multiple connections to the server.
        // Returns: A connection identifier that is relevant to the server.
        private delegate IntPtr RepsConnectLocalAutoPid(
            [MarshalAs(UnmanagedType.LPArray)] Byte[] error_code,
            [MarshalAs(UnmanagedType.LPArray)] Byte[] name,
            ref Byte programid);

        /// <summary>
        /// Connection handle returned by the dll. StopServer and StopServerAndDisconnect reset it
        /// to zero; Disconnect leaves it set.
        /// </summary>
        private IntPtr m_EaiHandler;
        private IntPtr m_Dllpointer;
        private byte m_prog_id;
        /// <summary>
        /// Guards every data method. While false, they return REPS_ERROR_SERVER_NOT_FOUND or an
        /// empty string without calling the dll.
        /// </summary>
        private bool m_ConnectionEstablished;
        private string m_PortServerDllName;

        // Description: Remote procedure call, which calls pointer to pointer
        // Parameters:
        // - [IN] nci: A connection indentifier that is relevant to the server.
        private delegate void RepsDisconnect([MarshalAs(UnmanagedType.SysInt)] IntPtr ci);
        private static RepsDisconnect DllFunc_RepsDisconnect = null;

        // Description: Starts the REPS server and transport layer.
        // Parameters:
        // - [in] exe: The REPS server name passed as a NUL terminated strings.
        // - [in] name: The server name for the communication with which this function shall connect.
        // - [in] flags: Flags which control the startup of the REPS server.
        // Returns:
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_SUCCESS: If the method is successful in starting the REPS server.
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_SERVER_NOT_FOUND: If the method is unsuccessful in finding the REPS server executable.
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_OUT_OF_MEMORY: Error due to memory allocation failure.
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_BROKEN_CONNECTION: Error due to broken IPC connection.
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_RESOURCE_CONFLICT: If the name of the REPS server is used by another application.
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_NAME_TOO_LONG: If the start server name is too long.
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_SERVER_TIMEOUT: Error due to server timeout.
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_VERSION_CONFLICT: If the Dll and the server are not of same version.
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_CONNECTION_REFUSED: Error due to REPS server being busy.
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_UNSPECIFIED: Error due to reason not specified.
        private delegate uint RepsStartServer(
            [MarshalAs(UnmanagedType.LPArray)] Byte[] ExeName,
            [MarshalAs(UnmanagedType.LPArray)] Byte[] ServerShmName,
            uint Flags);
        private static RepsStartServer DllFunc_RepsStartServer = null;

        // Description: Stops the server. All memory and server is then freed. The handle can then no longer be used.
        // Parameters:
        // - [IN] ci: A connection indentifier that is relevant to the server.
        // Returns:
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_SUCCESS: If the method is successful in stopping the REPS server.
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_FAILED_TO_STOP_SERVER: If the server is not responding to start signal.
        private delegate uint RepsStopServer([MarshalAs(UnmanagedType.SysInt)] IntPtr ci);
        private static RepsStopServer DllFunc_RepsStopServer = null;

        // Description: Burst packet data. This function bursts a packet to the server. It has now been modified to be a data get function.
        //              No longer will this function pass SDU primitives to CIL.PRS code.
        // Parameters:
        // - [IN] ci: a connection indentifier that is relevant to the server.
        // - [IN] dest: Data buffer into which the packets shall be failed.
        // - [IN] Size: Array which contains the size of the packet returned.
        // Returns:
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_SUCCESS:
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_NO_DATA: If there is no data on the named pipe to be read.
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_OUT_OF_MEMORY: Error due to memory allocation failure.
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_BROKEN_CONNECTION: Error due to broken IPC connection.
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_UNSPECIFIED: Error due to reason not specified.
        private delegate uint RepsGetPacketFromServer(
            [MarshalAs(UnmanagedType.SysInt)] IntPtr ci,
            [MarshalAs(UnmanagedType.LPArray)] Byte[] Dest,
            [MarshalAs(UnmanagedType.LPArray)] Byte[] Size);
        private static RepsGetPacketFromServer DllFunc_RepsGetPacketFromServer = null;

        // Description: Server sends data back. On receiving such a primitive, the server shall try to write in the
        //              associated Rx named pipe. If correctly functioning, server should receive some response from
        //              Corelite, or the Rx pipe is empty.
        // Parameters:
        // - [IN] ci: a connection indentifier that is relevant to the server.
        // Returns:
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_SUCCESS:
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_NO_DATA: If there is no data on the named pipe to be read.
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_OUT_OF_MEMORY: Error due to memory allocation failure.
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_BROKEN_CONNECTION: Error due to broken IPC connection.
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_UNSPECIFIED: Error due to reason not specified.
        private delegate uint RepsTestTargetConnection(
            [MarshalAs(UnmanagedType.SysInt)] IntPtr ci,
            uint Timeout);
        private static RepsTestTargetConnection DllFunc_RepsTestTargetConnection = null;

        // Description: Send packet to server
        // Parameters:
        // - [IN] ci: a connection indentifier that is relevant to the server.
        // - [IN] Source: Source packet/data stream to be send.
        // - [IN] Size: Size of the source packet.
        // Returns:
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_SUCCESS:
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_NO_DATA: If there is no data on the named pipe to be read.
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_OUT_OF_MEMORY: Error due to memory allocation failure.
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_BROKEN_CONNECTION: Error due to broken IPC connection.
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_UNSPECIFIED: Error due to reason not specified.
        private delegate uint RepsSendPacketToServer(
            [MarshalAs(UnmanagedType.SysInt)] IntPtr ci,
            [MarshalAs(UnmanagedType.LPArray)] Byte[] Source,
            uint Size);
        private static RepsSendPacketToServer DllFunc_RepsSendPacketToServer = null;

        // Description: Server send Tx primitive, waits for answer.
        // Parameters:
        // - [IN] ci: a connection indentifier that is relevant to the server.
        // - [IN] Timeout: Timeout waiting for packet. The function shall return if no answer packet 
        //                 is received within this time.
        // - [IN] TxPacketPtr: Pointer to the packet to send.
        // - [IN] TxPacketSize: Size of the Tx packet
        // - [IN] RxPrimitive: Primitive to wait for.
        // - [OUT] RxPacketPtr: Pointer where to write the received packet.
        // - [IN] RxPacketSize: Size of received message.
        // Returns:
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_SUCCESS:
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_NO_DATA: If there is no data on the named pipe to be read.
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_OUT_OF_MEMORY: Error due to memory allocation failure.
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_BROKEN_CONNECTION: Error due to broken IPC connection.
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_UNSPECIFIED: Error due to reason not specified.
        private delegate uint RepsSendPacketToServerAndWait(
            [MarshalAs(UnmanagedType.SysInt)] IntPtr ci,
            uint Timeout,
            [MarshalAs(UnmanagedType.LPArray)] Byte[] TxPacketPtr,
            uint TxPacketSize,
            ushort RxPrimitive,
            [MarshalAs(UnmanagedType.LPArray)] Byte[] RxPacketPtr,
            [MarshalAs(UnmanagedType.LPArray)] Byte[] RxPacketSize);
        private static RepsSendPacketToServerAndWait DllFunc_RepsSendPacketToServerAndWait = null;

        // Description: Server skicka Tx primitive, vänta på svar. Method is the same as RepsSendPacketToServerAndWait,
        //              only difference is that this is a 8-bit character based call, which the unmanaged wrappers
        //              can call, as .NET UNICODE does not suport byte arrays as parameters.
        // Parameters:
        // - [IN] ci: a connection indentifier that is relevant to the server.
        // - [IN] Timeout: Timeout waiting for packet. The function shall return if no answer packet 
        //                 is received within this time.
        // - [IN] TxPacketPtr: Pointer to the packet to send.
        // - [IN] TxPacketSize: Size of the Tx packet
        // - [IN] RxPrimitive: Primitive to wait for.
        // - [OUT] RxPacketPtr: Pointer where to write the received packet.
        // - [IN] RxPacketSize: Size of received message.
        // Returns:
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_SUCCESS:
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_NO_DATA: If there is no data on the named pipe to be read.
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_OUT_OF_MEMORY: Error due to memory allocation failure.
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_BROKEN_CONNECTION: Error due to broken IPC connection.
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_UNSPECIFIED: Error due to reason not specified.
        private delegate uint RepsStrSendPacketQuery(
            [MarshalAs(UnmanagedType.SysInt)] IntPtr ci,
            uint Timeout,
            [MarshalAs(UnmanagedType.LPArray)] Byte[] TxStr,
            ushort RxPrimitive,
            [MarshalAs(UnmanagedType.LPArray)] Byte[] RxStr,
            uint RxStrSize);
        private static RepsStrSendPacketQuery DllFunc_RepsStrSendPacketQuery = null;

        // Description: Gets the current transport layer being used by the server.
        // Parameters:
        // - [IN] ci: a connection indentifier that is relevant to the server.
        // - [OUT] TlType: Pointer to location where data shall be written
        // - [IN] TlParameters: Transport layer specific parameters.
        // Returns:
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_SUCCESS:
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_UNSPECIFIED: Error due to reason not specified.
        private delegate uint RepsGetTransportLayer(
            [MarshalAs(UnmanagedType.SysInt)] IntPtr ci,
            [MarshalAs(UnmanagedType.LPArray)] Byte[] TlType,
            [MarshalAs(UnmanagedType.LPArray)] Byte[] TlParameters);
        private static RepsGetTransportLayer DllFunc_RepsGetTransportLayer = null;
        private uint TransportLayerType;

        // Description: Sets the transport layer to be used by the server.
        // Parameters:
        // - [IN] ci: a connection indentifier that is relevant to the server.
        // - [IN] TlType: The Transport Layer that shall be used. For more information on which TLType to use, refer to #REPS_TLTYPE_TypeEnum.
        // - [IN] TlParameters: Transport layer specific parameters.
        // Returns:
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_SUCCESS:
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_INVALID_TL: If an invalid transport layer is requested or if the transport layer is busy.
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_FAILED_TO_SET_TL: If the REPS server fails to set the transport layer.
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_SERVER_TIMEOUT: Error due to server timeout.
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_BROKEN_CONNECTION: Error due to broken IPC connection.
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_FAILED_TO_SET_TL_BUSY: If the transport layer is busy and hence cannot be switched.
        private delegate uint RepsSetTransportLayer(
            [MarshalAs(UnmanagedType.SysInt)] IntPtr ci,
            uint TlType,
            [MarshalAs(UnmanagedType.LPArray)] Byte[] TlParameters);
        private static RepsSetTransportLayer DllFunc_RepsSetTransportLayer = null;

        // Description: Gets the version of DLL.
        // Parameters:
        // - [OUT] Version: Pointer where to write the version. Needs to be 4 uint32 ot 16 byte.
        // Returns:
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_SUCCESS:
        private delegate uint RepsGetClientDllVersion(
            [MarshalAs(UnmanagedType.LPArray)] Byte[] Version);
        private static RepsGetClientDllVersion DllFunc_RepsGetClientDllVersion = null;

        // Description: Gets the version of the server.
        // Parameters:
        // - [IN] ci: a connection indentifier that is relevant to the server.
        // - [OUT] Version: Pointer where to write the version. Needs to be 4 uint32 ot 16 byte.
        // Returns:
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_SUCCESS:
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_FAILED_TO_GET_VERSION: Unable to get version because version length mismatch.
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_SERVER_TIMEOUT: Error due to server timeout.
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_OUT_OF_MEMORY: Error due to memory allocation failure.
        private delegate uint RepsGetServerVersion(
            [MarshalAs(UnmanagedType.SysInt)] IntPtr ci,
            [MarshalAs(UnmanagedType.LPArray)] Byte[] Version);
        private static RepsGetServerVersion DllFunc_RepsGetServerVersion = null;

        // Description: NVS read
        // Parameters:
        // - [IN] ci: a connection indentifier that is relevant to the server.
        // - [IN] Timeout: Timeout waiting for packet. The function shall return if no answer packet 
        //                 is received within this time.
        // - [IN] Address: Start address in NVS.
        // - [IN] Bytes: Number of bytes to read.
        // - [OUT] Recieve-buffer where read data is stored.
        // Returns:
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_SUCCESS:
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_NO_DATA: If there is no data on the named pipe to be read.
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_OUT_OF_MEMORY: Error due to memory allocation failure.
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_BROKEN_CONNECTION: Error due to broken IPC connection.
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_UNSPECIFIED: Error due to reason not specified.
        private delegate uint RepsNvsRead(
            [MarshalAs(UnmanagedType.SysInt)] IntPtr ci,
            uint Timeout,
            ushort Address,
            byte NUmberOfBytes,
            [MarshalAs(UnmanagedType.LPArray)] Byte[] Buffer);
        private static RepsNvsRead DllFunc_RepsNvsRead = null;

        // Description: NVS write. This function blocks until PS sends some response message on NVS write.
        // Parameters:
        // - [IN] ci: a connection indentifier that is relevant to the server.
        // - [IN] Timeout: Timeout waiting for packet. The function shall return if no answer packet 
        //                 is received within this time.
        // - [IN] Address: Start address in NVS.
        // - [IN] Bytes: Number of bytes to write.
        // - [IN] Buffer: Data to write into NVS.
        // Returns:
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_SUCCESS:
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_NO_DATA: If there is no data on the named pipe to be read.
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_OUT_OF_MEMORY: Error due to memory allocation failure.
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_BROKEN_CONNECTION: Error due to broken IPC connection.
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_UNSPECIFIED: Error due to reason not specified.
        private delegate uint RepsNvsWrite(
            [MarshalAs(UnmanagedType.SysInt)] IntPtr ci,
            uint Timeout,
            ushort Address,
            byte NUmberOfBytes,
            [MarshalAs(UnmanagedType.LPArray)] Byte[] Buffer);
        private static RepsNvsWrite DllFunc_RepsNvsWrite = null;

        // Description: RAM read
        // Parameters:
        // - [IN] ci: a connection indentifier that is relevant to the server.
        // - [IN] Timeout: Timeout waiting for packet. The function shall return if no answer packet 
        //                 is received within this time.
        // - [IN] Address: Start address in NVS.
        // - [IN] Bytes: Number of bytes to read.
        // - [OUT] Recieve-buffer where read data is stored.
        // Returns:
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_SUCCESS:
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_NO_DATA: If there is no data on the named pipe to be read.
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_OUT_OF_MEMORY: Error due to memory allocation failure.
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_BROKEN_CONNECTION: Error due to broken IPC connection.
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_UNSPECIFIED: Error due to reason not specified.
        private delegate uint RepsRamRead(
            [MarshalAs(UnmanagedType.SysInt)] IntPtr ci,
            uint Timeout,
            uint Address,
            byte NUmberOfBytes,
            [MarshalAs(UnmanagedType.LPArray)] Byte[] Buffer);
        private static RepsRamRead DllFunc_RepsRamRead = null;

        // Description: RAM write. This function blocks until PS sends some response message on RAM write.
        // Parameters:
        // - [IN] ci: a connection indentifier that is relevant to the server.
        // - [IN] Timeout: Timeout waiting for packet. The function shall return if no answer packet 
        //                 is received within this time.
        // - [IN] Address: Start address in RAM.
        // - [IN] Bytes: Number of bytes to write.
        // - [IN] Buffer: Data to write into RAM.
        // Returns:
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_SUCCESS:
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_NO_DATA: If there is no data on the named pipe to be read.
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_OUT_OF_MEMORY: Error due to memory allocation failure.
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_BROKEN_CONNECTION: Error due to broken IPC connection.
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_UNSPECIFIED: Error due to reason not specified.
        private delegate uint RepsRamWrite(
            [MarshalAs(UnmanagedType.SysInt)] IntPtr ci,
            uint Address,
            byte NUmberOfBytes,
            [MarshalAs(UnmanagedType.LPArray)] Byte[] Data);
        private static RepsRamWrite DllFunc_RepsRamWrite = null;

        // Description: RAM set. This function blocks until PS sends some response message on RAM write.
        // Parameters:
        // - [IN] ci: a connection indentifier that is relevant to the server.
        // - [IN] Timeout: Timeout waiting for packet. The function shall return if no answer packet 
        //                 is received within this time.
        // - [IN] Address: Start address in RAM.
        // - [IN] Bytes: Number of bytes to set.
        // - [IN] Value: Data byte to be placed into RAM.
        // Returns:
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_SUCCESS:
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_NO_DATA: If there is no data on the named pipe to be read.
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_OUT_OF_MEMORY: Error due to memory allocation failure.
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_BROKEN_CONNECTION: Error due to broken IPC connection.
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_UNSPECIFIED: Error due to reason not specified.
        private delegate uint RepsRamSet(
            [MarshalAs(UnmanagedType.SysInt)] IntPtr ci,
            uint Timeout,
            ushort Address,
            byte NUmberOfBytes,
            byte Value);
        private static RepsRamSet DllFunc_RepsRamSet = null;

        // Description: Memory read
        // Parameters:
        // - [IN] ci: a connection indentifier that is relevant to the server.
        // - [IN] Timeout: Timeout waiting for packet.
        // - [IN] MemoryId: Id. of memory.
        // - [IN] Address: Start address in memory.
        // - [IN] NUmberOfBytes: Number of bytes to read.
        // - [OUT] Buffer: Recieve-buffer where read data is stored.
        private delegate uint RepsMemoryRead(
            [MarshalAs(UnmanagedType.SysInt)] IntPtr ci,
            uint Timeout,
            ushort MemoryId,
            uint Address,
            byte NUmberOfBytes,
            [MarshalAs(UnmanagedType.LPArray)] Byte[] Buffer);
        private static RepsMemoryRead DllFunc_RepsMemoryRead = null;

        // Description: Memory write
        // Parameters:
        // - [IN] ci: a connection indentifier that is relevant to the server.
        // - [IN] Timeout: Timeout waiting for packet.
        // - [IN] MemoryId: Id. of memory.
        // - [IN] Address: Start address in memory.
        // - [IN] NUmberOfBytes: Number of bytes to write.
        // - [IN] Data: Data to write into memory.
        private delegate uint RepsMemoryWrite(
            [MarshalAs(UnmanagedType.SysInt)] IntPtr ci,
            uint Timeout,
            ushort MemoryId,
            uint Address,
            byte NUmberOfBytes,
            [MarshalAs(UnmanagedType.LPArray)] Byte[] Data);
        private static RepsMemoryWrite DllFunc_RepsMemoryWrite = null;

        // Description: Memory set
        // Parameters:
        // - [IN] ci: a connection indentifier that is relevant to the server.
        // - [IN] Timeout: Timeout waiting for packet.
        // - [IN] MemoryId: Id. of memory.
        // - [IN] Address: Start address in memory.
        // - [IN] NUmberOfBytes: Number of bytes to set.
        // - [IN] Value: Data byte to be placed into memory.
        private delegate uint RepsMemorySet(
            [MarshalAs(UnmanagedType.SysInt)] IntPtr ci,
            uint Timeout,
            ushort MemoryId,
            uint Address,
            byte NUmberOfBytes,
            byte Value);
        private static RepsMemorySet DllFunc_RepsMemorySet = null;

        // Description: This method is used to return the appropriate error string for the hResult passed in 
        //              the parameter. Strings are provided using a message catalogue.
        // Parameters:
        // - [IN] RepsError: DLL error code to interpret.
        // Returns: Appropriate text for the REPS server dll error code.
        private delegate IntPtr RepsGetErrorString(
            [MarshalAs(UnmanagedType.U4)] uint RepsError);
        private static RepsGetErrorString DllFunc_RepsGetErrorString = null;

        // Description: This method fetches the software version, link date and programmerId.
        // Parameters:
        // - [IN] ci: a connection indentifier that is relevant to the server.
        // - [IN] Timeout: Timeout waiting for packet. The function shall return if no answer packet 
        //                 is received within this time.
        // - [OUT] ProgrammerId
        // - [OUT] Version in Hex format(6 bytes Data):
        // - [OUT] Version String format(4 bytes data)
        // - [OUT] Link Date
        // - [OUT] Release Label length
        // - [OUT] Release Label
        // Returns:
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_SUCCESS: If the method is successful in getting the SW Build info.
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_BROKEN_CONNECTION: Error due to broken IPC connection.
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_RESOURCE_CONFLICT: If any other client is connected.
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_OUT_OF_MEMORY: Error due to memory allocation failure.
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_NAME_TOO_LONG: Errordue to release label mismatch.
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_PID_TAKEN: Errordue to program id taken.
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_UNSPECIFIED: Error due to reason not specified.
        private delegate uint RepsGetSwBuildInfo(
            [MarshalAs(UnmanagedType.SysInt)] IntPtr ci,
            [MarshalAs(UnmanagedType.U4)] uint Timeout,

            [MarshalAs(UnmanagedType.LPArray, SizeConst = 8)]
            ref Byte[] ProgramerId,

            [MarshalAs(UnmanagedType.LPArray, SizeConst = 256)]
            ref Byte[] VersionHexFormat,

            [MarshalAs(UnmanagedType.LPArray, SizeConst = 4)]
            ref Byte[] VersionStrFormat,

            [MarshalAs(UnmanagedType.LPArray, SizeConst = 5)]
            ref Byte[] LinkDate,

            [MarshalAs(UnmanagedType.LPArray, SizeConst = 1)]
            ref Byte[] ReleaselabelLength,

            [MarshalAs(UnmanagedType.LPArray, SizeConst = 256)]
            ref Byte[] ReleaseLabel);
        private static RepsGetSwBuildInfo DllFunc_RepsGetSwBuildInfo = null;

        // Description: This enum shall provide a list of the server error codes to be returned.
        public enum RepsErrorType : ulong
        {
            REPS_ERROR_SUCCESS = 0,
            REPS_ERROR_NO_DATA = 1,
            REPS_ERROR_PID_TAKEN = 2,
            REPS_ERROR_SERVER_NOT_FOUND = 3,
            REPS_ERROR_OUT_OF_MEMORY = 4,
            REPS_ERROR_BROKEN_CONNECTION = 5,
            REPS_ERROR_RESOURCE_CONFLICT = 6,
            REPS_ERROR_NAME_TOO_LONG = 7,
            REPS_ERROR_SERVER_TIMEOUT = 8,
            REPS_ERROR_VERSION_CONFLICT = 9,
            REPS_ERROR_CONNECTION_REFUSED = 10,
            REPS_ERROR_UNSUPPORTED_PID = 11,
            REPS_ERROR_FAILED_TO_START_SERVER = 12,
            REPS_ERROR_FAILED_TO_STOP_SERVER = 13,
            REPS_ERROR_FAILED_TO_SET_TL = 14,
            REPS_ERROR_FAILED_TO_SET_TL_BUSY = 15,
            REPS_ERROR_INVALID_TL = 16,
            REPS_ERROR_FAILED_TO_GET_TL = 17,
            REPS_ERROR_FAILED_TO_GET_VERSION = 18,
            REPS_ERROR_UNSPECIFIED = 19,
            REPS_ERROR_DLL_NOT_FOUND = 20
        };

        /// <summary>
        /// Toolbar window messages. 0x0400 is WM_USER, so TB_GETBUTTONTEXTW is WM_USER + 75 and
        /// asks for the button text in UTF-16.
        /// </summary>
        public enum TB : int
        {
            TB_GETBUTTON = 0x0417,
            TB_BUTTONCOUNT = 0x0418,
            TB_DELETEBUTTON = 0x0416,
            TB_GETBUTTONTEXTA = 0x0400 + 45,
            TB_GETBUTTONTEXTW = 0x0400 + 75,
        }

        public enum RPS_DUMP_TYPE : int
        {
            RPS_RST,
            RPS_S1_DMP,
            RPS_S2_DMP,
            RPS_S3_DMP,
            RPS_FLEXR_DUMP,
            RPS_ERROR_DUMP,
            RPS_FLASH_DUMP,
            RPS_RAM_DUMP,
        }

        /// <summary>
        /// With Pack = 1 this is 20 bytes: two ints, four bytes, two ints. GetTBButton copies
        /// exactly Marshal.SizeOf of this type back from the tray process.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
        public struct TBBUTTON
        {
            public Int32 iBitmap;
            public Int32 idCommand;

            public Byte fsState;
            public Byte fsStyle;
            public Byte bReserved0;
            public Byte bReserved1;

            public Int32 dwData;
            public Int32 iString;
        };

        /// <summary>
        /// Handles start at zero, so StopServer and Disconnect do nothing harmful before a Connect.
        /// </summary>
        public EaiPortServer()
        {
            m_EaiHandler = IntPtr.Zero;
            m_Dllpointer = IntPtr.Zero;
        }

        // Description: Looks up a function in the loaded client dll.
        // Returns: False if the function is not exported by the dll.
        private bool GetDllFunction<T>(string FunctionName, ref T Function) where T : class
        {
            // Looks the export up by its undecorated name in the module loaded by LoadDll.
            IntPtr FunctionAddress = Kernel32.GetProcAddress(m_Dllpointer, FunctionName);
            if (FunctionAddress == IntPtr.Zero)
            {
                return false;
            }
            // Binds the raw address to the delegate type T, so the delegate signature must match
            // the export exactly or the call corrupts the stack.
            Function = Marshal.GetDelegateForFunctionPointer(FunctionAddress, typeof(T)) as T;
            return true;
        }

        // Description: Loads the client dll of the port server and binds its functions.
        // Returns:
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_SUCCESS (0)
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_SERVER_NOT_FOUND (3)
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_DLL_NOT_FOUND (20)
        private uint LoadDll()
        {
            // A missing variable is reported as SERVER_NOT_FOUND, not DLL_NOT_FOUND, so callers
            // can tell "not configured" from "dll missing".
            m_PortServerDllName = Environment.GetEnvironmentVariable(EAI_PORT_SERVER_ENVIRONMENT_VARIABLE);
            if (m_PortServerDllName == null)
            {
                return (uint)RepsErrorType.REPS_ERROR_SERVER_NOT_FOUND;
            }
            // The replace is case-sensitive. If the path does not contain that exact executable
            // name, it is left as is, and LoadLibrary tries to load the path unchanged.
            m_PortServerDllName = m_PortServerDllName.Replace("AlvovikEaiPortServer.exe", PORT_SERVER_DLL_NAME);
            m_Dllpointer = Kernel32.LoadLibrary(m_PortServerDllName);
            if (m_Dllpointer == IntPtr.Zero)
            {
                return (uint)RepsErrorType.REPS_ERROR_DLL_NOT_FOUND;
            }

            // All exports are required. The first missing one stops the chain through
            // short-circuiting and the whole load fails with DLL_NOT_FOUND. Exports bound before
            // the failure stay bound to the loaded module.
            if (!GetDllFunction("RepsConnectLocalAutoPid", ref DllFunc_RepsConnectLocalAutoPid) ||
                !GetDllFunction("RepsConnectLocal", ref DllFunc_RepsConnectLocal) ||
                !GetDllFunction("RepsDisconnect", ref DllFunc_RepsDisconnect) ||
                !GetDllFunction("RepsStartServer", ref DllFunc_RepsStartServer) ||
                !GetDllFunction("RepsGetPacketFromServer", ref DllFunc_RepsGetPacketFromServer) ||
                !GetDllFunction("RepsTestTargetConnection", ref DllFunc_RepsTestTargetConnection) ||
                !GetDllFunction("RepsSendPacketToServer", ref DllFunc_RepsSendPacketToServer) ||
                !GetDllFunction("RepsSendPacketToServerAndWait", ref DllFunc_RepsSendPacketToServerAndWait) ||
                !GetDllFunction("RepsStrSendPacketQuery", ref DllFunc_RepsStrSendPacketQuery) ||
                !GetDllFunction("RepsStopServer", ref DllFunc_RepsStopServer) ||
                !GetDllFunction("RepsGetTransportLayer", ref DllFunc_RepsGetTransportLayer) ||
                !GetDllFunction("RepsSetTransportLayer", ref DllFunc_RepsSetTransportLayer) ||
                !GetDllFunction("RepsGetClientDllVersion", ref DllFunc_RepsGetClientDllVersion) ||
                !GetDllFunction("RepsGetServerVersion", ref DllFunc_RepsGetServerVersion) ||
                !GetDllFunction("RepsNvsRead", ref DllFunc_RepsNvsRead) ||
                !GetDllFunction("RepsNvsWrite", ref DllFunc_RepsNvsWrite) ||
                !GetDllFunction("RepsRamRead", ref DllFunc_RepsRamRead) ||
                !GetDllFunction("RepsRamWrite", ref DllFunc_RepsRamWrite) ||
                !GetDllFunction("RepsRamSet", ref DllFunc_RepsRamSet) ||
                !GetDllFunction("RepsGetErrorString", ref DllFunc_RepsGetErrorString) ||
                !GetDllFunction("RepsGetSwBuildInfo", ref DllFunc_RepsGetSwBuildInfo) ||
                !GetDllFunction("RepsMemoryRead", ref DllFunc_RepsMemoryRead) ||
                !GetDllFunction("RepsMemoryWrite", ref DllFunc_RepsMemoryWrite) ||
                !GetDllFunction("RepsMemorySet", ref DllFunc_RepsMemorySet))
            {
                return (uint)RepsErrorType.REPS_ERROR_DLL_NOT_FOUND;
            }

            return (uint)RepsErrorType.REPS_ERROR_SUCCESS;
        }

        /// <summary>
        /// Walks the fixed class chain Shell_TrayWnd &gt; TrayNotifyWnd &gt; SysPager &gt;
        /// ToolbarWindow32. Any missing level yields IntPtr.Zero.
        /// </summary>
        public IntPtr GetSystemTrayHandle()
        {
            IntPtr hWnd = User32.FindWindow("Shell_TrayWnd", null);

            if (hWnd != IntPtr.Zero)
            {
                hWnd = User32.FindWindowEx(hWnd, IntPtr.Zero, "TrayNotifyWnd", null);

                if (hWnd != IntPtr.Zero)
                {
                    hWnd = User32.FindWindowEx(hWnd, IntPtr.Zero, "SysPager", null);

                    if (hWnd != IntPtr.Zero)
                    {
                        hWnd = User32.FindWindowEx(hWnd, IntPtr.Zero, "ToolbarWindow32", null);
                        return hWnd;
                    }
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Reads one tray button and its text. The toolbar belongs to another process, so the
        /// messages must write into a buffer allocated inside that process, which is then copied
        /// back with ReadProcessMemory.
        /// </summary>
        public unsafe bool GetTBButton1(IntPtr hToolbar, Int32 i, 
            ref TBBUTTON tbButton, ref string text, ref IntPtr ipWindowHandle)
        {
            byte[] inBuffer = new byte[4096];

            uint pid = 0;
            // Only the owning process id is used; the returned thread id is not.
            User32.GetWindowThreadProcessId(hToolbar, out pid);

            IntPtr hProcess = Kernel32.OpenProcess(Kernel32.ProcessAccessFlags.All, false, (int)pid);

            if (hProcess == IntPtr.Zero)
            {
                return false;
            }

            // One 4096-byte block inside the tray process is reused for both the TBBUTTON reply
            // and the button text.
            IntPtr pRemoteBuffer = Kernel32.VirtualAllocEx(hProcess, IntPtr.Zero, 4096, 
                Kernel32.AllocationType.Commit, Kernel32.MemoryProtection.ExecuteReadWrite);

            if (pRemoteBuffer == IntPtr.Zero)
            {
                return false;
            }

            fixed (TBBUTTON* pTBButton = &tbButton)
            {
                IntPtr pLocalBuffer = new IntPtr(pTBButton);

                // A zero result from TB_GETBUTTON means index i is out of range or the call
                // failed.
                if (User32.SendMessage(hToolbar, (int)TB.TB_GETBUTTON, (IntPtr)i, pRemoteBuffer) == IntPtr.Zero)
                {
                    return false;
                }

                int bytesRead = 0;
                if (!Kernel32.ReadProcessMemory(hProcess, pRemoteBuffer, pLocalBuffer,
                    Marshal.SizeOf(typeof(TBBUTTON)), out bytesRead))
                {
                    return false;
                }
            }

            fixed (byte* pText = inBuffer)
            {
                IntPtr stringBuffer = new IntPtr(pText);
                // The text is requested by the button's command id, which comes from the TBBUTTON
                // just read, so this step must follow the first copy.
                int charCount = (int)User32.SendMessage(hToolbar, (int)TB.TB_GETBUTTONTEXTW, (IntPtr)tbButton.idCommand, pRemoteBuffer);

                // When no characters are returned, text keeps whatever value the caller passed in.
                if (charCount > 0)
                {
                    int bytesRead = 0;
                    if (!Kernel32.ReadProcessMemory(hProcess, pRemoteBuffer, stringBuffer, 4096, out bytesRead))
                    {
                        return false;
                    }
                    // charCount counts UTF-16 characters, so the string is cut at that length and
                    // not at the first zero.
                    text = Marshal.PtrToStringUni(stringBuffer, charCount);
                }

                // A single space is normalized to an empty string.
                if (text == " ") text = string.Empty;
            }

            Kernel32.VirtualFreeEx(hProcess, pRemoteBuffer, 0, Kernel32.FreeType.Release);
            Kernel32.CloseHandle(hProcess);

            return true;
        }

        /// <summary>
        /// Same as GetTBButton1, except that a text length of -1 fails the call and the text is
        /// always read back. A zero-length text therefore becomes an empty string instead of
        /// leaving the caller's value.
        /// </summary>
        public unsafe bool GetTBButton(IntPtr hToolbar, Int32 i, 
            ref TBBUTTON tbButton, ref string text, ref IntPtr ipWindowHandle)
        {
            byte[] inBuffer = new byte[4096];

            uint pid = 0;
            User32.GetWindowThreadProcessId(hToolbar, out pid);

            IntPtr hProcess = Kernel32.OpenProcess(Kernel32.ProcessAccessFlags.All, false, (int)pid);

            if (hProcess == IntPtr.Zero)
            {
                return false;
            }

            IntPtr pRemoteBuffer = Kernel32.VirtualAllocEx(hProcess, IntPtr.Zero, 4096, 
                Kernel32.AllocationType.Commit, Kernel32.MemoryProtection.ExecuteReadWrite);

            if (pRemoteBuffer == IntPtr.Zero)
            {
                return false;
            }

            fixed (TBBUTTON* pTBButton = &tbButton)
            {
                IntPtr pLocalBuffer = new IntPtr(pTBButton);

                if (User32.SendMessage(hToolbar, (int)TB.TB_GETBUTTON, (IntPtr)i, pRemoteBuffer) == IntPtr.Zero)
                {
                    return false;
                }

                int bytesRead = 0;
                if (!Kernel32.ReadProcessMemory(hProcess, pRemoteBuffer, pLocalBuffer,
                    Marshal.SizeOf(typeof(TBBUTTON)), out bytesRead))
                {
                    return false;
                }
            }

            fixed (byte* pText = inBuffer)
            {
                IntPtr stringBuffer = new IntPtr(pText);
                int charCount = (int)User32.SendMessage(hToolbar, (int)TB.TB_GETBUTTONTEXTW, (IntPtr)tbButton.idCommand, pRemoteBuffer);

                if (charCount == -1)
                {
                    return false;
                }

                int bytesRead = 0;
                if (!Kernel32.ReadProcessMemory(hProcess, pRemoteBuffer, stringBuffer, 4096, out bytesRead))
                {
                    return false;
                }
                // With charCount 0 this yields an empty string.
                text = Marshal.PtrToStringUni(stringBuffer, charCount);

                if (text == " ") text = string.Empty;
            }

            Kernel32.VirtualFreeEx(hProcess, pRemoteBuffer, 0, Kernel32.FreeType.Release);
            Kernel32.CloseHandle(hProcess);

            return true;
        }


        // Description: Set Buad Rate in TlParameters
        public uint SetBaudRate(
            uint rate)
        {
            RepsTlParameters[4] = (byte)rate;
            RepsTlParameters[5] = (byte)(rate >> 8);
            RepsTlParameters[6] = (byte)(rate >> 16);
            RepsTlParameters[7] = (byte)(rate >> 24);

            return 0;
        }

        // Description: Set COM Port in TlParameters
        public uint SetComPort(
            uint port)
        {
            RepsTlParameters[0] = (byte)port;
            RepsTlParameters[1] = (byte)(port >> 8);
            RepsTlParameters[2] = (byte)(port >> 16);
            RepsTlParameters[3] = (byte)(port >> 24);

            return 0;
        }

        // Description: Set RTS Level in TlParameters
        public uint SetRtsLvl(RepsRtsLevelEnum rtslvl)
        {
            // The value occupies bits 5 and 6 of the low PortCfg byte. For example,
            // RTS_LEVEL_MANUAL_HIGH (2) becomes 0x40.
            byte rts = (byte)rtslvl;

            rts <<= 5;
            // 0x9F clears bits 5 and 6 only, so other PortCfg bits written earlier survive.
            RepsTlParameters[8] &= 0x9F;
            RepsTlParameters[8] |= rts;

            return 0;
        }

        // Description: Opens the EAI port server.
        // Parameters:
        // - [IN]  name: Client name
        // - [OUT] Hdl: Connection handle
        // Returns:
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_SUCCESS (0)
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_DLL_NOT_FOUND (20)
        private uint OpenEaiPortServer(string PortServerName, ref byte ProgramId)
        {
            UInt32 RetVal;
            ASCIIEncoding Encoding = new ASCIIEncoding();

            // The existence check uses the dll path derived in LoadDll, so LoadDll must have run
            // first.
            if (System.IO.File.Exists(m_PortServerDllName) == true)
            {
                Byte[] Error = new Byte[4];
                Byte[] ClientPortServerName = Encoding.GetBytes(PortServerName + "\0");

                // The dll reports its status through the 4-byte Error buffer, which is read
                // little-endian, and returns the handle.
                m_EaiHandler = DllFunc_RepsConnectLocalAutoPid(Error, ClientPortServerName, ref ProgramId);

                // On failure, m_EaiHandler still holds whatever the dll returned and
                // m_ConnectionEstablished stays false.
                RetVal = BitConverter.ToUInt32(Error, 0);

                if (RetVal == (uint)RepsErrorType.REPS_ERROR_SUCCESS)
                {
                    m_prog_id = ProgramId;
                    m_ConnectionEstablished = true;
                    return RetVal;
                }
            }
            else
            {
                RetVal = (uint)RepsErrorType.REPS_ERROR_DLL_NOT_FOUND;
            }
            return RetVal;
        }

        //
        // Method Name: GetServerVersion
        // Description: Gets the version of the server.
        // Function Parameters:
        // Name         Dir     I/O     Type    Description
        // Major        out     o       uint    VerionMajor: Two first digits in REPS version 
        // Minor        out     o       uint    VerionMinor: Third and fourth digits in REPS version 
        // Build        out     o       uint    VerionBuild: The fifth and sixth digits
        // CheckedBuild out     o       uint    Checked build version as reported by the Server
        // Return Values:
        // REPS_ERROR_TypeEnumClient::REPS_ERROR_SUCCESS: 
        // REPS_ERROR_TypeEnumClient::REPS_ERROR_FAILED_TO_GET_VERSION: Unable to get version because version length mismatch.
        // REPS_ERROR_TypeEnumClient::REPS_ERROR_SERVER_TIMEOUT: Error due to server timeout.
        // REPS_ERROR_TypeEnumClient::REPS_ERROR_OUT_OF_MEMORY: Error due to memory allocation failure.
        //
        private uint GetServerVersion(out uint Major, out uint Minor, out uint Build, out uint CheckedBuild)
        {
            Byte[] Version = new Byte[16];

            DllFunc_RepsGetServerVersion(m_EaiHandler, Version);

            Major = ((System.UInt32)Version[3] << 24) +
                                ((System.UInt32)Version[2] << 16) + ((System.UInt32)Version[1] << 8) + Version[0];
            Minor = ((System.UInt32)Version[7] << 24) +
                ((System.UInt32)Version[6] << 16) + ((System.UInt32)Version[5] << 8) + Version[4];
            Build = ((System.UInt32)Version[11] << 24) +
                ((System.UInt32)Version[10] << 16) + ((System.UInt32)Version[9] << 8) + Version[8];
            CheckedBuild = ((System.UInt32)Version[15] << 24) +
                ((System.UInt32)Version[14] << 16) + ((System.UInt32)Version[13] << 8) + Version[12];

            return (uint)RepsErrorType.REPS_ERROR_SUCCESS;
        }

        /// <summary>
        /// Same 16-byte layout and decoding as GetServerVersion, but it queries the loaded dll and
        /// needs no connection handle.
        /// </summary>
        private uint GetClientDllVersion(out uint Major, out uint Minor, out uint Build, out uint CheckedBuild)
        {
            Byte[] Version = new Byte[16];

            DllFunc_RepsGetClientDllVersion(Version);

            Major = ((System.UInt32)Version[3] << 24) +
                                ((System.UInt32)Version[2] << 16) + ((System.UInt32)Version[1] << 8) + Version[0];
            Minor = ((System.UInt32)Version[7] << 24) +
                ((System.UInt32)Version[6] << 16) + ((System.UInt32)Version[5] << 8) + Version[4];
            Build = ((System.UInt32)Version[11] << 24) +
                ((System.UInt32)Version[10] << 16) + ((System.UInt32)Version[9] << 8) + Version[8];
            CheckedBuild = ((System.UInt32)Version[15] << 24) +
                ((System.UInt32)Version[14] << 16) + ((System.UInt32)Version[13] << 8) + Version[12];

            return (uint)RepsErrorType.REPS_ERROR_SUCCESS;
        }

        // Description: Returns true if connection with the port server has been established.
        // Parameters:
        // Returns:
        // Rue if connected.
        public bool Connected()
        {
            if (m_ConnectionEstablished == true)
            {
                return true;
            }
            return false;
        }

        // Description: Connect to server
        // Parameters:
        // - [IN] portServerName
        // - [IN] programId
        // Returns:
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_SUCCESS
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_SERVER_NOT_FOUND
        public uint Connect(string PortServerName, ref byte ProgramId)
        {
            uint RetVal = (uint)RepsErrorType.REPS_ERROR_SUCCESS;
            // Held for the whole sequence, so two threads cannot both load, start and connect.
            mut.WaitOne();
            if (!Connected())
            {
                RetVal = LoadDll();
                if (RetVal == (uint)RepsErrorType.REPS_ERROR_SUCCESS)
                {
                    RetVal = OpenEaiPortServer(PortServerName, ref ProgramId);
                    if (RetVal != (uint)RepsErrorType.REPS_ERROR_SUCCESS)
                    {
                        ASCIIEncoding Encoding = new ASCIIEncoding();
                        // The server is started from the full executable path in REPS. The client
                        // name doubles as the server's shared-memory name.
                        string PortServerPath = Environment.GetEnvironmentVariable(EAI_PORT_SERVER_ENVIRONMENT_VARIABLE);
                        Byte[] ServerPortServerPathName = Encoding.GetBytes(PortServerPath + "\0");
                        Byte[] ClientPortServerName = Encoding.GetBytes(PortServerName + "\0");
                        // The server is told to read its ini file, so startup settings come from
                        // there rather than from this class.
                        uint StartFlags = (uint)RepsStartFlagsType.REPS_SF_READ_INIFILE;

                        RetVal = DllFunc_RepsStartServer(ServerPortServerPathName, ClientPortServerName, StartFlags);

                        if (RetVal == (uint)RepsErrorType.REPS_ERROR_SUCCESS)
                        {
                            RetVal = OpenEaiPortServer(PortServerName, ref ProgramId);
                        }
                        // Recorded whether or not the restart succeeded.
                        _progid_ = ProgramId;
                    }

                    if (RetVal == (uint)RepsErrorType.REPS_ERROR_SUCCESS)
                    {
                        uint mj;
                        uint mn;
                        uint bl;
                        uint cb;
                        // Both version queries run only after a successful connect. Their results
                        // are not compared or returned.
                        GetClientDllVersion(out mj, out mn, out bl, out cb);

                        uint mj_s;
                        uint mn_s;
                        uint bl_s;
                        uint cb_s;
                        GetServerVersion(out mj_s, out mn_s, out bl_s, out cb_s);
                    }
                }
            }
            mut.ReleaseMutex();
            return RetVal;
        }

        // Description: Disconnect from server
        public void Disconnect()
        {
            mut.WaitOne();
            if (m_ConnectionEstablished == true)
                if (m_EaiHandler != IntPtr.Zero)
                    DllFunc_RepsDisconnect(m_EaiHandler);
            m_ConnectionEstablished = false;
            mut.ReleaseMutex();
        }

        // Description: Stop server
        // Returns:
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_FAILED_TO_STOP_SERVER
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_SUCCESS
        public uint StopServer()
        {
            uint RetVal = (uint)RepsErrorType.REPS_ERROR_SUCCESS;

            mut.WaitOne();
            if (m_EaiHandler != IntPtr.Zero)
            {
                RetVal = DllFunc_RepsStopServer(m_EaiHandler);
                m_EaiHandler = IntPtr.Zero;
            }
            m_ConnectionEstablished = false;
            mut.ReleaseMutex();
            return RetVal;
        }

        // Description: Stops Server and disconnect
        // Parameters:
        // Returns:
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_FAILED_TO_STOP_SERVER
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_SUCCESS
        public uint StopServerAndDisconnect()
        {
            uint RetVal = (uint)RepsErrorType.REPS_ERROR_SUCCESS;

            mut.WaitOne();
            if (m_EaiHandler != IntPtr.Zero)
            {
                RetVal = DllFunc_RepsStopServer(m_EaiHandler);
                // A stopped server has freed the handle; it is disconnected only when it still lives.
                if (RetVal != (uint)RepsErrorType.REPS_ERROR_SUCCESS)
                    DllFunc_RepsDisconnect(m_EaiHandler);
                m_EaiHandler = IntPtr.Zero;
            }
            m_ConnectionEstablished = false;
            mut.ReleaseMutex();
            return RetVal;
        }

        // Description: Gets the current transport layer.
        // Parameters:
        // ([in] parm) - Transport layer parameters.
        // ([in,out] TLtype) - Connection type.
        // Returns:
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_SUCCESS (0)
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_DLL_NOT_FOUND (20)
        public uint GetTransportLayer(ref RepsTlParametersType parm, ref uint TLtype)
        {
            uint RetVal = (uint)RepsErrorType.REPS_ERROR_SUCCESS;

            mut.WaitOne();
            if (m_ConnectionEstablished == true)
            {
                // The transport type comes back as a 4-byte little-endian value.
                Byte[] Tl = new Byte[sizeof(uint)];

                RetVal = DllFunc_RepsGetTransportLayer(m_EaiHandler, Tl, RepsTlParameters);

                parm.UartCfg.Port = (uint)RepsTlParameters[0] | (uint)RepsTlParameters[1] << 8 |
                                    (uint)RepsTlParameters[2] << 16 | (uint)RepsTlParameters[3] << 24;
                parm.UartCfg.BaudRate = (uint)RepsTlParameters[4] | (uint)RepsTlParameters[5] << 8 |
                                        (uint)RepsTlParameters[6] << 16 | (uint)RepsTlParameters[7] << 24;
                parm.UartCfg.PortCfg = (uint)RepsTlParameters[8] | (uint)RepsTlParameters[9] << 8 |
                                       (uint)RepsTlParameters[10] << 16 | (uint)RepsTlParameters[11] << 24;
                parm.UartCfg.PacketBasedFlowControl = (uint)RepsTlParameters[12] | (uint)RepsTlParameters[13] << 8 |
                                       (uint)RepsTlParameters[14] << 16 | (uint)RepsTlParameters[15] << 24;
                parm.UartCfg.RetransmitTimeout = (uint)RepsTlParameters[16] | (uint)RepsTlParameters[17] << 8 |
                                        (uint)RepsTlParameters[18] << 16 | (uint)RepsTlParameters[19] << 24;
                parm.UartCfg.RetransmitCount = (uint)RepsTlParameters[20] | (uint)RepsTlParameters[21] << 8 |
                                        (uint)RepsTlParameters[22] << 16 | (uint)RepsTlParameters[23] << 24;
                parm.UartCfg.SingleWire = (uint)RepsTlParameters[24] | (uint)RepsTlParameters[25] << 8 |
                                           (uint)RepsTlParameters[26] << 16 | (uint)RepsTlParameters[27] << 24;
                parm.UartCfg.WindowBasedFlowControl = (uint)RepsTlParameters[28] | (uint)RepsTlParameters[29] << 8 |
                                                       (uint)RepsTlParameters[30] << 16 | (uint)RepsTlParameters[31] << 24;
                parm.ClientPid = (uint)RepsTlParameters[32] | (uint)RepsTlParameters[33] << 8 |
                                 (uint)RepsTlParameters[34] << 16 | (uint)RepsTlParameters[35] << 24;

                // The socket address bytes start at offset 36: 32 bytes of UartCfg plus 4 bytes of
                // ClientPid.
                parm.SocketCfg.IP00 = RepsTlParameters[36];
                parm.SocketCfg.IP01 = RepsTlParameters[37];
                parm.SocketCfg.IP02 = RepsTlParameters[38];
                parm.SocketCfg.IP03 = RepsTlParameters[39];
                parm.SocketCfg.IP04 = RepsTlParameters[40];
                parm.SocketCfg.IP05 = RepsTlParameters[41];
                parm.SocketCfg.IP06 = RepsTlParameters[42];
                parm.SocketCfg.IP07 = RepsTlParameters[43];
                parm.SocketCfg.IP08 = RepsTlParameters[44];
                parm.SocketCfg.IP09 = RepsTlParameters[45];
                parm.SocketCfg.IP10 = RepsTlParameters[46];
                parm.SocketCfg.IP11 = RepsTlParameters[47];
                parm.SocketCfg.IP12 = RepsTlParameters[48];
                parm.SocketCfg.IP13 = RepsTlParameters[49];
                parm.SocketCfg.IP14 = RepsTlParameters[50];
                parm.SocketCfg.IP15 = RepsTlParameters[51];

                // The remaining socket fields follow at offsets 52, 56, 60, 64 and 68, ending at
                // byte 71, the last byte of the 72-byte block.
                parm.SocketCfg.Port = (uint)RepsTlParameters[52] | (uint)RepsTlParameters[53] << 8 |
                                       (uint)RepsTlParameters[54] << 16 | (uint)RepsTlParameters[55] << 24;
                parm.SocketCfg.Protocol = (uint)RepsTlParameters[56] | (uint)RepsTlParameters[57] << 8 |
                                          (uint)RepsTlParameters[58] << 16 | (uint)RepsTlParameters[59] << 24;
                parm.SocketCfg.Id = (uint)RepsTlParameters[60] | (uint)RepsTlParameters[61] << 8 |
                                    (uint)RepsTlParameters[62] << 16 | (uint)RepsTlParameters[63] << 24;
                parm.SocketCfg.Options = (uint)RepsTlParameters[64] | (uint)RepsTlParameters[65] << 8 |
                                         (uint)RepsTlParameters[66] << 16 | (uint)RepsTlParameters[67] << 24;
                parm.SocketCfg.SocketType = (uint)RepsTlParameters[68] | (uint)RepsTlParameters[69] << 8 |
                                            (uint)RepsTlParameters[70] << 16 | (uint)RepsTlParameters[71] << 24;

                // Cached in TransportLayerType as well as returned through TLtype.
                TransportLayerType = BitConverter.ToUInt32(Tl, 0);
                TLtype = TransportLayerType;
            }
            mut.ReleaseMutex();
            return RetVal;
        }

        // Description: Sets the transport layer for a client.
        // Parameters:
        // - [IN] parms: Various parameters for transport layers.
        // - [IN] TLType: Transport layer.
        // Returns:
        // REPS_ERROR_TypeEnumClient::REPS_ERROR_SUCCESS (0)
        // REPS_ERROR_TypeEnumClient::REPS_ERROR_DLL_NOT_FOUND (20)
        public uint SetTransportLayer(RepsTlParametersType parm, uint TLtype)
        {
            //
            // Clone register setting with nvm setting for UART
            //
            if (TLtype == (uint)RepsTlIdEnum.TLTYPE_UART)
            {
                // Only the low byte of PortCfg is taken. It is OR-ed into byte 8 after masking, so
                // bits still set there stay set.
                byte val = (byte)parm.UartCfg.PortCfg;

                RepsTlParameters[8] &= 0x6F;
                RepsTlParameters[8] |= val;
            }

            // There is no connection check or mutex here. The call goes straight to the dll with
            // whatever handle is current.
            return DllFunc_RepsSetTransportLayer(m_EaiHandler, TLtype, RepsTlParameters);
        }
        /// <summary>
        /// Applies the buffered parameters unchanged with the given transport type.
        /// </summary>
        public uint SetTransportLayer2(uint TLtype)
        {
            return DllFunc_RepsSetTransportLayer(m_EaiHandler, TLtype, RepsTlParameters);
        }

        // Description: Gets packet, which is not directed to internal program ID 16 (effectively Isemulator).
        // Parameters:
        // - [in,out] Length: Place where to save the length of the increasing byte buffer.
        //           [in] The max length of the bytes buffer.
        //           [out] The actual length of the bytes buffer.
        // - [out] Bytes: The data received.
        //         [in] Reserve space for the received data.
        //         [out] The received bytes.
        // Returns:
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_SUCCESS (0)
        // REPS_ERROR_TypeEnumClient::REPS_ERROR_OUT_OF_MEMORY (4)
        // REPS_ERROR_TypeEnumClient::REPS_ERROR_BROKEN_CONNECTION (5)
       public uint GetPacket(out int Length, byte[] Bytes)
        {
            Byte[] LengthBuf = new Byte[sizeof(UInt32)];

            uint ReturnStatus = (uint)RepsErrorType.REPS_ERROR_SERVER_NOT_FOUND;

            Length = 0;

            if (m_ConnectionEstablished == true)
            {
                mut.WaitOne();
                ReturnStatus = DllFunc_RepsGetPacketFromServer(m_EaiHandler, Bytes, LengthBuf);

                Length = BitConverter.ToInt32(LengthBuf, 0);
                mut.ReleaseMutex();
            }
            return ReturnStatus;
        }

        // Description: Indication for testing connection to the corelite code.
        //              Send a RES_CMN_TARGET_CONNECTION_TEST_IND primitive to the corelite code and wait 
        //              to receive a RES_DEFAULT primitive.
        // Parameters:
        // - [in] timeout: Timeout waiting for response from Corelite
        // Returns:
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_SUCCESS (0)
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_SERVER_TIMEOUT (8)
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_BROKEN_CONNECTION (5)
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_OUT_OF_MEMORY (4)
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_NO_DATA (1)
        public uint TestTargetConnection(uint timeout)
        {
            uint ReturnStatus = (uint)RepsErrorType.REPS_ERROR_SERVER_NOT_FOUND;

            if (m_ConnectionEstablished == true)
            {
                mut.WaitOne();
                ReturnStatus = DllFunc_RepsTestTargetConnection(m_EaiHandler, timeout);
                mut.ReleaseMutex();
            }
            return ReturnStatus;
        }

        // Description: Sends packet not directed to internal program ID 16 (effectively Isemulator).
        // Parameters:
        // - [IN] data: The packet to be transmitted.
        // Returns:
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_SUCCESS (0)
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_OUT_OF_MEMORY (4)
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_BROKEN_CONNECTION (5)
        public uint SendPacket(byte[] data, uint DataSize)
        {
            uint ReturnStatus = (uint)RepsErrorType.REPS_ERROR_SERVER_NOT_FOUND;

            if (m_ConnectionEstablished == true)
            {
                mut.WaitOne();

                byte[] SDU = new byte[BYTE_BUFFER_SIZE];
                for (int i0 = 0; i0 < DataSize; i0++)
                {
                    SDU[i0] = data[i0];
                }
                // The full 1024-byte buffer is passed, but only DataSize bytes are declared to the
                // server.
                ReturnStatus = DllFunc_RepsSendPacketToServer(m_EaiHandler, SDU, DataSize);

                mut.ReleaseMutex();
            }
            return ReturnStatus;
        }

        // Description: Server skicka Tx primitive, vänta på svar.
        // Parameters:
        // - [in] MessageTimeout: Timeout waiting for packet.
        // - [in] TxData: Pointer to the packet to send.
        // - [in] TxPacketSize: Size/length of the packet pointed to by TxData-param.
        // - [in] RxPrimitive: Primitive to wait for.
        // - [in,out] RxPacketSize: Pointer where to write the received data.
        // - [out] RxPacketSize: Size/length of received data.
        // Returns:
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_SUCCESS (0)
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_NO_DATA (1)
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_OUT_OF_MEMORY (4)
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_BROKEN_CONNECTION (5)
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_UNSPECIFIED (19)
        public uint SendPacketQuery(uint Timeout, byte[] TxData, uint TxPacketSize, ushort RxPrimitive, byte[] RxData, out int RxPacketSize)
        {
            uint ReturnStatus = (uint)RepsErrorType.REPS_ERROR_SERVER_NOT_FOUND;
            Byte[] RetLen = new Byte[sizeof(UInt32)];
            RxPacketSize = 0;
            if (m_ConnectionEstablished == true)
            {
                mut.WaitOne();
                ReturnStatus = DllFunc_RepsSendPacketToServerAndWait(m_EaiHandler, Timeout, TxData, TxPacketSize, RxPrimitive, RxData, RetLen);

                // Fetch the MSDU data
                if (ReturnStatus == (uint)RepsErrorType.REPS_ERROR_SUCCESS)
                {
                    RxPacketSize = BitConverter.ToInt32(RetLen, 0);
                }
                mut.ReleaseMutex();
            }
            return ReturnStatus;
        }

        // Description: Server skicka Tx primitive, vänta på svar.
        // Parameters:
        // - [IN] Timeout: Timeout waiting for packet.
        // - [IN] TxData: Pointer to the packet to send.
        // - [IN] TxPacketSize: Size/length of the packet pointed to by TxData-param.
        // - [IN] RxPrimitive: Primitive to wait for.
        // - [OUT] RxData: Pointer where to write the received data.
        // - [OUT] RxPacketSize: Size/length of received data.
        // Returns:
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_SUCCESS (0)
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_NO_DATA (1)
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_OUT_OF_MEMORY (4)
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_BROKEN_CONNECTION (5)
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_UNSPECIFIED (19)
        public string StrSendPacketQuery(uint Timeout, string TxStr, ushort RxPrimitive, uint RxStrSize)
        {
            string strData = "";

            if (m_ConnectionEstablished == true)
            {
                mut.WaitOne();

                ASCIIEncoding Encoding = new ASCIIEncoding();
                // GetBytes adds no terminating zero, so one is appended.
                Byte[] txBytes = Encoding.GetBytes(TxStr + "\0");
                Byte[] RxData = new Byte[RxStrSize];

                // Packet Response
                if (DllFunc_RepsStrSendPacketQuery(m_EaiHandler, Timeout, txBytes, RxPrimitive, RxData, RxStrSize) == (uint)RepsErrorType.REPS_ERROR_SUCCESS)
                {
                    strData = Encoding.GetString(RxData).TrimEnd('\0');
                }
                mut.ReleaseMutex();
            }
            return strData;
        }

        // Description: Read bytes from NVS.
        // Parameters:
        // - [IN] Timeout: Timeout waiting for TX data primitive.
        // - [IN] Address: Start address in NVS.
        // - [IN] Length: Number of bytes to read.
        // - [IN] Bytes: holder of data returned.
        // Returns:
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_SUCCESS (0)
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_NO_DATA (1)
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_OUT_OF_MEMORY (4)
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_BROKEN_CONNECTION (5)
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_UNSPECIFIED (19)
        public uint ReadNvs(UInt16 Address, Byte Length, ref byte[] Bytes, UInt32 timeout = MAIL_TIMEOUT)
        {
            uint ReturnStatus = (uint)RepsErrorType.REPS_ERROR_SERVER_NOT_FOUND;
            if (m_ConnectionEstablished == true)
            {
                mut.WaitOne();
                ReturnStatus = DllFunc_RepsNvsRead(m_EaiHandler, timeout, Address, Length, Bytes);
                mut.ReleaseMutex();
            }
            return ReturnStatus;
        }

        // Description: Writes bytes to NVS.
        // Parameters:
        // - [IN] ci: an connection indentifier that is relevant to the server.
        // - [IN] ReadTimeout: Timeout waiting for TX data primitive.
        // - [IN] Address: Start address in NVS.
        // - [IN] Length: Number of bytes to read.
        // - [IN] Bytes: Holds the data to write.
        // Returns:
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_SUCCESS (0)
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_NO_DATA (1)
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_OUT_OF_MEMORY (4)
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_BROKEN_CONNECTION (5)
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_UNSPECIFIED (19)
        public uint WriteNvs(UInt16 Address, Byte Length, byte[] Bytes, UInt32 timeout = MAIL_TIMEOUT)
        {
            uint ReturnStatus = (uint)RepsErrorType.REPS_ERROR_SERVER_NOT_FOUND;
            if (m_ConnectionEstablished == true)
            {
                mut.WaitOne();

                ReturnStatus = DllFunc_RepsNvsWrite(m_EaiHandler, timeout, Address, Length, Bytes);

                mut.ReleaseMutex();
            }
            return ReturnStatus;
        }

        // Description: Read bytes from RAM.
        // Parameters:
        // - [IN] ci: a connection indentifier that is relevant to the server.
        // - [IN] Timeout: Timeout waiting for TX data primitive.
        // - [IN] Address: Start address in RAM.
        // - [IN] Length: Number of bytes to read.
        // - [IN] Bytes: holder of data returned.
        // Returns:
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_SUCCESS (0)
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_NO_DATA (1)
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_OUT_OF_MEMORY (4)
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_BROKEN_CONNECTION (5)
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_UNSPECIFIED (19)
        public uint ReadRam(uint Address, Byte Length, ref byte[] Bytes, UInt32 timeout = MAIL_TIMEOUT)
        {
            uint ReturnStatus = (uint)RepsErrorType.REPS_ERROR_SERVER_NOT_FOUND;
            if (m_ConnectionEstablished == true)
            {
                mut.WaitOne();
                ReturnStatus = DllFunc_RepsRamRead(m_EaiHandler, timeout, Address, Length, Bytes);
                mut.ReleaseMutex();
            }
            return ReturnStatus;
        }

        // Description: Writes bytes to RAM.
        // Parameters:
        // - [IN] ci: an connection indentifier that is relevant to the server.
        // - [IN] Timeout: Timeout waiting for TX data primitive.
        // - [IN] Address: Start address in RAM.
        // - [IN] Length: Number of bytes to read.
        // - [IN] Bytes: Holds the data to write.
        // Returns:
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_SUCCESS (0)
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_NO_DATA (1)
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_OUT_OF_MEMORY (4)
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_BROKEN_CONNECTION (5)
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_UNSPECIFIED (19)
        public uint RamWrite(UInt32 Address, Byte Length, byte[] Bytes)
        {
            uint ReturnStatus = (uint)RepsErrorType.REPS_ERROR_SERVER_NOT_FOUND;
            if (m_ConnectionEstablished == true)
            {
                mut.WaitOne();

                ReturnStatus = DllFunc_RepsRamWrite(m_EaiHandler, Address, Length, Bytes);

                mut.ReleaseMutex();
            }
            return ReturnStatus;
        }

        // Description: Writes to a range of bytes in RAM.
        // Parameters:
        // - [IN] ci: an connection indentifier that is relevant to the server.
        // - [IN] Timeout: Timeout waiting for response from Corelite.
        // - [IN] Address: Start address in RAM.
        // - [IN] NUmberOfBytes: Number of bytes to set.
        // - [IN] ValueToSet: The value to place in sequence of bytes in RAM.
        // Returns:
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_SUCCESS (0)
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_NO_DATA (1)
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_OUT_OF_MEMORY (4)
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_BROKEN_CONNECTION (5)
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_UNSPECIFIED (19)
        public uint RamSet(UInt16 Address, Byte Length, Byte Value, UInt32 timeout = MAIL_TIMEOUT)
        {
            uint ReturnStatus = (uint)RepsErrorType.REPS_ERROR_SERVER_NOT_FOUND;
            if (m_ConnectionEstablished == true)
            {
                mut.WaitOne();
                ReturnStatus = DllFunc_RepsRamSet(m_EaiHandler, timeout, Address, Length, Value);
                mut.ReleaseMutex();
            }
            return ReturnStatus;
        }

        // Description: Read bytes from ReadMemory.
        // Parameters:
        // - [IN] ci: a connection indentifier that is relevant to the server.
        // - [IN] Timeout: Timeout waiting for TX data primitive.
        // - [IN] MemoryId: Id. of memory.
        // - [IN] Address: Start address in RAM.
        // - [IN] Length: Number of bytes to read.
        // - [IN] Bytes: holder of data returned.
        // Returns:
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_SUCCESS (0)
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_NO_DATA (1)
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_OUT_OF_MEMORY (4)
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_BROKEN_CONNECTION (5)
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_UNSPECIFIED (19)
        public uint ReadMemory(ushort MemoryId, uint Address, Byte Length, ref byte[] Bytes, UInt32 timeout = MAIL_TIMEOUT)
        {
            uint ReturnStatus = (uint)RepsErrorType.REPS_ERROR_SERVER_NOT_FOUND;
            if (m_ConnectionEstablished == true)
            {
                mut.WaitOne();
                ReturnStatus = DllFunc_RepsMemoryRead(m_EaiHandler, timeout, MemoryId, Address, Length, Bytes);
                mut.ReleaseMutex();
            }
            return ReturnStatus;
        }

        // Description: Writes bytes to MemoryWrite.
        // Parameters:
        // - [IN] ci: an connection indentifier that is relevant to the server.
        // - [IN] Timeout: Timeout waiting for TX data primitive.
        // - [IN] MemoryId: Id. of memory.
        // - [IN] Address: Start address in RAM.
        // - [IN] Length: Number of bytes to read.
        // - [IN] Bytes: Holds the data to write.
        // Returns:
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_SUCCESS (0)
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_NO_DATA (1)
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_OUT_OF_MEMORY (4)
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_BROKEN_CONNECTION (5)
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_UNSPECIFIED (19)
        public uint MemoryWrite(ushort MemoryId, uint Address, Byte Length, byte[] Bytes, UInt32 timeout = MAIL_TIMEOUT)
        {
            uint ReturnStatus = (uint)RepsErrorType.REPS_ERROR_SERVER_NOT_FOUND;
            if (m_ConnectionEstablished == true)
            {
                mut.WaitOne();

                ReturnStatus = DllFunc_RepsMemoryWrite(m_EaiHandler, timeout, MemoryId, Address, Length, Bytes);

                mut.ReleaseMutex();
            }
            return ReturnStatus;
        }

        // Description: Writes to a range of bytes in ReadMemory.
        // Parameters:
        // - [IN] ci: an connection indentifier that is relevant to the server.
        // - [IN] Timeout: Timeout waiting for response from Corelite.
        // - [IN] MemoryId: Id. of memory.
        // - [IN] Address: Start address in RAM.
        // - [IN] NUmberOfBytes: Number of bytes to set.
        // - [IN] ValueToSet: The value to place in sequence of bytes in RAM.
        // Returns:
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_SUCCESS (0)
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_NO_DATA (1)
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_OUT_OF_MEMORY (4)
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_BROKEN_CONNECTION (5)
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_UNSPECIFIED (19)
        public uint MemorySet(ushort MemoryId, uint Address, Byte Length, Byte Value, UInt32 timeout = MAIL_TIMEOUT)
        {
            uint ReturnStatus = (uint)RepsErrorType.REPS_ERROR_SERVER_NOT_FOUND;
            if (m_ConnectionEstablished == true)
            {
                mut.WaitOne();
                ReturnStatus = DllFunc_RepsMemorySet(m_EaiHandler, timeout, MemoryId, Address, Length, Value);
                mut.ReleaseMutex();
            }
            return ReturnStatus;
        }

        // Description: This method is used to return the appropriate error string for the hResult passed in 
        //              the parameter. Strings are provided using a message catalogue.
        // Parameters:
        // - [IN] ErrorCode: DLL error code to interpret
        // Returns: Appropriate text for the REPS server dll error code.
        public string GetErrorString(uint ErrorCode)
        {
            string strError = "";
            if (m_ConnectionEstablished == true)
            {
                mut.WaitOne();

                IntPtr CharData = DllFunc_RepsGetErrorString(ErrorCode);

                strError = Marshal.PtrToStringAnsi(CharData);

                mut.ReleaseMutex();
            }
            return strError;
        }

        // Description: Fetches the software build info from the target.
        // Parameters:
        // - [IN] ProgrammerId
        // Returns:
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_SUCCESS: If the method is successful in getting the SW Build i
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_BROKEN_CONNECTION: Error due to broken IPC connection.
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_RESOURCE_CONFLICT: If any other client is connected.
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_OUT_OF_MEMORY: Error due to memory allocation failure.
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_NAME_TOO_LONG: Errordue to release label mismatch.
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_PID_TAKEN: Errordue to program id taken.
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_UNSPECIFIED: Error due to reason not specified.
        // - REPS_ERROR_TypeEnumClient::REPS_ERROR_DLL_NOT_FOUND: Error due to REPS dll not found.
        public uint GetSwBuildInfo(string ProgrammerId)
        {
            uint ReturnValue = (uint)RepsErrorType.REPS_ERROR_SERVER_NOT_FOUND;
            if (m_ConnectionEstablished == true)
            {

                Byte[] ProIdBuff = new Byte[10];

                ProIdBuff[0] = m_prog_id;

                Byte[] VersionInHex = new Byte[256];
                Byte[] VersionInStr = new Byte[4];
                Byte[] LinkDate = new Byte[5];
                Byte[] RelLabelLength = new Byte[1];
                Byte[] ReleaseLabel = new Byte[256];

                mut.WaitOne();

                ReturnValue = DllFunc_RepsGetSwBuildInfo(
                    m_EaiHandler,
                    MAIL_TIMEOUT,
                    ref ProIdBuff,
                    ref VersionInHex,
                    ref VersionInStr,
                    ref LinkDate,
                    ref RelLabelLength,
                    ref ReleaseLabel);

                mut.ReleaseMutex();
            }
            return ReturnValue;
        }
    }
}
