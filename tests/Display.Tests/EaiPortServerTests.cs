/*
 * Tests EaiPortServer against the server its Connect reaches. xUnit builds a new instance for each
 * test, so every test gets a client connected in the constructor and stopped and disconnected in
 * Dispose. The tests cover transport-layer settings read back after being set, packets exchanged
 * while the handset is reachable and after the link is disabled, target memory, strings that come
 * from the server, and the guard on every data call while the client is not connected.
 */
using System;
using System.Linq;
using EaiPortDll;
using Xunit;

namespace Display.Tests
{
    public class EaiPortServerTests : IDisposable
    {
        /// <summary>
        /// The enum values are cast to uint because the client methods return uint codes, so
        /// Assert.Equal compares values of the same type.
        /// </summary>
        const uint SUCCESS = (uint)EaiPortServer.RepsErrorType.REPS_ERROR_SUCCESS;
        const uint SERVER_NOT_FOUND = (uint)EaiPortServer.RepsErrorType.REPS_ERROR_SERVER_NOT_FOUND;
        const uint SERVER_TIMEOUT = (uint)EaiPortServer.RepsErrorType.REPS_ERROR_SERVER_TIMEOUT;
        const uint UNSPECIFIED = (uint)EaiPortServer.RepsErrorType.REPS_ERROR_UNSPECIFIED;

        readonly EaiPortServer eai = new EaiPortServer();
        /// <summary>
        /// Passed by ref to Connect, so later asserts use whatever value Connect leaves here.
        /// </summary>
        byte programId = 7;

        public EaiPortServerTests()
        {
            // An assert in the constructor fails every test in the class when no server can be
            // reached.
            Assert.Equal(SUCCESS, eai.Connect("EaiPortServerTests", ref programId));
        }

        public void Dispose()
        {
            eai.StopServerAndDisconnect();
        }

        [Fact]
        public void TransportLayerReadsBackWhatWasSet()
        {
            // These three setters are not checked on their own; their values take effect through
            // the SetTransportLayer2 call that follows and are checked when read back.
            eai.SetComPort(4);
            eai.SetBaudRate(57600);
            eai.SetRtsLvl(EaiPortServer.RepsRtsLevelEnum.RTS_LEVEL_MANUAL_HIGH);
            Assert.Equal(SUCCESS, eai.SetTransportLayer2((uint)EaiPortServer.RepsTlIdEnum.TLTYPE_USBHID));

            var parameters = new EaiPortServer.RepsTlParametersType();
            uint type = 0;
            Assert.Equal(SUCCESS, eai.GetTransportLayer(ref parameters, ref type));
            Assert.Equal((uint)EaiPortServer.RepsTlIdEnum.TLTYPE_USBHID, type);
            // Port, baud rate and PortCfg still hold the UART settings even though the layer
            // chosen is USB HID.
            Assert.Equal(4u, parameters.UartCfg.Port);
            Assert.Equal(57600u, parameters.UartCfg.BaudRate);
            Assert.Equal(0x40u, parameters.UartCfg.PortCfg);
            Assert.Equal(programId, parameters.ClientPid);

            // For UART the low PortCfg byte is OR-ed in after bits 4 and 7 are cleared.
            parameters.UartCfg.PortCfg = 0x01;
            Assert.Equal(SUCCESS, eai.SetTransportLayer(parameters, (uint)EaiPortServer.RepsTlIdEnum.TLTYPE_UART));
            Assert.Equal(SUCCESS, eai.GetTransportLayer(ref parameters, ref type));
            Assert.Equal((uint)EaiPortServer.RepsTlIdEnum.TLTYPE_UART, type);
            // Worked example: 0x40 keeps bit 6 because only bits 4 and 7 are cleared, and OR-ing
            // in 0x01 gives 0x41.
            Assert.Equal(0x41u, parameters.UartCfg.PortCfg);
            Assert.Equal(programId, parameters.ClientPid);
        }

