/*
 * Declares the kernel32 entry points needed to load a library and look up a function in it, and to
 * open another process, commit memory in it, copy memory out of it, release that memory and close
 * the handle.
 */
using System;
using System.Runtime.InteropServices;

namespace EaiPortDll
{
    // Description: The kernel32.dll calls used by EaiPortServer: loading the port server's client dll
    // and reading memory of the process that owns the system tray toolbar.
    internal static class Kernel32
    {
        /// <summary>
        /// Each enum has exactly one member, the flag these calls are given; passing any other flag
        /// needs a new member or a cast.
        /// </summary>
        public enum ProcessAccessFlags : uint
        {
            All = 0x001F0FFF
        }

        public enum AllocationType : uint
        {
            Commit = 0x1000
        }

        public enum MemoryProtection : uint
        {
            ExecuteReadWrite = 0x40
        }

        public enum FreeType : uint
        {
            Release = 0x8000
        }

        [DllImport("kernel32.dll")]
        public static extern IntPtr LoadLibrary(string lpFileName);

        [DllImport("kernel32.dll")]
        public static extern IntPtr GetProcAddress(IntPtr hModule, string lpProcName);

        [DllImport("kernel32.dll")]
        public static extern IntPtr OpenProcess(ProcessAccessFlags dwDesiredAccess, bool bInheritHandle, int dwProcessId);

        [DllImport("kernel32.dll")]
        public static extern IntPtr VirtualAllocEx(IntPtr hProcess, IntPtr lpAddress, uint dwSize,
            AllocationType flAllocationType, MemoryProtection flProtect);

        /// <summary>
        /// lpBuffer is a raw pointer, so the caller must pass unmanaged or pinned memory of at
        /// least dwSize bytes; the count actually copied comes back in lpNumberOfBytesRead.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern bool ReadProcessMemory(IntPtr hProcess, IntPtr lpBaseAddress, IntPtr lpBuffer,
            int dwSize, out int lpNumberOfBytesRead);

        [DllImport("kernel32.dll")]
        public static extern bool VirtualFreeEx(IntPtr hProcess, IntPtr lpAddress, int dwSize, FreeType dwFreeType);

        /// <summary>
        /// Releases a handle from OpenProcess; each successful OpenProcess needs exactly one
        /// matching call.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern bool CloseHandle(IntPtr hObject);
    }
}
