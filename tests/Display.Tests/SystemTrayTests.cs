/*
 * Reads the buttons of the system tray toolbar through EaiPortServer and expects exactly three
 * buttons, with ids 101 to 103. The button and window fields are passed by ref as output targets
 * and reused by each call.
 */
using System;
using System.Collections.Generic;
using EaiPortDll;
using Xunit;

namespace Display.Tests
{
    public class SystemTrayTests
    {
        readonly EaiPortServer eai = new EaiPortServer();
        EaiPortServer.TBBUTTON button = new EaiPortServer.TBBUTTON();
        IntPtr window = IntPtr.Zero;

        [Fact]
        public void GetTBButtonReadsEachButtonOfTheTrayToolbar()
        {
            IntPtr toolbar = eai.GetSystemTrayHandle();
            Assert.NotEqual(IntPtr.Zero, toolbar);

            var read = new List<string>();
            string text = "unread";
            // The loop stops at the first false result, so the list holds one entry for each
            // button read.
            for (int i = 0; eai.GetTBButton(toolbar, i, ref button, ref text, ref window); i++)
            {
                read.Add(button.idCommand + ":" + text);
            }
            Assert.Equal(new[] { "101:EAI port server", "102:", "103:Volume" }, read);
        }

        [Fact]
        public void GetTBButton1LeavesTheTextOfAnEmptyButton()
        {
            IntPtr toolbar = eai.GetSystemTrayHandle();
            string text = "unread";

            Assert.True(eai.GetTBButton1(toolbar, 1, ref button, ref text, ref window));
            Assert.Equal(102, button.idCommand);
            // For the button with empty text, GetTBButton1 leaves the caller's text unchanged,
            // whereas GetTBButton gives an empty string.
            Assert.Equal("unread", text);
        }
    }
}