        [Fact]
        public void PacketsReachTheHandsetWhileItIsReachable()
        {
            // Bytes 2 and 3 of the reply, read little-endian, must equal the expected value: here
            // 0x00 and 0xFF give 0xFF00, and the server echoes the packet back.
            byte[] ping = { programId, 0x00, 0x00, 0xFF };
            byte[] reply = new byte[1024];
            int size;
            Assert.Equal(SUCCESS, eai.SendPacketQuery(200, ping, 4, 0xFF00, reply, out size));
            // Take(size) compares only the bytes received, not the whole 1024-byte buffer.
            Assert.Equal(ping, reply.Take(size));

            // A read start request: its confirmation is queued until it is fetched.
            Assert.Equal(SUCCESS, eai.SendPacket(new byte[] { programId, 0x45, 0x25, 0x92 }, 4));
            Assert.Equal(SUCCESS, eai.GetPacket(out size, reply));
            Assert.Equal(13, size);
            // The request's bytes 0x25 and 0x92 form 0x9225, and the confirmation carries the next
            // value, 0x9226.
            Assert.Equal(0x9226, BitConverter.ToUInt16(reply, 2));
            // A second fetch finds the queue empty, which shows that one request queues exactly
            // one confirmation.
            Assert.Equal((uint)EaiPortServer.RepsErrorType.REPS_ERROR_NO_DATA, eai.GetPacket(out size, reply));

            // The same ping as hex text; for example, program id 7 gives "070000FF".
            string text = programId.ToString("X2") + "0000FF";
            Assert.Equal(text, eai.StrSendPacketQuery(200, text, 0xFF00, 64));
            // With a limit of 6, only 5 characters come back, for example "07000", so the limit
            // counts one place beyond the text.
            Assert.Equal(text.Substring(0, 5), eai.StrSendPacketQuery(200, text, 0xFF00, 6));

            Assert.Equal(SUCCESS, eai.TestTargetConnection(100));
            Assert.Equal(SUCCESS, eai.SetTransportLayer2((uint)EaiPortServer.RepsTlIdEnum.TLTYPE_DISABLED));
            // After the layer is disabled, both calls time out instead of reporting
            // SERVER_NOT_FOUND, because the client is still connected to the server.
            Assert.Equal(SERVER_TIMEOUT, eai.TestTargetConnection(100));
            Assert.Equal(SERVER_TIMEOUT, eai.SendPacketQuery(200, ping, 4, 0xFF00, reply, out size));
        }

        [Fact]
        public void TargetMemoryReadsBackWhatWasWrittenOrSet()
        {
            byte[] data = { 1, 2, 3, 4 };
            byte[] read = new byte[4];
            Assert.Equal(SUCCESS, eai.RamWrite(0x100, 4, data));
            Assert.Equal(SUCCESS, eai.ReadRam(0x100, 4, ref read));
            Assert.Equal(data, read);
            // RamSet fills 0x102 and 0x103, so the four bytes from 0x100 read 1, 2, 0xAA, 0xAA;
            // ReadMemory with the RAM id sees the same memory as ReadRam.
            Assert.Equal(SUCCESS, eai.RamSet(0x102, 2, 0xAA));
            Assert.Equal(SUCCESS, eai.ReadMemory((ushort)EaiPortServer.EapMemoryIdEnum.RAM_EAP_MEMORY_ID, 0x100, 4, ref read));
            Assert.Equal(new byte[] { 1, 2, 0xAA, 0xAA }, read);

            Assert.Equal(SUCCESS, eai.WriteNvs(0x10, 4, data));
            Assert.Equal(SUCCESS, eai.ReadMemory((ushort)EaiPortServer.EapMemoryIdEnum.NVS_EAP_MEMORY_ID, 0x10, 4, ref read));
            Assert.Equal(data, read);
            // The two bytes at 0x12 and 0x13 are overwritten, giving 1, 2, 9, 9 from 0x10; the
            // generic calls with the NVS id share memory with the NVS calls.
            Assert.Equal(SUCCESS, eai.MemoryWrite((ushort)EaiPortServer.EapMemoryIdEnum.NVS_EAP_MEMORY_ID, 0x12, 2, new byte[] { 9, 9 }));
            Assert.Equal(SUCCESS, eai.ReadNvs(0x10, 4, ref read));
            Assert.Equal(new byte[] { 1, 2, 9, 9 }, read);

            ushort dsp = (ushort)EaiPortServer.EapMemoryIdEnum.DSP_EAP_MEMORY_ID;
            // Fills the last four addresses, 0xFFFC through 0xFFFF.
            Assert.Equal(SUCCESS, eai.MemorySet(dsp, 0xFFFC, 4, 0x55));
            Assert.Equal(SUCCESS, eai.ReadMemory(dsp, 0xFFFC, 4, ref read));
            Assert.Equal(new byte[] { 0x55, 0x55, 0x55, 0x55 }, read);

            // A read from 0xFFFE of 4 bytes would run past 0xFFFF, so it fails; memory id 6 is
            // rejected in the same way.
            Assert.Equal(UNSPECIFIED, eai.ReadMemory(dsp, 0xFFFE, 4, ref read));
            Assert.Equal(UNSPECIFIED, eai.ReadMemory(6, 0, 4, ref read));
        }

