using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace ZentaZo
{
    /// <summary>
    /// The kernel32 file and communications functions through which ValneNia reaches the driver.
    /// </summary>
    public static class FileApi
    {
        #region Enumerations

        /// <summary>
        /// The creation disposition given to CreateFile.
        /// </summary>
        public enum CreationDisposition : uint
        {
            /// <summary>
            /// OPEN_EXISTING: opens the device only if it exists.
            /// </summary>
            OpenExisting = 3,
        }

        /// <summary>
        /// The extended functions of EscapeCommFunction.
        /// </summary>
        public enum ModemControlFunctions : uint
        {
            /// <summary>
            /// SETRTS: sends the RTS signal.
            /// </summary>
            SetRts = 3,

            /// <summary>
            /// CLRRTS: clears the RTS signal.
            /// </summary>
            ClrRts = 4,

            /// <summary>
            /// SETDTR: sends the DTR signal.
            /// </summary>
            SetDtr = 5,

            /// <summary>
            /// CLRDTR: clears the DTR signal.
            /// </summary>
            ClrDtr = 6,
        }

        /// <summary>
        /// The parity scheme of the DCB.
        /// </summary>
        public enum Parity : byte
        {
            /// <summary>
            /// NOPARITY.
            /// </summary>
            None = 0,
        }

        #endregion

        #region Structures

        /// <summary>
        /// Device Control Block, with the layout of the Win32 DCB (28 bytes).
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct Dcb
        {
            private uint m_dcbLength;
            private uint m_baudRate;
            /// <summary>
            /// fBinary:1, fParity:1, fOutxCtsFlow:1, fOutxDsrFlow:1, fDtrControl:2,
            /// fDsrSensitivity:1, fTXContinueOnXoff:1, fOutX:1, fInX:1, fErrorChar:1, fNull:1,
            /// fRtsControl:2, fAbortOnError:1, fDummy2:17.
            /// </summary>
            private uint m_flags;
            private ushort m_reserved;
            private ushort m_xonLim;
            private ushort m_xoffLim;
            private byte m_byteSize;
            private byte m_parity;
            private byte m_stopBits;
            private byte m_xonChar;
            private byte m_xoffChar;
            private byte m_errorChar;
            private byte m_eofChar;
            private byte m_evtChar;
            private ushort m_reserved1;

            private uint GetBits(int shift, int width)
            {
                return (m_flags >> shift) & ((1u << width) - 1);
            }

            private void SetBits(int shift, int width, uint value)
            {
                uint mask = ((1u << width) - 1) << shift;
                m_flags = (m_flags & ~mask) | ((value << shift) & mask);
            }

            /// <summary>
            /// Binary mode; no end-of-file check.
            /// </summary>
            public bool Binary
            {
                get { return GetBits(0, 1) != 0; }
                set { SetBits(0, 1, value ? 1u : 0u); }
            }

            /// <summary>
            /// Parity checking is enabled.
            /// </summary>
            public bool CheckParity
            {
                get { return GetBits(1, 1) != 0; }
                set { SetBits(1, 1, value ? 1u : 0u); }
            }

            /// <summary>
            /// CTS output flow control.
            /// </summary>
            public bool OutXCtsFlow
            {
                get { return GetBits(2, 1) != 0; }
                set { SetBits(2, 1, value ? 1u : 0u); }
            }

            /// <summary>
            /// DSR output flow control.
            /// </summary>
            public bool OutXDsrFlow
            {
                get { return GetBits(3, 1) != 0; }
                set { SetBits(3, 1, value ? 1u : 0u); }
            }

            /// <summary>
            /// DTR flow control type (0 to 2).
            /// </summary>
            public byte DtrControl
            {
                get { return (byte)GetBits(4, 2); }
                set { SetBits(4, 2, value); }
            }

            /// <summary>
            /// DSR sensitivity.
            /// </summary>
            public bool DsrSensitivity
            {
                get { return GetBits(6, 1) != 0; }
                set { SetBits(6, 1, value ? 1u : 0u); }
            }

            /// <summary>
            /// XOFF continues Tx.
            /// </summary>
            public bool TxContinueOnXOff
            {
                get { return GetBits(7, 1) != 0; }
                set { SetBits(7, 1, value ? 1u : 0u); }
            }

            /// <summary>
            /// XON/XOFF output flow control.
            /// </summary>
            public bool OutX
            {
                get { return GetBits(8, 1) != 0; }
                set { SetBits(8, 1, value ? 1u : 0u); }
            }

            /// <summary>
            /// XON/XOFF input flow control.
            /// </summary>
            public bool InX
            {
                get { return GetBits(9, 1) != 0; }
                set { SetBits(9, 1, value ? 1u : 0u); }
            }

            /// <summary>
            /// Bytes with parity errors are replaced by the error character.
            /// </summary>
            public bool ReplaceErrorChar
            {
                get { return GetBits(10, 1) != 0; }
                set { SetBits(10, 1, value ? 1u : 0u); }
            }

            /// <summary>
            /// Null bytes are discarded.
            /// </summary>
            public bool Null
            {
                get { return GetBits(11, 1) != 0; }
                set { SetBits(11, 1, value ? 1u : 0u); }
            }

            /// <summary>
            /// RTS flow control (0 to 3).
            /// </summary>
            public ushort RtsControl
            {
                get { return (ushort)GetBits(12, 2); }
                set { SetBits(12, 2, value); }
            }

            /// <summary>
            /// Reads and writes are aborted on an error.
            /// </summary>
            public bool AbortOnError
            {
                get { return GetBits(14, 1) != 0; }
                set { SetBits(14, 1, value ? 1u : 0u); }
            }

            /// <summary>
            /// Baud rate.
            /// </summary>
            public uint BaudRate
            {
                get { return m_baudRate; }
                set { m_baudRate = value; }
            }

            /// <summary>
            /// Number of bits per byte.
            /// </summary>
            public byte ByteSize
            {
                get { return m_byteSize; }
                set { m_byteSize = value; }
            }

            /// <summary>
            /// Parity scheme.
            /// </summary>
            public byte Parity
            {
                get { return m_parity; }
                set { m_parity = value; }
            }
        }

        /// <summary>
        /// Time-out parameters, with the layout of the Win32 COMMTIMEOUTS.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct CommTimeouts
        {
            /// <summary>
            /// Maximum time between two bytes, in milliseconds.
            /// </summary>
            public uint ReadIntervalTimeout;

            /// <summary>
            /// Multiplier per byte of a read's total time-out, in milliseconds.
            /// </summary>
            public uint ReadTotalTimeoutMultiplier;

            /// <summary>
            /// Constant added to a read's total time-out, in milliseconds.
            /// </summary>
            public uint ReadTotalTimeoutConstant;

            /// <summary>
            /// Multiplier per byte of a write's total time-out, in milliseconds.
            /// </summary>
            public uint WriteTotalTimeoutMultiplier;

            /// <summary>
            /// Constant added to a write's total time-out, in milliseconds.
            /// </summary>
            public uint WriteTotalTimeoutConstant;
        }

        #endregion

        #region Functions

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern SafeFileHandle CreateFile(string fileName, uint desiredAccess, uint shareMode,
            IntPtr securityAttributes, uint creationDisposition, uint flagsAndAttributes, IntPtr templateFile);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool ReadFile(SafeFileHandle file, byte[] buffer, uint numberOfBytesToRead,
            out uint numberOfBytesRead, IntPtr overlapped);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool WriteFile(SafeFileHandle file, byte[] buffer, uint numberOfBytesToWrite,
            out uint numberOfBytesWritten, IntPtr overlapped);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool DeviceIoControl(SafeFileHandle device, uint ioControlCode,
            ref ValneNia.ComConfigV4 inBuffer, int inBufferSize, ref ValneNia.ComConfigV4 outBuffer, int outBufferSize,
            ref int bytesReturned, IntPtr overlapped);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool DeviceIoControl(SafeFileHandle device, uint ioControlCode,
            ref ValneNia.HardwareConfigurationV4 inBuffer, int inBufferSize, ref ValneNia.HardwareConfigurationV4 outBuffer, int outBufferSize,
            ref int bytesReturned, IntPtr overlapped);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool GetCommState(SafeFileHandle file, ref Dcb dcb);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool SetCommState(SafeFileHandle file, ref Dcb dcb);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool GetCommTimeouts(SafeFileHandle file, ref CommTimeouts commTimeouts);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool SetCommTimeouts(SafeFileHandle file, ref CommTimeouts commTimeouts);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool EscapeCommFunction(SafeFileHandle file, ModemControlFunctions function);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool GetCommModemStatus(SafeFileHandle file, out uint modemStatus);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern int GetLastError();

        #endregion
    }
}