        [Fact]
        public void ErrorStringAndBuildInfoComeFromTheServer()
        {
            Assert.Equal("Error due to server timeout", eai.GetErrorString(SERVER_TIMEOUT));
            // A code the server does not know, such as 21, gives "Unknown error".
            Assert.Equal("Unknown error", eai.GetErrorString(21));
            Assert.Equal(SUCCESS, eai.GetSwBuildInfo("1"));

            // A client that connects to the running server asks with its own program id too.
            var second = new EaiPortServer();
            byte secondId = 8;
            Assert.Equal(SUCCESS, second.Connect("EaiPortServerTests", ref secondId));
            Assert.Equal(SUCCESS, second.GetSwBuildInfo("1"));
        }

        /// <summary>
        /// Shared by every not-connected case: each call that returns a code must give
        /// SERVER_NOT_FOUND, and the two calls that return text must give an empty string.
        /// </summary>
        static void AssertGuarded(EaiPortServer server)
        {
            byte[] bytes = new byte[16];
            int size;
            Assert.False(server.Connected());
            Assert.Equal(SERVER_NOT_FOUND, server.SendPacketQuery(200, bytes, 4, 0xFF00, bytes, out size));
            Assert.Equal(SERVER_NOT_FOUND, server.SendPacket(bytes, 4));
            Assert.Equal(SERVER_NOT_FOUND, server.GetPacket(out size, bytes));
            Assert.Equal(SERVER_NOT_FOUND, server.TestTargetConnection(100));
            Assert.Equal(SERVER_NOT_FOUND, server.ReadRam(0, 4, ref bytes));
            Assert.Equal(SERVER_NOT_FOUND, server.RamWrite(0, 4, bytes));
            Assert.Equal(SERVER_NOT_FOUND, server.RamSet(0, 4, 1));
            Assert.Equal(SERVER_NOT_FOUND, server.ReadNvs(0, 4, ref bytes));
            Assert.Equal(SERVER_NOT_FOUND, server.WriteNvs(0, 4, bytes));
            Assert.Equal(SERVER_NOT_FOUND, server.ReadMemory(0, 0, 4, ref bytes));
            Assert.Equal(SERVER_NOT_FOUND, server.MemoryWrite(0, 0, 4, bytes));
            Assert.Equal(SERVER_NOT_FOUND, server.MemorySet(0, 0, 4, 1));
            Assert.Equal(SERVER_NOT_FOUND, server.GetSwBuildInfo("1"));
            Assert.Equal("", server.StrSendPacketQuery(200, "010000FF", 0xFF00, 64));
            Assert.Equal("", server.GetErrorString(SERVER_TIMEOUT));
        }

        [Fact]
        public void DataCallsAreGuardedWhileNotConnected()
        {
            // Covers three kinds of not-connected client in turn: one that never connected, one
            // after Disconnect, and one after each kind of stop.
            AssertGuarded(new EaiPortServer());
            eai.Disconnect();
            AssertGuarded(eai);
            foreach (Func<uint> stop in new Func<uint>[] { eai.StopServer, eai.StopServerAndDisconnect })
            {
                // Reconnects before each stop, so each stop is checked from a connected state.
                Assert.Equal(SUCCESS, eai.Connect("EaiPortServerTests", ref programId));
                Assert.Equal(SUCCESS, stop());
                AssertGuarded(eai);
            }
        }
    }
}
