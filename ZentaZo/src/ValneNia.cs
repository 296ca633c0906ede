using System;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32.SafeHandles;
using System.Xml.Serialization;
using System.IO;
using System.Collections;
using System.Management;

namespace ZentaZo
{
    /// <summary>
    /// Serial Port Device Class
    /// </summary>
    public class ValneNia
    {
        #region Constants

        /// <summary>
        /// FILE_DEVICE_SERIAL_PORT, from winioctl.h
        /// </summary>
        public const uint FileDeviceSerialPort = 0x0000001B;

        /// <summary>
        /// The version of the SsiComConfig... structure that the driver supports.
        /// </summary>
        public const uint ComConfigVersionV4 = 0x00000004;

        /// <summary>
        /// The version of the communication configuration structure in use.
        /// </summary>
        public const uint ComConfigVersion = 0x00000004;

        /// <summary>
        /// The device class name used to build port names such as ZentaZo0.
        /// </summary>
        public const string DeviceClass = "ZentaZo";

        /// <summary>
        /// The prefix used to build the file address of the device.
        /// </summary>
        internal const string AddressPrefix = "\\\\.\\";

        /// <summary>
        /// The port number opened by default.
        /// </summary>
        internal const int DefaultPortNumber = 0;

        #endregion

        #region Private Variables

        /// <summary>
        /// Device Control Block - See the file FileApi.cs for more information.
        /// </summary>
        private FileApi.Dcb m_dcb;

        /// <summary>
        /// Timeout structure - See the file FileApi.cs for more information.
        /// </summary>
        private FileApi.CommTimeouts m_cto;

        /// <summary>
        /// Communication configuration structure.
        /// </summary>
        private ComConfigV4 m_commCfg;

        /// <summary>
        /// Harware configuration structure.
        /// </summary>
        private HardwareConfigurationV4 m_hwCfg;

        private DeviceInformation m_deviceInfo;

        /// <summary>
        /// The device sub-type or model/family of the device
        /// </summary>
        private readonly DeviceSubtype m_deviceSubType;

        /// <summary>
        /// The version of the SSIComConfigV*** structure that the device driver supports
        /// </summary>
        private readonly uint m_commConfigVersion;

        /// <summary>
        /// The oscillator frequency per device.
        /// </summary>
        private readonly uint m_defaultOscillatorFrequency;

        /// <summary>
        /// Flag that indicates if the device is a virtual device.
        /// </summary>
        private readonly bool m_isVirtualDevice;

        #endregion

        #region Public Structures
        /// <summary>
        /// Return a empty device information structure
        /// </summary>
        public struct DeviceInformation
        {
            /// <summary>
            /// Port name such as ZentaZo0
            /// <para>This is also used for the serial port name such as COM1</para>
            /// </summary>
            public string PortName { get; set; }

            /// <summary>
            /// Model name of the ZentaZo device.
            /// </summary>
            public string Description { get; set; }

            /// <summary>
            /// Full description from the registry
            /// </summary>
            public string FullDescription { get; set; }
        
            /// <summary>
            /// This method returns the port name instead of the object type.
            /// </summary>
            /// <returns>A string containing the port name of the object.</returns>
            public override string ToString()
            {
                return string.Format("{0} ({1})", PortName, Description);
            }        
        }

        /// <summary>
        /// File handle Ioctls
        /// </summary>
        public struct Ioctls
        {
            /// <summary>
            /// Defines one of the special ZentaZo device types.  This must be used by default or the driver will not operate correctly.
            /// </summary>
            public const uint FileDeviceSsismv4 = 0x9C41;

            #region Ioctl Functions

            /// <summary>
            /// Gets SSI_VERSION_INFO.
            /// </summary>
            public static uint GetVersionInfo
            {
                get { return SsiCtlCode(0x001, (uint)Method.Buffered, (uint)FileAccess.AnyAccess); }
            }

            /// <summary>
            /// Sets SSI_COMPATIBLE_VERSION
            /// </summary>
            public static uint SetVersionCompatibility
            {
                get { return SsiCtlCode(0x002, (uint)Method.Buffered, (uint)FileAccess.WriteAccess); }
            }

            /// <summary>
            /// Gets SSI_HW_CFG
            /// </summary>
            public static uint GetHwCfg
            {
                get { return SsiCtlCode(0x003, (uint)Method.Buffered, (uint)FileAccess.AnyAccess); }
            }

            /// <summary>
            /// Sets the electrical interface type as one of ssiElectrical<i>x</i>.
            /// </summary>
            public static uint SetElectrical
            {
                get { return SsiCtlCode(0x004, (uint)Method.Buffered, (uint)FileAccess.WriteAccess); }
            }

            /// <summary>
            /// Gets SSI_HW_SD
            /// </summary>
            public static uint GetHwSd
            {
                get { return SsiCtlCode(0x005, (uint)Method.Buffered, (uint)FileAccess.AnyAccess); }
            }

            /// <summary>
            /// Gets SSI_COMM_CONFIG_V2.
            /// </summary>
            public static uint GetComConfigV2
            {
                get { return SsiCtlCode(0x006, (uint)Method.Buffered, (uint)FileAccess.AnyAccess); }
            }

            /// <summary>
            /// Sets SSI_COMM_CONFIG_V3.
            /// </summary>
            public static uint SetComConfig
            {
                get { return SsiCtlCode(0x007, (uint)Method.Buffered, (uint)FileAccess.WriteAccess); }
            }

            /// <summary>
            /// Puts the driver into local loopback mode.
            /// </summary>
            public static uint SetLocalLoopback
            {
                get { return SsiCtlCode(0x00A, (uint)Method.Buffered, (uint)FileAccess.WriteAccess); }
            }

            /// <summary>
            /// Turns off local loopback mode.
            /// </summary>
            public static uint ClearLocalLoopback
            {
                get { return SsiCtlCode(0x00B, (uint)Method.Buffered, (uint)FileAccess.WriteAccess); }
            }

            /// <summary>
            /// Puts the driver into remote loopback mode, if supported by the adapter.
            /// </summary>
            public static uint SetRemoteLoopback
            {
                get { return SsiCtlCode(0x00C, (uint)Method.Buffered, (uint)FileAccess.WriteAccess); }
            }

            /// <summary>
            /// Turns off remote loopback mode.
            /// </summary>
            public static uint ClearRemoteLoopback
            {
                get { return SsiCtlCode(0x00D, (uint)Method.Buffered, (uint)FileAccess.WriteAccess); }
            }

            /// <summary>
            /// Queries for the current state of both the local and remote loopback settings.
            /// </summary>
            /// <remarks>
            /// Does not error if the device doesn't support either loopback method.  Instead, it just sets the value to False for those the device does not support.
            /// </remarks>
            public static uint GetLocalLoopbackRemoteLoopback
            {
                get { return SsiCtlCode(0x00E, (uint)Method.Buffered, (uint)FileAccess.AnyAccess); }
            }

            /// <summary>
            /// Saves the current settings as the device default.
            /// </summary>
            public static uint SaveComConfig
            {
                get { return SsiCtlCode(0x00F, (uint)Method.Buffered, (uint)FileAccess.WriteAccess); }
            }

            /// <summary>
            /// Gets SSI_BUFFER_COUNT.
            /// </summary>
            public static uint GetBufferCount
            {
                get { return SsiCtlCode(0x010, (uint)Method.Buffered, (uint)FileAccess.AnyAccess); }
            }

            /// <summary>
            /// Gets SSI_IO_STATISTICS.
            /// </summary>
            public static uint GetIOStatistics
            {
                get { return SsiCtlCode(0x011, (uint)Method.Buffered, (uint)FileAccess.AnyAccess); }
            }

            /// <summary>
            /// Resets SSI_IO_STATISTICS.
            /// </summary>
            public static uint ResetIOStatistics
            {
                get { return SsiCtlCode(0x012, (uint)Method.Buffered, (uint)FileAccess.AnyAccess); }
            }

            /// <summary>
            /// Gets SSI_QUEUE_CONFIG.
            /// </summary>
            public static uint GetRxBuffConfig
            {
                get { return SsiCtlCode(0x013, (uint)Method.Buffered, (uint)FileAccess.AnyAccess); }
            }

            /// <summary>
            /// Forces the board into Hunt mode.  Only valid for certain protocols.
            /// </summary>
            public static uint Hunt
            {
                get { return SsiCtlCode(0x014, (uint)Method.Buffered, (uint)FileAccess.WriteAccess); }
            }

            /// <summary>
            /// Gets the current protocol configuration in the last SSI_COMM_CONFIG structure that the current version of the driver supports.
            /// </summary>
            public static uint GetComConfig
            {
                get { return SsiCtlCode(0x015, (uint)Method.Buffered, (uint)FileAccess.AnyAccess); }
            }

            /// <summary>
            /// The method used to modify the Idle Mode register are unique and can only be accessed by this IOCTL value.
            /// </summary>
            public static uint ModifyComIdleMode
            {
                get { return SsiCtlCode(0x016, (uint)Method.Buffered, (uint)FileAccess.WriteAccess); }
            }

            /// <summary>
            /// The method used to modify the Character Sync Control register are unique and can only be accessed by this IOCTL value.
            /// </summary>
            public static uint ModifyComCharacterSyncControl
            {
                get { return SsiCtlCode(0x017, (uint)Method.Buffered, (uint)FileAccess.WriteAccess); }
            }

            /// <summary>
            /// Gets the data from the beginning of the receive queue without affecting the queue data, status or triggers.
            /// </summary>
            public static uint Peek
            {
                get { return SsiCtlCode(0x018, (uint)Method.Buffered, (uint)FileAccess.WriteAccess); }
            }

            /// <summary>
            /// Obtains the [-#uchClockMultiplier].  The SSI_BAUD_TIMERS structure provides the effective baud rate that the channel timer must operate to generate the baud rate requested.  The [-#uchClockMultiplier] value must be used in conjunction with the oscillator frequency to obtain an effective bit rate.<BR/><BR/>
            /// The desired transmitter or receiver bit rate (an effective bit rate in asynchronous mode) is equal to [-#uchClockMultiplier] multiplied by the oscillator frequency divided by [-#usBaudConstant].
            /// </summary>
            public static uint GetBaudTimers
            {
                get { return SsiCtlCode(0x019, (uint)Method.Buffered, (uint)FileAccess.AnyAccess); }
            }

            /// <summary>
            /// Changes the receive trigger fields without changing any other fields.
            /// </summary>
            public static uint ModifyReceiveTrigger
            {
                get { return SsiCtlCode(0x01A, (uint)Method.Buffered, (uint)FileAccess.WriteAccess); }
            }

            /// <summary>
            /// Changes the TXTRIG fields in XCR without changing any other fields in XCR.
            /// </summary>
            public static uint ModifyTransmitTrigger
            {
                get { return SsiCtlCode(0x01B, (uint)Method.Buffered, (uint)FileAccess.WriteAccess); }
            }

            /// <summary>
            /// Get the state of the DTR and RTS control lines
            /// </summary>
            public static uint GetDtrRts
            {
                // This one uses the standard serial-port device type rather than the adapter's
                // own: (0x1B << 16) | (0x1E << 2) = 0x001B0078.
                get { return CtlCode(FileDeviceSerialPort, 0x001E, (uint)Method.Buffered, (uint)FileAccess.AnyAccess); }
            }
            #endregion

            // See the MSDN entry for CTL_CODE for a description of these parameters.

            /// <summary>
            /// Helper method that gets an IOCTL control code.
            /// </summary>
            /// <param name="deviceType">An unsigned 32-bit value that contains the device type for the device. This value must match the DeviceType member of the device object that the driver is to manage. By convention, the user-defined portion of any device type value should begin with 0x8000.</param>
            /// <param name="function">An unsigned 32-bit value that is the function code for the operation. Values of less than 0x800 are reserved for Microsoft. All file system, file system filter, and driver developers should assume that all of Microsoft's function codes will change in future releases. Therefore, driver developers who write file system filters should construct their own function codes at a higher base number than 0x800. For non-file-system related driver accesses, the IRQL must not be greater than DISPATCH_LEVEL. For network-related device IOCTLs (FSCTLs), the IRQL must not be greater than APC_LEVEL.</param>
            /// <param name="method">The method codes define how the I/OManager will pass the buffer to the kernel device driver.
            /// </param>
            /// <param name="access">A bitmask that indicates the access to the object. The following values are defined: FILE_ANY_ACCESS indicates whether a device can be opened for read or write access. FILE_READ_ACCESS indicates whether a device can be opened for read access. FILE_WRITE_ACCESS indicates whether a device can be opened for write access. You can use bitwise operations to choose from any of the combinations of values above.  </param>
            /// <returns>The control code built from the device type, access, function and method.</returns>
            private static uint CtlCode(uint deviceType, uint function, uint method, uint access)
            {
                // Packs the four parts as DeviceType(31..16), Access(15..14), Function(13..2),
                // Method(1..0). For GetVersionInfo: (0x9C41 << 16) | (0 << 14) | (0x801 << 2) | 0
                // = 0x9C412004. For SetComConfig the write access adds 2 << 14 = 0x8000, giving
                // 0x9C41A01C.
                return (deviceType << 16) | (access << 14) | (function << 2) | method;
            }

            /// <summary>
            /// Helper method that create an Ioctl control code.
            /// </summary>
            /// <param name="code">The code to process</param>
            /// <param name="method">The method identifier</param>
            /// <param name="access">Access Mask</param>
            /// <returns>A control code with 0x800 added to the seed.</returns>
            private static uint SsiCtlCode(uint code, uint method, uint access)
            {
                // The driver's function numbers start at 0x800, above the range reserved for the
                // system, so each seed is an offset from it. Seed 0x015 becomes function 0x815.
                // The device type must stay FileDeviceSsismv4 or the driver will not recognise the
                // code.
                return CtlCode(FileDeviceSsismv4, 0x800 + code, method, access);
            }
        }

        /// <summary>
        /// Provides definitions for valid values of electrical interface
        /// </summary>
        public enum Electrical : int
        {
            /// <summary>
            /// Unspecified
            /// </summary>
            Unspecified=0,
            /// <summary>
            /// None.
            /// </summary>
            HighZ = 1,
            /// <summary>
            /// RS.232.
            /// </summary>
            RS232 = 2,
            /// <summary>
            /// RS.485 with timing on TD
            /// </summary>
            RS485T = 3,
            /// <summary>
            /// RS.485.
            /// </summary>
            RS485,
            /// <summary>
            /// GO-BIT-SW loop.
            /// </summary>
            Loop,
            /// <summary>
            /// differential clocks/sync
            /// </summary>
            LoopDiff,
            /// <summary>
            /// EIA-530.
            /// </summary>
            EIA530,
            /// <summary>
            /// EIA-530A.
            /// </summary>
            EIA530A,
            /// <summary>
            /// V.35.
            /// </summary>
            V35
        }

        /// <summary>
        /// Framing types
        /// </summary>
        public enum Framing : int
        {
            /// <summary>
            /// Unspecified = 0,
            /// </summary>
            Unspecified = 0,

            /// <summary>
            /// Sets the ESCC/DSCC driver into asynchronous mode.
            /// </summary>
            Async = 1,

            /// <summary>
            /// Character enabled (mono-, bi- or extended-synchronous) framing as selected by the relevant CMDR[SYC] and CCR0[MCE] bit combinations.
            /// </summary>
            CharacterSync = 2,

            /// <summary>
            /// External synchronous mode.
            /// </summary>
            ExternalSync = 3,

            /// <summary>
            /// Driver will use SDLC mode.  SSI_COMM_CONFIG_V3 now includes a field for selecting the SDLC mode either "Normal" or "Abort".  The "Normal" selection is used as the configuration option for the SDLCMD1,2 and MD1,2 bits.
            /// </summary>
            Sdlc = 4,

            /// <summary>
            /// Raw Async
            /// </summary>
            Raw = 5,

            /// <summary>
            /// CharacterSyncISO1745
            /// </summary>
            CharacterSyncISO1745 = 6,

            /// <summary>
            /// BSC / CharacterSyncISO2111
            /// </summary>
            CharacterSyncISO2111 = 7,

            /// <summary>
            /// CharacterSyncNAH
            /// </summary>
            CharacterSyncNAH = 8,
        }

        /// <summary>
        /// Method used to open the device.
        /// </summary>
        [Flags]
        public enum FileAccess : int
        {
            /// <summary>
            /// Shares Any Access.
            /// </summary>
            AnyAccess = 0,

            /// <summary>
            /// Shares Special Access.
            /// </summary>
            SpecialAccess = 0,

            /// <summary>
            /// Read Access to the device
            /// </summary>
            ReadAccess = 1,

            /// <summary>
            /// Write Access to the device
            /// </summary>
            WriteAccess = 2,
            
            /// <summary>
            /// Read/Write Access to the device
            /// </summary>
            ReadWriteAccess = (ReadAccess | WriteAccess),
        }

        /// <summary>
        /// Method codes that define how the I/O manager passes buffers to the driver.
        /// </summary>
        public enum Method : int
        {
            /// <summary>
            /// METHOD_BUFFERED
            /// </summary>
            Buffered = 0,

            /// <summary>
            /// METHOD_IN_DIRECT
            /// </summary>
            InDirect = 1,

            /// <summary>
            /// METHOD_OUT_DIRECT
            /// </summary>
            OutDirect = 2,

            /// <summary>
            /// METHOD_NEITHER
            /// </summary>
            Neither = 3,
        }

        /// <summary>
        /// Clock encoding modes.
        /// </summary>
        public enum ClockEncodingMethod : int
        {
            /// <summary>
            /// Unspecified = 0,
            /// </summary>
            Unspecified=0,
            #region Clock Method Options
            /// <summary>
            /// Clock Encoding Disabled
            /// </summary>
            /// <remarks>
            /// During character synchronized protocol modes clock encoding is disabled.
            /// </remarks>
            None = 1,

            /// <summary>
            /// Nrz
            /// </summary>
            Nrz = 2,

            /// <summary>
            /// Nrzi
            /// </summary>
            Nrzi = 3,

            /// <summary>
            /// Fm zero
            /// </summary>
            Fm0 = 4,

            /// <summary>
            /// Bi Phase Space, Fm zero
            /// </summary>
            BiPhaseSpace = Fm0,

            /// <summary>
            /// Fm One
            /// </summary>
            Fm1 = 5,

            /// <summary>
            /// Bi Phase Mark, Fm one
            /// </summary>
            BiPhaseMark = Fm1,

            /// <summary>
            /// Manchester
            /// </summary>
            Manchester = 6,

            /// <summary>
            /// Bi Phase Level, Manchester
            /// </summary>
            BiPhaseLevel = Manchester,

            /// <summary>
            /// Differential Manchester
            /// </summary>
            DifferentialManchester = 7,

            /// <summary>
            /// Differential Bi Phase Level, Differential Manchester
            /// </summary>
            DifferentialBiPhaseLevel = DifferentialManchester,

            /// <summary>
            /// Nrzi with zero stuffing
            /// </summary>
            Nrzisz = 8,

            /// <summary>
            /// Divide by 1 clock
            /// </summary>
            Divide1x = 9,

            /// <summary>
            /// Divide by 8 clock
            /// </summary>
            Divide8x = 10,
            #endregion
        }

        /// <summary>
        /// CRC Options
        /// </summary>
        public enum Crc : int
        {
            /// <summary>
            /// Unspecified = 0,
            /// </summary>
            Unspecified = 0,
            /// <summary>
            /// None
            /// </summary>
            None = 1,

            /// <summary>
            /// Ccitt
            /// </summary>
            Ccitt = 0x00008408,

            /// <summary>
            /// Crc16
            /// </summary>
            Crc16 = 0x0000A001,

            /// <summary>
            /// Crc32
            /// </summary>
            Crc32 = 0x04C11DB7,
        }

        /// <summary>
        /// IdleModes
        /// </summary>
        public enum IdleMode : int
        {
            /// <summary>
            /// Unspecified = 0,
            /// </summary>
            Unspecified = 0,
            #region Idle Options
            #region Bi-SYNC
            /// <summary>
            /// Sync Character
            /// </summary>
            Sync = 1,

            /// <summary>
            /// Alt 0 and 1 Sync Character
            /// </summary>
            AltZeroAndOne = 2,
            #endregion Bi-SYNC

            /// <summary>
            /// Continuous 0x00
            /// </summary>
            ContZero = 3,

            /// <summary>
            /// Continuous 0xFF
            /// </summary>
            ContOne = 4,

            /// <summary>
            /// Forces continuous alternating sequence of Marks(1) and space (0)
            /// </summary>
            AltMarkAndSpace = 5,
            /// <summary>
            /// SPACE (0)
            /// </summary>
            Space = 6,
            /// <summary>
            /// MARK (1)
            /// </summary>
            Mark = 7,
            #endregion
        }

        /// <summary>
        /// The method used to configure as preamble. This field is valid in SDLC, FRAME RELAY and PPP (with address/control field compression) modes. It is used to specify the Flags that are transmitted after the next closing Flag.
        /// </summary>
        public enum PreamblePattern : int
        {
            /// <summary>
            /// Unspecified = 0,
            /// </summary>
            Unspecified = 0,
            /// <summary>
            /// Zeroes
            /// </summary>
            Zeroes = 1,

            /// <summary>
            /// Ones or Flags
            /// </summary>
            Ones = 2,
            /// <summary>
            /// 0x0101.
            /// </summary>
            OneZeroOneZero = 3,

            /// <summary>
            /// 0x1010
            /// </summary>
            ZeroOneZeroOne = 4,

            /// <summary>
            /// Opening/Closing Flags of modes SDLC and Frame Relay
            /// </summary>
            Flags = Ones,
        }

        /// <summary>
        /// Address mode.
        /// </summary>
        public enum AddressMode : int
        {
            /// <summary>
            /// Unspecified = 0,
            /// </summary>
            Unspecified = 0,
            #region Address Mode Options
            /// <summary>
            /// Address received.
            /// </summary>
            /// <remarks>
            /// All frames are accepted by the DSCC.
            /// </remarks>
            FromAny = 1,

            /// <summary>
            /// Single Address received.
            /// </summary>
            /// <remarks>
            /// Only frames with address 1 or 255 are accepted by the DSCC.
            /// </remarks>
            FromSingle = 2,

            /// <summary>
            /// Address group received.
            /// </summary>
            /// <remarks>
            /// Only frames with address 1, 255, or SACR set are accepted by the DSCC.
            /// </remarks>
            FromGroup = 3,
            #endregion
        }

        /// <summary>
        /// Direction Control Modes
        /// </summary>
        public enum Dircon : int
        {
            /// <summary>
            /// Unspecified = 0,
            /// </summary>
            Unspecified = 0,
            /// <summary>
            /// Simplex Mode
            /// </summary>
            Simplex = 1,

            /// <summary>
            /// Half Duplex
            /// </summary>
            HalfDuplex = 2,

            /// <summary>
            /// Full Duplex
            /// </summary>
            FullDuplex = 3
        }

        /// <summary>
        /// Timing source.
        /// </summary>
        public enum TimingSource : int
        {
            /// <summary>
            /// Unspecified = 0,
            /// </summary>
            Unspecified = 0,
            /// <summary>
            /// RSET
            /// </summary>
            Rset = 1,
            /// <summary>
            /// TSET
            /// </summary>
            Tset = 2,
            /// <summary>
            /// BRG
            /// </summary>
            Brg = 3,
            /// <summary>
            /// DPLL
            /// </summary>
            Dpll = 4,
            /// <summary>
            /// System clock
            /// </summary>
            SystemClock = 5
        }

        /// <summary>
        /// Driver Device Subtypes
        /// </summary>
        public enum DeviceSubtype : int
        {
            /// <summary>
            /// Unspecified = 0,
            /// </summary>
            Unspecified = 0,

            // Device Subtype Identifiers.
            // Serial
            /// <summary>
            /// SSI_Serial_Subtype5011_5012
            /// </summary>
            Subtype3514 = 0x3514,
            /// <summary>
            /// SSI_Serial_Subtype3812_3712_3612
            /// </summary>
            Subtype3612 = 0x3612,

            // Active Communication
            /// <summary>
            /// SSI_ActiveCommunication_Subtype1Port
            /// </summary>
            SubtypeAcb1Port = 0x4000,
            // Subtypes 5000 - 5010 "N/A"
            // PC/104 PLUS
            /// <summary>
            /// SSI_PC104Plus_Subtype5101
            /// </summary>
            Subtype5101 = 0x5101,
            /// <summary>
            /// SSI_PC104Plus_Subtype5102
            /// </summary>
            Subtype5102 = 0x5102,
            /// <summary>
            /// SSI_PC104Plus_Subtype5102 with Extra Features
            /// </summary>
            Subtype5102e = 0xE102,
            /// <summary>
            /// SSI_PC104Plus_Subtype5103
            /// </summary>
            Subtype5103 = 0x5103,
            /// <summary>
            /// SSI_PC104Plus_Subtype5103 with Extra Features
            /// </summary>
            Subtype5103e = 0xE103,
            /// <summary>
            /// SSI_PC104Plus_Subtype5104
            /// </summary>
            Subtype5104 = 0x5104,
            /// <summary>
            /// SSI_PC104Plus_Subtype5104 with Extra Features
            /// </summary>
            Subtype5104e = 0xE104,

            /// <summary>
            /// SSI_PC104Plus_Subtype5105
            /// </summary>
            Subtype5105 = 0x5105,
            // Subtypes 5106 - 5400 "N/A"

            /// <summary>
            /// SSI_PCI_Subtype5402
            /// </summary>
            Subtype5402 = 0x5402,
            /// <summary>
            /// SSI_PCI_Subtype5402 with Extra Features
            /// </summary>
            Subtype5402e = 0xE402,
            // Subtypes 5403 - 9027 "N/A"

            /// <summary>
            /// SSI_PCI_Subtype9038
            /// </summary>
            Subtype9038 = 0x9038,
            /// <summary>
            /// SSI_PCI_Subtype9039
            /// </summary>
            Subtype9039 = 0x9039,

            /// <summary>
            /// SSI_PCI_Subtype9063
            /// </summary>
            Subtype9063 = 0x9063,
            /// <summary>
            /// SSI_PCI_Subtype9064
            /// </summary>
            Subtype9064 = 0x9064,
            // Subtypes 9065 - 9112 'N/A"

            /// <summary>
            /// SSI_PCI_Subtype9113
            /// </summary>
            Subtype9113 = 0x9113,
            // Subtype 9114 - 9154 "N/A"

            /// <summary>
            /// SSI_PCI_Subtype9155
            /// </summary>
            Subtype9155 = 0x9155
        }

        #endregion

        #region Structures

        /// <summary>
        /// Communication Settings for ZentaZo Devices.
        /// </summary>
        /// <remarks>This structure is used with SsiGetCommConfig and SsiSetCommConfig methods.</remarks>
        /// <remarks>
        /// Driver Commands:
        /// <list type="bullet">GetComConfig
        /// <item>SetComConfig
        /// <item>SaveComConfig
        /// <item>CM_ComConfigDefault
        /// <item>CM_ComConfigPrevious
        /// <item>CM_ComConfigDefault = CM_ComConfigPrevious
        /// Invalid subtypes for some fields in V2 (compared to V1):
        /// <item>Electrical
        /// <item>Framing
        /// <item>ClockEncoding
        /// </list>
        /// </remarks>
        /// <remarks>
        /// Notes:
        /// ClockEncoding and SdlcAddressMode are only valid when Framing is one of the CharacterSync variants or Sdlc.
        ///        StopBits is only valid when Framing is one of the CharacterSync variants and is ignored when not in use.
        /// </remarks>
        [StructLayout(LayoutKind.Sequential)]
        public struct ComConfigV4
        {
            #region Private Structure Variables
            /// <summary>
            /// The field order, sizes and reserved arrays must match the driver's structure byte
            /// for byte, because the whole struct is passed through DeviceIoControl. Bools are
            /// marshalled as one byte (I1), and the reserved arrays keep the later fields at their
            /// expected offsets. Reordering or resizing any field corrupts every later field.
            /// </summary>
            private uint m_configVersion;				// 4
            private Electrical m_electrical;
            private Framing m_framing;
            private int m_ulReserved;
            private int m_preTxDelayTime;									// units of 100 uS
            private int m_postTxDelayTime;								// units of 100 uS
            private byte m_characterSize;
            /// <summary>
            /// The raw code is 0, 1 or 2. The formatters turn it into a stop-bit count as 0.5 *
            /// code + 1.
            /// </summary>
            private byte m_stopBits;					// 0 = 1.0 stop bits, 1 = 1.5 stop bits, 2 = 2.0 stop bits
            private byte m_parity;
            [MarshalAs(UnmanagedType.I1)]private bool m_loopback;					// True = local loopback, depends upon Hardware Device
            [MarshalAs(UnmanagedType.I1)]private bool m_echo;
            [MarshalAs(UnmanagedType.I1)]private bool m_mergeFrames;					// True = on

            /// <summary>
            /// A default-constructed struct leaves these reserved arrays null. The marshaller still
            /// sends SizeConst bytes for each one.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            private byte[] m_uchReserved;
            private TimingSource m_rsetSource;
            private TimingSource m_tsetSource;
            [MarshalAs(UnmanagedType.I1)]
            private bool m_tsetFromHere;				// True = normal operation,False = TSET is an input
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
            private byte[] m_uchReserved2;
            private uint m_bitRate;
            private uint m_ulReserved2;
            private uint m_oscillator;
            [MarshalAs(UnmanagedType.I1)]
            private bool m_brgSourceFromRset;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
            private byte[] m_uchReserved3;

            private Crc m_crcPolynomial;
            [MarshalAs(UnmanagedType.I1)]
            private bool m_crcPresetOnes;		// True = CRC is preset to 1, False = CRC is preset to 0
            private IdleMode m_idleMode;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            private byte[] m_uchReserved4;
            private ClockEncodingMethod m_clockEncoding;
            private AddressMode m_sdlcAddressMode;
            private byte m_sdlcAddress;
            [MarshalAs(UnmanagedType.I1)]
            private bool m_dpllBaseFromRset;
            [MarshalAs(UnmanagedType.I1)]
            private bool m_sdlcAutoRetransmit;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
            private byte[] m_uchReserved5;
            private byte m_syncCharacterSize;
            [MarshalAs(UnmanagedType.I1)]
            private bool m_sdlcFlagsShareZero;		// True = opening flag shares zero with CRC

            private byte m_preambleLength;				// 0 = No preamble, 1-7= 8 to 64 Bits Preamble
            private PreamblePattern m_preamblePattern;
            private uint m_syncCharacter;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            private byte[] m_uchReserved6;

            private Dircon m_dirCon;
            private uint m_ulReserved7;
            private uint m_characterSyncControl;
            private uint m_characterSyncMaxLength;
            private uint m_rxTrigger;
            private uint m_txTrigger;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            private uint[] m_ulReserved99;
            [MarshalAs(UnmanagedType.I1)]
            private bool m_tset485Ctrl;			// RTS low to enable driver TD (RS485T only)'
            /// <summary>
            /// This is the last field. Marshal.SizeOf of the struct, which callers use as both the
            /// in and out buffer length, ends here.
            /// </summary>
            private uint m_configuration9038;
            #endregion

            #region Public Properties
            /// <summary>
            /// The version of ZentaZo_COMM_CONFIG_V4. 
            /// </summary>
            public uint ConfigVersion
            {
                get { return m_configVersion; }
                set { m_configVersion = value; }
            }

            /// <summary>
            /// Electrical Interface.
            /// </summary>
            public Electrical Electrical
            {
                get { return m_electrical; }
                set { m_electrical = value; }
            }

            /// <summary>
            /// Framing.
            /// </summary>
            public Framing Framing
            {
                get { return m_framing; }
                set { m_framing = value; }
            }

            /// <summary>
            /// Pre-transmit delay.
            /// </summary>
            public int PreTxDelayTime
            {
                get { return m_preTxDelayTime; }
                set { m_preTxDelayTime = value; }
            }

            /// <summary>
            /// Post-transmit delay.
            /// </summary>
            public int PostTxDelayTime
            {
                get { return m_postTxDelayTime; }
                set { m_postTxDelayTime = value; }
            }

            /// <summary>
            /// Character length in bits per character.
            /// </summary>
            public byte CharacterSize
            {
                get { return m_characterSize; }
                set { m_characterSize = value; }
            }

            /// <summary>
            /// Stop bits.
            /// </summary>
            /// <remarks>The number of stop bits per character. Character-synchronized modes must transmit either 1.0, 1.5, or 2.0 stop bits per character. Only the ESCC supports 1.5-stop bits mode.</remarks>
            public byte StopBits
            {
                get { return m_stopBits; }
                set { m_stopBits = value;  }
            }

            /// <summary>
            /// Parity.
            /// </summary>
            public byte Parity
            {
                get { return m_parity; }
                set { m_parity = value; }
            }

            /// <summary>
            /// Loopback enabled.
            /// </summary>
            public bool Loopback
            {
                get { return m_loopback; }
                set { m_loopback = value; }
            }

            /// <summary>
            /// Echo enabled.
            /// </summary>
            public bool Echo
            {
                get { return m_echo; }
                set { m_echo = value; }
            }

            /// <summary>
            /// Merge frames enabled.
            /// </summary>
            public bool MergeFrames
            {
                get { return m_mergeFrames; }
                set { m_mergeFrames = value; }
            }

            /// <summary>
            /// Receiver input clock source.
            /// </summary>
            public TimingSource RsetSource
            {
                get { return m_rsetSource; }
                set { m_rsetSource = value; }
            }

            /// <summary>
            /// Transmitter input clock source.
            /// </summary>
            public TimingSource TsetSource
            {
                get { return m_tsetSource; }
                set { m_tsetSource = value; }
            }

            /// <summary>
            /// True drives TSET from this port for normal operation. False makes TSET an input.
            /// </summary>
            public bool TsetFromHere
            {
                get { return m_tsetFromHere; }
                set { m_tsetFromHere = value; }
            }

            /// <summary>
            /// Bit rate.
            /// </summary>
            /// <remarks>  
            /// The bit rate generated by the baud rate generator. The format of the value is bits per second (bps). In non-transparent asynchronous mode, the actual data rate is not the same as the bit rate depending on whether 8 or 9-bit characters are used. Common values include 50, 75, 110, 135, 150, 300, 600, 1200, 2400, 4800, 9600, 19200, 28800, 31250, 33600, 38400, 56000, 57600, 64000, 115200, and 128000 bits per second. This range of bit rate values are for example only. The  ZentaZo-PCI-5402D PCI Serial Adapter supports a 921.6 kbps bit rate as one example of many.</remarks>
            public uint BitRate
            {
                get { return m_bitRate; }
                set { m_bitRate = value; }
            }

            /// <summary>
            /// Oscillator Frequency.
            /// </summary>
            /// <remarks>External Crystal [9038]: 7.3728 MHz (7372800 Hz)</remarks>
            /// <remarks>External Crystal [3612]: 14.7456 MHz (14745600 Hz)</remarks>
            /// <remarks>External Crystal[ 5104,3514, 5104E]: 20 MHz (20000000 Hz)</remarks>
            public uint Oscillator
            {
                get { return m_oscillator; }
                set { m_oscillator = value; }
            }

            /// <summary>
            /// Baud Rate Generator source
            /// </summary>
            /// <remarks>If TRUE, the BRG's input clock source is RSET. If FALSE, the BRG's input clock source is the onboard oscillator.'</remarks>
            public bool BrgSourceFromRset
            {
                get { return m_brgSourceFromRset; }
                set { m_brgSourceFromRset = value; }
            }

            /// <summary>
            /// CRC type
            /// </summary>
            public Crc CrcPolynomial
            {
                get { return m_crcPolynomial; }
                set { m_crcPolynomial = value; }
            }

            /// <summary>
            /// CRC preset
            /// </summary>
            public bool CrcPresetOnes
            {
                get { return m_crcPresetOnes; }
                set { m_crcPresetOnes = value; }
            }

            /// <summary>
            /// Idle mode
            /// </summary>
            public IdleMode IdleMode
            {
                get { return m_idleMode; }
                set { m_idleMode = value; }
            }

            /// <summary>
            /// Clock encoding
            /// </summary>
            public ClockEncodingMethod ClockEncoding
            {
                get { return m_clockEncoding; }
                set { m_clockEncoding = value; }
            }

            /// <summary>
            /// Address mode
            /// </summary>
            public AddressMode SdlcAddressMode
            {
                get { return m_sdlcAddressMode; }
                set { m_sdlcAddressMode = value; }
            }

            /// <summary>
            /// SDLC address
            /// </summary>
            public byte SdlcAddress
            {
                get { return m_sdlcAddress; }
                set { m_sdlcAddress = value; }
            }

            /// <summary>
            /// DPLL base from RSET
            /// </summary>
            public bool DpllBaseFromRset
            {
                get { return m_dpllBaseFromRset; }
                set { m_dpllBaseFromRset = value; }
            }

            /// <summary>
            /// SDLC auto retransmit
            /// </summary>
            public bool SdlcAutoRetransmit
            {
                get { return m_sdlcAutoRetransmit; }
                set { m_sdlcAutoRetransmit = value; }
            }

            /// <summary>
            /// Sync character size
            /// </summary>
            public byte SyncCharacterSize
            {
                get { return m_syncCharacterSize; }
                set { m_syncCharacterSize = value; }
            }

            /// <summary>
            /// SDLC flags share zero
            /// </summary>
            public bool SdlcFlagsShareZero
            {
                get { return m_sdlcFlagsShareZero; }
                set { m_sdlcFlagsShareZero = value; }
            }

            /// <summary>
            /// Preamble length
            /// </summary>
            public byte PreambleLength
            {
                get { return m_preambleLength; }
                set { m_preambleLength = value; }
            }

            /// <summary>
            /// Preamble pattern
            /// </summary>
            public PreamblePattern PreamblePattern
            {
                get { return m_preamblePattern; }
                set { m_preamblePattern = value; }
            }

            /// <summary>
            /// Sync character
            /// </summary>
            public uint SyncCharacter
            {
                get { return m_syncCharacter; }
                set { m_syncCharacter = value; }
            }

    
            /// <summary>
            /// Dircon mode
            /// </summary>
            public Dircon DirCon
            {
                get { return m_dirCon; }
                set { m_dirCon = value; }
            }

            /// <summary>
            /// Character sync control
            /// </summary>
            public uint CharacterSyncControl
            {
                get { return m_characterSyncControl; }
                set { m_characterSyncControl = value; }
            }

            /// <summary>
            /// Character sync max length
            /// </summary>
            public uint CharacterSyncMaxLength
            {
                get { return m_characterSyncMaxLength; }
                set { m_characterSyncMaxLength = value; }
            }

            /// <summary>
            /// RX Trigger
            /// </summary>
            public uint RxTrigger
            {
                get { return m_rxTrigger; }
                set { m_rxTrigger = value; }
            }

            /// <summary>
            /// TX Trigger
            /// </summary>
            public uint TxTrigger
            {
                get { return m_txTrigger; }
                set { m_txTrigger = value; }
            }

            /// <summary>
            /// TSET 485 control
            /// </summary>
            public bool Tset485Ctrl
            {
                get { return m_tset485Ctrl; }
                set { m_tset485Ctrl = value; }
            }

            /// <summary>
            /// Configuration 9038
            /// </summary>
            public uint Configuration9038
            {
                get { return m_configuration9038; }
                set { m_configuration9038 = value; }
            }

            /// <summary>
            /// To String method
            /// </summary>
            /// <param name="language">"C#" or "C++".</param>
            /// <returns>The configuration formatted as code, or an empty string for other languages.</returns>
            public string ToString(string language)
            {
                // Any language other than the exact strings "C#" or "C++" returns an empty string.
                // The match is case-sensitive.
                string rtn = "";
                switch (language)
                {
                    case "C#":
                        rtn = FormatForCSharp();
                        break;
                    case "C++":
                        rtn = FormatForCPlusPlus();
                        break;
                    default:
                        break;
                }
                return rtn;
            }

            /// <summary>
            /// Formats the configuration as C# code.
            /// </summary>
            private string FormatForCSharp()
            {
                string strName = "CommCfg";
                StringBuilder rtn = new StringBuilder("ComConfigV4 ");
                rtn.AppendFormat("{0};", strName);
                rtn.AppendLine();

                rtn.AppendLine();
                rtn.AppendFormat("{1}.ConfigVersion = {0};", ConfigVersion, strName);
                rtn.AppendLine();
                rtn.AppendFormat("{1}.Electrical = {0};", Enum.GetName(typeof(Electrical), this.Electrical), strName);
                rtn.AppendLine();
                rtn.AppendFormat("{1}.Framing = {0};", Enum.GetName(typeof(Framing), this.Framing), strName);
                rtn.AppendLine();
                rtn.AppendFormat("{1}.PreTxDelayTime = {0};", PreTxDelayTime, strName);
                rtn.AppendLine();
                rtn.AppendFormat("{1}.PostTxDelayTime = {0};", PostTxDelayTime, strName);
                rtn.AppendLine();
                rtn.AppendFormat("{1}.CharacterSize = {0};", CharacterSize, strName);
                rtn.AppendLine();
                // Converts the stored code to the stop-bit count: 0 -> 1, 1 -> 1.5, 2 -> 2. The
                // emitted line therefore holds the count, not the raw byte the property takes.
                rtn.AppendFormat("{1}.StopBits = {0};", (0.5 * StopBits + 1), strName);
                rtn.AppendLine();
                rtn.AppendFormat("{1}.Parity = {0};", Parity, strName);
                rtn.AppendLine();
                rtn.AppendFormat("{1}.Loopback = {0};", Loopback, strName);
                rtn.AppendLine();
                rtn.AppendFormat("{1}.Echo = {0};", Echo, strName);
                rtn.AppendLine();
                rtn.AppendFormat("{1}.MergeFrames = {0};", MergeFrames, strName);
                rtn.AppendLine();
                rtn.AppendFormat("{1}.RsetSource = {0};", Enum.GetName(typeof(TimingSource), RsetSource), strName);
                rtn.AppendLine();
                rtn.AppendFormat("{1}.TsetSource = {0};", Enum.GetName(typeof(TimingSource), TsetSource), strName);
                rtn.AppendLine();
                rtn.AppendFormat("{1}.TsetFromHere = {0};", TsetFromHere, strName);
                rtn.AppendLine();
                rtn.AppendFormat("{1}.BitRate = {0};", BitRate, strName);
                rtn.AppendLine();
                rtn.AppendFormat("{1}.Oscillator = {0};", Oscillator, strName);
                rtn.AppendLine();
                rtn.AppendFormat("{1}.BrgSourceFromRset = {0};", BrgSourceFromRset, strName);
                rtn.AppendLine();
                rtn.AppendFormat("{1}.CrcPolynomial = {0};", Enum.GetName(typeof(Crc), CrcPolynomial), strName);
                rtn.AppendLine();
                rtn.AppendFormat("{1}.CrcPresetOnes = {0};", CrcPresetOnes, strName);
                rtn.AppendLine();
                rtn.AppendFormat("{1}.IdleMode = {0};", Enum.GetName(typeof(IdleMode),this.IdleMode), strName);
                rtn.AppendLine();
                // Several ClockEncodingMethod names share one value (Fm0/BiPhaseSpace,
                // Fm1/BiPhaseMark, Manchester/BiPhaseLevel and the differential pair).
                // Enum.GetName can return either name, so a note naming both is appended.
                if (ClockEncoding == ClockEncodingMethod.Manchester)
                    rtn.AppendFormat("{1}.ClockEncoding = {0};\t// Note: Manchester == BiPhaseLevel.", Enum.GetName(typeof(ClockEncodingMethod), ClockEncoding), strName);
                else if (ClockEncoding == ClockEncodingMethod.DifferentialManchester)
                    rtn.AppendFormat("{1}.ClockEncoding = {0};\t// Note: DifferentialManchester == DifferentialBiPhaseLevel.", Enum.GetName(typeof(ClockEncodingMethod), ClockEncoding), strName);
                else if (ClockEncoding == ClockEncodingMethod.Fm0)
                    rtn.AppendFormat("{1}.ClockEncoding = {0};\t// Note: FM0 == BiPhaseSpace.", Enum.GetName(typeof(ClockEncodingMethod), ClockEncoding), strName);
                else if (ClockEncoding == ClockEncodingMethod.Fm1)
                    rtn.AppendFormat("{1}.ClockEncoding = {0};\t\t// Note: FM1 == BiPhaseMark.", Enum.GetName(typeof(ClockEncodingMethod), ClockEncoding), strName);
                else
                    rtn.AppendFormat("{1}.ClockEncoding = {0};", Enum.GetName(typeof(ClockEncodingMethod), ClockEncoding), strName);
                rtn.AppendLine();
                rtn.AppendFormat("{1}.SdlcAddressMode = {0};", Enum.GetName(typeof(AddressMode), SdlcAddressMode), strName);
                rtn.AppendLine();
                rtn.AppendFormat("{1}.SdlcAddress = {0};", SdlcAddress, strName);
                rtn.AppendLine();
                rtn.AppendFormat("{1}.DpllBaseFromRset = {0};", DpllBaseFromRset, strName);
                rtn.AppendLine();
                rtn.AppendFormat("{1}.SyncCharacterSize = {0};", SyncCharacterSize, strName);
                rtn.AppendLine();
                rtn.AppendFormat("{1}.SdlcFlagsShareZero = {0};", SdlcFlagsShareZero, strName);
                rtn.AppendLine();
                rtn.AppendFormat("{1}.PreambleLength = {0};", PreambleLength, strName);
                rtn.AppendLine();
                // Ones and Flags have the same value. The name is written out literally so the
                // output does not depend on which alias Enum.GetName picks.
                if (this.PreamblePattern == PreamblePattern.Ones)
                    rtn.AppendFormat("{0}.PreamblePattern = Ones;\t\t// Note: Flags == Ones.", strName);
                else
                    rtn.AppendFormat("{1}.PreamblePattern = {0};", Enum.GetName(typeof(PreamblePattern), this.PreamblePattern), strName);
                rtn.AppendLine();
                rtn.AppendFormat("{1}.SyncCharacter = 0x{0:X};", SyncCharacter, strName);
                rtn.AppendLine();

                return rtn.ToString();
            }
            /// <summary>
            /// Formats the configuration as C++ code.
            /// </summary>
            private string FormatForCPlusPlus()
            {
                string strName = "CommCfg";
                StringBuilder rtn = new StringBuilder("SSI_COMM_CONFIG ");
                rtn.AppendFormat("{0};", strName);
                rtn.AppendLine();

                rtn.AppendLine();
                rtn.AppendFormat("{1}.ConfigVersion = {0};", ConfigVersion, strName);
                rtn.AppendLine();
                rtn.AppendFormat("{1}.Electrical = ssiElectrical{0};", Enum.GetName(typeof(Electrical), this.Electrical), strName);
                rtn.AppendLine();
                rtn.AppendFormat("{1}.Framing = ssiFraming{0};", Enum.GetName(typeof(Framing), this.Framing), strName);
                rtn.AppendLine();
                rtn.AppendFormat("{1}.PreTxDelayTime = {0};", PreTxDelayTime, strName);
                rtn.AppendLine();
                rtn.AppendFormat("{1}.PostTxDelayTime = {0};", PostTxDelayTime, strName);
                rtn.AppendLine();
                rtn.AppendFormat("{1}.CharacterSize = {0};", CharacterSize, strName);
                rtn.AppendLine();
                rtn.AppendFormat("{1}.StopBits = {0};", (0.5 * StopBits + 1), strName);
                rtn.AppendLine();
                rtn.AppendFormat("{1}.Parity = {0};", Parity, strName);
                rtn.AppendLine();
                // bool.ToString gives "True" or "False". Lower-casing yields C++ literals.
                rtn.AppendFormat("{1}.Loopback = {0};", Loopback.ToString().ToLower(), strName);
                rtn.AppendLine();
                rtn.AppendFormat("{1}.Echo = {0};", Echo.ToString().ToLower(), strName);
                rtn.AppendLine();
                rtn.AppendFormat("{1}.MergeFrames = {0};", MergeFrames.ToString().ToLower(), strName);
                rtn.AppendLine();
                rtn.AppendFormat("{1}.RsetSource = ssiTiming{0};", Enum.GetName(typeof(TimingSource), RsetSource), strName);
                rtn.AppendLine();
                rtn.AppendFormat("{1}.TsetSource = ssiTiming{0};", Enum.GetName(typeof(TimingSource), TsetSource), strName);
                rtn.AppendLine();
                rtn.AppendFormat("{1}.TsetFromHere = {0};", TsetFromHere.ToString().ToLower(), strName);
                rtn.AppendLine();
                rtn.AppendFormat("{1}.BitRate = {0};", BitRate, strName);
                rtn.AppendLine();
                rtn.AppendFormat("{1}.Oscillator = {0};", Oscillator, strName);
                rtn.AppendLine();
                rtn.AppendFormat("{1}.BrgSourceFromRset = {0};", BrgSourceFromRset.ToString().ToLower(), strName);
                rtn.AppendLine();
                rtn.AppendFormat("{1}.CrcPolynomial = ssiCrc{0};", Enum.GetName(typeof(Crc), CrcPolynomial), strName);
                rtn.AppendLine();
                rtn.AppendFormat("{1}.CrcPresetOnes = {0};", CrcPresetOnes.ToString().ToLower(), strName);
                rtn.AppendLine();
                rtn.AppendFormat("{1}.IdleMode = ssiIdle{0};", Enum.GetName(typeof(IdleMode), this.IdleMode), strName);
                rtn.AppendLine();
                if (ClockEncoding == ClockEncodingMethod.Manchester)
                    rtn.AppendFormat("{1}.ClockEncoding = ssiClockEncoding{0};\t// Note: Manchester == BiPhaseLevel.", Enum.GetName(typeof(ClockEncodingMethod), ClockEncoding), strName);
                else if (ClockEncoding == ClockEncodingMethod.DifferentialManchester)
                    rtn.AppendFormat("{1}.ClockEncoding = ssiClockEncoding{0};\t// Note: DifferentialManchester == DifferentialBiPhaseLevel.", Enum.GetName(typeof(ClockEncodingMethod), ClockEncoding), strName);
                else if (ClockEncoding == ClockEncodingMethod.Fm0)
                    rtn.AppendFormat("{1}.ClockEncoding = ssiClockEncoding{0};\t// Note: FM0 == BiPhaseSpace.", Enum.GetName(typeof(ClockEncodingMethod), ClockEncoding), strName);
                else if (ClockEncoding == ClockEncodingMethod.Fm1)
                    rtn.AppendFormat("{1}.ClockEncoding = ssiClockEncoding{0};\t\t// Note: FM1 == BiPhaseMark.", Enum.GetName(typeof(ClockEncodingMethod), ClockEncoding), strName);
                else
                    rtn.AppendFormat("{1}.ClockEncoding = ssiClockEncoding{0};", Enum.GetName(typeof(ClockEncodingMethod), ClockEncoding), strName);
                rtn.AppendLine();
                rtn.AppendFormat("{1}.SdlcAddressMode = ssiAddressMode{0};", Enum.GetName(typeof(AddressMode), SdlcAddressMode), strName);
                rtn.AppendLine();
                rtn.AppendFormat("{1}.SdlcAddress = {0};", SdlcAddress, strName);
                rtn.AppendLine();
                rtn.AppendFormat("{1}.DpllBaseFromRset = {0};", DpllBaseFromRset.ToString().ToLower(), strName);
                rtn.AppendLine();
                rtn.AppendFormat("{1}.SyncCharacterSize = {0};", SyncCharacterSize, strName);
                rtn.AppendLine();
                rtn.AppendFormat("{1}.SdlcFlagsShareZero = {0};", SdlcFlagsShareZero.ToString().ToLower(), strName);
                rtn.AppendLine();
                rtn.AppendFormat("{1}.PreambleLength = {0};", PreambleLength, strName);
                rtn.AppendLine();
                // The C++ constants name the bit pattern directly, so both alternating patterns
                // and Ones get explicit names instead of the enum name.
                if (this.PreamblePattern == PreamblePattern.ZeroOneZeroOne)
                    rtn.AppendFormat("{0}.PreamblePattern = ssiPreamblePattern0101;", strName);
                else if (this.PreamblePattern == PreamblePattern.OneZeroOneZero)
                    rtn.AppendFormat("{0}.PreamblePattern = ssiPreamblePattern1010;", strName);
                else if (this.PreamblePattern == PreamblePattern.Ones)
                    rtn.AppendFormat("{0}.PreamblePattern = ssiPreamblePatternOnes;\t// Note: Flags == Ones.", strName);
                else
                    rtn.AppendFormat("{1}.PreamblePattern = ssiPreamblePattern{0};", Enum.GetName(typeof(PreamblePattern), this.PreamblePattern), strName);
                rtn.AppendLine();
                rtn.AppendFormat("{1}.SyncCharacter = 0x{0:X};", SyncCharacter, strName);
                rtn.AppendLine();

                return rtn.ToString();
            }
            #endregion
        }

        /// <summary>
        /// Hardware-level port information for a ZentaZo driver.
        /// </summary>
        /// <remarks>Used by the Ioctls.GetHwCfg method to return information about a particular ZentaZo port.</remarks>
        [StructLayout(LayoutKind.Sequential)]
        public struct HardwareConfigurationV1
        {
            #region Private Variables
            /// <summary>
            /// Sequential layout must match the driver's hardware-configuration record. The long
            /// holds a 64-bit I/O base, and the char fields are marshalled by the struct's default
            /// charset.
            /// </summary>
            private DeviceSubtype m_deviceSubtype;

            private uint m_busNumber;					// bus number of the slot that adapter resides in
            private long m_ioBase;						// base IO address that chip resides at
            private uint m_ioCount;					// number of bytes of IO space
            private uint m_intLevel;					// IRQ for PC/104Plus or GPIO22(9113,9155,9166) for PCI
            private uint m_intVector;					// Interrupt vector from the OS HAL
            private uint m_intAffinity;				// CPU affinity mask for setting Gpio22 affinity
            private char m_pciDeviceNumber;			// PCI device number as assigned by the PCI bus (Well, actually the adapter), a 4-bit value (in Windows 2K)
            private char m_pciFunctionNumber;			// PCI function number as defined in the adapter, a 3-bit value (commonly 0 every time, in Windows 2K)
            #endregion

            #region Public Properties

            /// <summary>
            /// Device Subtype.
            /// </summary>
            /// <remarks>Use CM_HwCfgSubtypeToSubtype to get the DeviceSubtype.</remarks>
            public DeviceSubtype DeviceSubtype
            {
                get { return m_deviceSubtype; }
                set { m_deviceSubtype = value; }
            }

            /// <summary>
            /// Bus Number.
            /// </summary>
            public uint BusNumber
            {
                get { return m_busNumber; }
                set { m_busNumber = value; }
            }

            /// <summary>
            /// Base IO Address.
            /// </summary>
            public long IOBase
            {
                get { return m_ioBase; }
                set { m_ioBase = value; }
            }

            /// <summary>
            /// Number of bytes of IO Space
            /// </summary>
            public uint IOCount
            {
                get { return m_ioCount; }
                set { m_ioCount = value; }
            }

            /// <summary>
            /// IRQ.
            /// </summary>
            /// <remarks>IRQ for PC/104-Plus or GPIO22 for PCI.</remarks>
            public uint IntLevel
            {
                get { return m_intLevel; }
                set { m_intLevel = value; }
            }

            /// <summary>
            /// Interrupt Vector.
            /// </summary>
            /// <remarks>Interrupt Vector from the Operating System Hardware Abstraction Layer (HAL).</remarks>
            public uint IntVector
            {
                get { return m_intVector; }
                set { m_intVector = value; }
            }

            /// <summary>
            /// CPU Affinity
            /// </summary>
            /// <remarks>CPU affinity mask for setting GPIO22 affinity.</remarks>
            public uint IntAffinity
            {
                get { return m_intAffinity; }
                set { m_intAffinity = value; }
            }

            /// <summary>
            /// PCI Device Number.
            /// </summary>
            /// <remarks>PCI device number as assigned by the PCI bus (adapter), a 4-bit value [Windows 2000].</remarks>
            public char PciDeviceNumber
            {
                get { return m_pciDeviceNumber; }
                set { m_pciDeviceNumber = value; }
            }

            /// <summary>
            /// PCI Function Number.
            /// </summary>
            /// <remarks>PCI function number as defined in the adapter, a 3-bit value (normally 0) [Windows 2000].</remarks>
            public char PciFunctionNumber
            {
                get { return m_pciFunctionNumber; }
                set { m_pciFunctionNumber = value; }
            }

            #endregion
        }

        /// <summary>
        /// Hardware-level port information for a ZentaZo driver. Used by the GetHwCfg method to return information about a particular ZentaZo port.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct HardwareConfigurationV4
        {
            #region Private Variables

            /// <summary>
            /// Same leading layout as the V1 record, followed by reserved and memory-window arrays.
            /// Marshal.SizeOf of this struct is the buffer size passed to GetHwCfg.
            /// </summary>
            private DeviceSubtype m_deviceSubtype;

            private uint m_busNumber;					// bus number of the slot that adapter resides in
            private long m_ioBase;						// base IO address that chip resides at
            private uint m_ioCount;					// number of bytes of IO space
            private uint m_intLevel;					// IRQ for PC/104Plus

            private uint m_intVector;					// Interrupt vector from the OS HAL
            private uint m_intAffinity;				// CPU affinity mask for setting Gpio22 affinity
            private char m_pciDeviceNumber;			// PCI device number as assigned by the PCI bus (Well, actually the adapter), a 4-bit value (in Windows 2K)
            private char m_pciFunctionNumber;			// PCI function number as defined in the adapter, a 3-bit value (commonly 0 every time, in Windows 2K)

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            private char[] m_rgchReserved;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            private uint[] m_rgulReserved;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            private uint[] m_rgMemoryBase;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            private uint[] m_rgMemoryCount;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            private uint[] m_rgulReserved2;
            #endregion

            #region Public Properties

            /// <summary>
            /// Device Subtype.
            /// </summary>
            /// <remarks>Use CM_HwCfgSubtypeToSubtype to get the DeviceSubtype.</remarks>
            public DeviceSubtype DeviceSubtype
            {
                get { return m_deviceSubtype; }
                set { m_deviceSubtype = value; }
            }

            /// <summary>
            /// Bus Number.
            /// </summary>
            public uint BusNumber
            {
                get { return m_busNumber; }
                set { m_busNumber = value; }
            }

            /// <summary>
            /// Base IO Address.
            /// </summary>
            public long IOBase
            {
                get { return m_ioBase; }
                set { m_ioBase = value; }
            }

            /// <summary>
            /// Number of bytes of IO Space.
            /// </summary>
            public uint IOCount
            {
                get { return m_ioCount; }
                set { m_ioCount = value; }
            }

            /// <summary>
            /// IRQ.
            /// </summary>
            /// <remarks>IRQ for PC/104-Plus or GPIO22 for PCI.</remarks>
            public uint IntLevel
            {
                get { return m_intLevel; }
                set { m_intLevel = value; }
            }

            /// <summary>
            /// Interrupt Vector.
            /// </summary>
            /// <remarks>Interrupt Vector from the Operating System Hardware Abstraction Layer (HAL).</remarks>
            public uint IntVector
            {
                get { return m_intVector; }
                set { m_intVector = value; }
            }

            /// <summary>
            /// CPU Affinity
            /// </summary>
            /// <remarks>CPU affinity mask for setting GPIO22 affinity.</remarks>
            public uint IntAffinity
            {
                get { return m_intAffinity; }
                set { m_intAffinity = value; }
            }

            /// <summary>
            /// PCI Device Number.
            /// </summary>
            /// <remarks>PCI device number as assigned by the PCI bus (adapter), a 4-bit value [Windows 2000].</remarks>
            public char PciDeviceNumber
            {
                get { return m_pciDeviceNumber; }
                set { m_pciDeviceNumber = value; }
            }

            /// <summary>
            /// PCI Function Number.
            /// </summary>
            /// <remarks>PCI function number as defined in the adapter, a 3-bit value (normally 0) [Windows 2000].</remarks>
            public char PciFunctionNumber
            {
                get { return m_pciFunctionNumber; }
                set { m_pciFunctionNumber = value; }
            }

            /// <summary>
            /// Has two entries when filled by the driver. It is null on a default-constructed
            /// instance.
            /// </summary>
            public uint[] RgMemoryBase
            {
                get { return m_rgMemoryBase; }
                set { m_rgMemoryBase = value; }
            }

            public uint[] RgMemoryCount
            {
                get { return m_rgMemoryCount; }
                set { m_rgMemoryCount = value; }
            }

            #endregion
        }

        /// <summary>
        /// Receive Fifo Setup
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct QueueConfig
        {
            #region Private Structure Variables

            private uint m_queueSize;
            private uint m_bufferSize;

            #endregion

            #region Public Properties

            /// <summary>
            /// Queue size
            /// </summary>
            public uint QueueSize
            {
                get { return m_queueSize; }
                set { m_queueSize = value; }
            }

            /// <summary>
            /// Buffer size
            /// </summary>
            public uint BufferSize
            {
                get { return m_bufferSize; }
                set { m_bufferSize = value; }
            }

            #endregion
        }

        /// <summary>
        /// I/O statistics.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct IoStatistics
        {
            #region Private Variablees

            private uint m_transmitFrames;
            private uint m_receiveFrames;
            private uint m_crcErrors;
            private uint m_overrunErrors;
            private uint m_parityErrors;
            #endregion

            #region Public Properties

            /// <summary>
            /// Transmit Frames
            /// </summary>
            public uint TransmitFrames
            {
                get { return m_transmitFrames; }
                set { m_transmitFrames = value; }
            }

            /// <summary>
            /// Receive Frames
            /// </summary>
            public uint ReceiveFrames
            {
                get { return m_receiveFrames; }
                set { m_receiveFrames = value; }
            }

            /// <summary>
            /// CRC Errors
            /// </summary>
            public uint CrcErrors
            {
                get { return m_crcErrors; }
                set { m_crcErrors = value; }
            }

            /// <summary>
            /// Overrun Errors
            /// </summary>
            public uint OverrunErrors
            {
                get { return m_overrunErrors; }
                set { m_overrunErrors = value; }
            }

            /// <summary>
            /// Parity Errors
            /// </summary>
            public uint ParityErrors
            {
                get { return m_parityErrors; }
                set { m_parityErrors = value; }
            }

            #endregion
        }

        /// <summary>
        /// Compatible Version
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct CompatibleVersion
        {
            #region Private Types

            private ushort m_usVersionMsHi;
            private ushort m_usVersionMsLo;
            #endregion

            #region Public Properties

            /// <summary>
            /// UsVersionMSHi
            /// </summary>
            public ushort UsVersionMsHi
            {
                get { return m_usVersionMsHi; }
                set { m_usVersionMsHi = value; }
            }

            /// <summary>
            /// UsVersionMSLo
            /// </summary>
            public ushort UsVersionMsLo
            {
                get { return m_usVersionMsLo; }
                set { m_usVersionMsLo = value; }
            }

            #endregion
        }

        /// <summary>
        /// Driver Version
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct DriverVersion
        {
            #region Private Types
            private ushort m_usFileVersionMsHi;
            private ushort m_usFileVersionMsLo;
            private ushort m_usFileVersionLsHi;
            private ushort m_usFileVersionLsLo;

            private uint m_ulFileFlagsMask;
            private uint m_ulFileFlags;
            private uint m_ulPriorVersionCompatibilityCount;

            /// <summary>
            /// Fixed at eight entries. UlPriorVersionCompatibilityCount tells how many of them hold
            /// data.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            private CompatibleVersion[] m_rgPriorVersionCompatibility;
            #endregion

            #region Public Properties

            /// <summary>
            /// "." file version hi
            /// </summary>
            public ushort UsFileVersionMSHi
            {
                get { return m_usFileVersionMsHi; }
                set { m_usFileVersionMsHi = value; }
            }

            /// <summary>
            /// "." file version low
            /// </summary>
            public ushort UsFileVersionMSLo
            {
                get { return m_usFileVersionMsLo; }
                set { m_usFileVersionMsLo = value; }
            }

            /// <summary>
            /// "." file version high
            /// </summary>
            public ushort UsFileVersionLSHi
            {
                get { return m_usFileVersionLsHi; }
                set { m_usFileVersionLsHi = value; }
            }

            /// <summary>
            /// "." file version low
            /// </summary>
            public ushort UsFileVersionLSLo
            {
                get { return m_usFileVersionLsLo; }
                set { m_usFileVersionLsLo = value; }
            }

            public uint UlFileFlagsMask
            {
                get { return m_ulFileFlagsMask; }
                set { m_ulFileFlagsMask = value; }
            }

            public uint UlFileFlags
            {
                get { return m_ulFileFlags; }
                set { m_ulFileFlags = value; }
            }

            /// <summary>
            /// Number of structures of versions that this driver will work with
            /// </summary>
            public uint UlPriorVersionCompatibilityCount
            {
                get { return m_ulPriorVersionCompatibilityCount; }
                set { m_ulPriorVersionCompatibilityCount = value; }
            }

            /// <summary>
            /// Previously released versions of this driver that are compatible with the current version
            /// </summary>
            public CompatibleVersion[] RgPriorVersionCompatibility
            {
                get { return m_rgPriorVersionCompatibility; }
                set { m_rgPriorVersionCompatibility = value; }
            }

            #endregion
        }

        #endregion

        #region Exceptions

        /// <summary>
        /// Error specific to a virtual devie such as trying to open a virtual device or get the hardware configuration of a virtual device.
        /// </summary>
        [Serializable]
        public class VirtualDeviceException : Exception
        {
            #region Constructors
            /// <summary>
            /// Creates an instance.
            /// </summary>
            public VirtualDeviceException() { }

            /// <summary>
            /// Creates an instance.
            /// </summary>
            /// <param name="message">The exception message to assign to this instance.</param>
            public VirtualDeviceException(string message) : base(message) { }

            /// <summary>
            /// Creates an instance.
            /// </summary>
            /// <param name="message">The exception message to assign to this instance.</param>
            /// <param name="inner">The inner exception to assign to this instance.</param>
            public VirtualDeviceException(string message, Exception inner) : base(message, inner) { }

            /// <summary>
            /// Creates an instance.
            /// </summary>
            /// <param name="info">SerializationInfo</param>
            /// <param name="context">StreamingContext</param>
            protected VirtualDeviceException(
                System.Runtime.Serialization.SerializationInfo info,
                System.Runtime.Serialization.StreamingContext context)
            { }
            #endregion
        }
        #endregion Exceptions

        #region Constructors/Destructor

        /// <summary>
        /// Constructor.  Opens a ZentaZo serial port device with the port number 0.
        /// </summary>
        /// <remarks>
        /// The FileHandle.IsInvalid property can be used as a check to determine if the device could be opened or not.
        /// </remarks>
        public ValneNia()
            : this(DefaultPortNumber, FileAccess.ReadWriteAccess, FileApi.CreationDisposition.OpenExisting)
        {
        }

        /// <summary>
        /// Constructor. Creates a virtual device and loads base information about the particular subtype.
        /// </summary>
        /// <remarks>
        /// The virtual device is useful if ZentaZo device hardware is not available on the PC. See IsVirtualDevice for more information.
        /// </remarks>
        /// <param name="localDeviceSubType">The local device subtype.</param>
        public ValneNia(DeviceSubtype localDeviceSubType)
        {
            // A virtual device never opens a handle. DeviceHandle stays null and IsOpen stays
            // false.
            this.PortNumber = DefaultPortNumber;
            this.m_deviceSubType = localDeviceSubType;
            // A virtual device has no driver to report its version.
            this.m_commConfigVersion = ComConfigVersionV4;

            // The oscillator defaults follow the crystal values listed on ComConfigV4.Oscillator:
            // 20 MHz for 5104, 5104e and 3514, 14.7456 MHz for 3612, otherwise 7.3728 MHz.
            switch (localDeviceSubType)
            {
                case DeviceSubtype.Subtype5104:
                case DeviceSubtype.Subtype5104e:
                case DeviceSubtype.Subtype3514:
                    this.m_defaultOscillatorFrequency = 20000000;
                    break;
                case DeviceSubtype.Subtype3612:
                    this.m_defaultOscillatorFrequency = 14745600;
                    break;
                default:
                    this.m_defaultOscillatorFrequency = 7372800;
                    break;
            }

            this.m_commCfg.Oscillator = this.m_defaultOscillatorFrequency;
            // Drops the seven-character "Subtype" prefix. Subtype5104e gives "5104e".
            this.m_deviceInfo.Description = localDeviceSubType.ToString().Substring(7);
            this.m_deviceInfo.FullDescription = string.Format("Virtual Device ({0})", this.m_deviceInfo.Description);
            this.m_deviceInfo.PortName = this.PortName;
            this.m_isVirtualDevice = true;
        }

        /// <summary>
        /// Constructor.  Opens the device at the port <paramref name="portNumber"/>.
        /// </summary>
        /// <param name="portNumber">The ZentaZo device port number to open.</param>
        /// <param name="access">Access Permissions for the Communications Port</param>
        /// <param name="creationDisposition">Creation Disposition to use with the CreateFile method.</param>
        /// <remarks>
        /// The FileHandle.IsInvalid property can be used as a check to determine if the device could be opened or not.
        /// </remarks>
        public ValneNia(int portNumber, FileAccess access, FileApi.CreationDisposition creationDisposition)
        {
            this.m_isVirtualDevice = false;

            this.PortNumber = portNumber;

            // A port that cannot be opened is not an error for the caller. It leaves DeviceHandle
            // null, and GetAvailableDevices relies on that to stop probing.
            try
            {
                this.DeviceHandle = OpenPort(this.PortAddress, access, creationDisposition);
            }
            catch (FileNotFoundException)
            {
                this.DeviceHandle = null;
                // Returning here skips every driver query below, so the cached configuration,
                // hardware and timeout fields stay at their defaults.
                return; // We don't want to continue onto the code below.  This is our only fault tolerant path of code.
            }

            // The hardware configuration must be read before the oscillator is chosen, since the
            // choice depends on the reported subtype.
            this.m_commCfg = this.GetCommunicationConfiguration();
            this.GetHardwareConfiguration();
            if (this.m_hwCfg.DeviceSubtype == DeviceSubtype.Subtype5104 || this.m_hwCfg.DeviceSubtype == DeviceSubtype.Subtype5104e || this.m_hwCfg.DeviceSubtype == DeviceSubtype.Subtype3514)
            {
                this.m_defaultOscillatorFrequency = 20000000;
            }
            else if (this.m_hwCfg.DeviceSubtype == DeviceSubtype.Subtype3612)
            {
                this.m_defaultOscillatorFrequency = 14745600;
            }
            else
            {
                this.m_defaultOscillatorFrequency = 7372800;
            }
            // These calls only refresh and return values. The structures they return are not
            // stored here, so m_dcb and m_cto keep their defaults until the properties are set.
            this.GetDcbConfiguration();
            this.GetTimeouts();
        }

        /// <summary>
        /// Constructor.  Opens the device from a device information structure.
        /// </summary>
        /// <param name="info">The device information of the port to open.</param>
        /// <param name="access">Access Permissions for the Communications Port</param>
        /// <param name="creationDisposition">Creation Disposition to use with the CreateFile method.</param>
        public ValneNia(DeviceInformation info, FileAccess access, FileApi.CreationDisposition creationDisposition)
            :this(Convert.ToInt32(info.PortName.Substring(DeviceClass.Length)), FileAccess.ReadWriteAccess, FileApi.CreationDisposition.OpenExisting)
        {
            // Runs after the chained constructor has opened the port, replacing the empty device
            // information with the caller's description.
            this.m_deviceInfo = info;
        }

        /// <summary>
        /// Destructor.  Closes the open port and frees up any resources allocated.
        /// </summary>
        /// <remarks>
        /// The garbage collector automatically invokes Finalize if the consuming application neglects to close the ZentaZo Serial Device instance.
        /// </remarks>
        ~ValneNia()
        {
            // Virtual devices never hold a handle. A failed open leaves it null, so both cases are
            // skipped.
            if (!this.IsVirtualDevice && this.DeviceHandle != null)
            {
                this.DeviceHandle.Close();
            }
        }
        #endregion Constructors/Destructor

        #region Public Properties

        /// <summary>
        /// Gets the Device Handle that is open or was opened for this ZentaZo port.
        /// </summary>
        internal SafeFileHandle DeviceHandle { get; private set; }


        /// <summary>
        /// Gets and sets the communications configuration.
        /// </summary>
        /// <remarks>
        /// It is recommended to only set what is needed in the ComConfigV4 structure. 
        /// Best practice is to get the current settings with GetCommunicationConfiguration 
        /// and set only the settings that need change, use those and set the rest of the values
        /// to the retrieved value.
        /// </remarks>
        public ComConfigV4 CommunicationConfiguration
        {
            get { return GetCommunicationConfiguration(); }
            set
            {
                // A virtual device only keeps the value in memory. A real device writes it to the
                // driver and then reads it back, so the cache holds what the driver accepted
                // rather than what was requested.
                if (this.IsVirtualDevice)
                {
                    this.m_commCfg = value;
                }
                else
                {
                    this.SetCommunicationConfiguration(value);
                    this.m_commCfg = this.GetCommunicationConfiguration();
                }
            }
        }

        /// <summary>
        /// Gets the hardware configuration of the open ZentaZo port.
        /// </summary>
        /// <remarks>
        /// Will throw a VirtualDeviceException if the device is virtual.
        /// </remarks>
        public HardwareConfigurationV4 HardwareConfiguration
        {
            get
            {
                if (this.IsVirtualDevice)
                {
                    throw new VirtualDeviceException("Error, cannot get the hardware configuration of a virtual device!");
                }

                return this.m_hwCfg;
            }
        }

        /// <summary>
        /// Gets and sets settings in the Device Control Block (DCB) structure.
        /// </summary>
        /// <remarks>
        /// It is recommended to only set what is needed in the DCB structure.
        /// Best practice is to get the current settings with GetDcbConfiguration 
        /// and set only the settings that need change, and set the rest of the values
        /// to the retrieved value.
        /// </remarks>
        public FileApi.Dcb Dcb
        {
            get { return GetDcbConfiguration(); }
            set
            {
                if (this.IsVirtualDevice)
                {
                    this.m_dcb = value;
                }
                else
                {
                    this.SetDcbConfiguration(value);
                    this.m_dcb = this.GetDcbConfiguration();
                }
            }
        }

        /// <summary>
        /// Gets and sets the current port timeout settings.
        /// </summary>
        /// <remarks>
        /// It is recommended to only set what is needed in the ZentaZo_TIMEOUTS structure.
        /// Best practice is to get the current settings with GetTimeouts 
        /// and set only the settings that need change, and set the rest of the values
        /// to the retrieved value.
        /// </remarks>
        public FileApi.CommTimeouts Timeouts
        {
            get { return GetTimeouts(); }
            set
            {
                if (this.IsVirtualDevice)
                {
                    this.m_cto = value;
                }
                else
                {
                    this.SetTimeouts(value);
                    this.m_cto = this.GetTimeouts();
                }
            }
        }

        /// <summary>
        /// Indicates if the device is a virtual device.
        /// </summary>
        /// <remarks>
        /// A virtual device is one that does not really correspond to hardware on the PC. The virtual device is a
        /// way to possibly generate ComConfigV4 structures in the absence of having hardware available, for example, and other
        /// useful code segments.
        /// </remarks>
        public bool IsVirtualDevice
        {
            get { return this.m_isVirtualDevice; }
        }

        /// <summary>
        /// Returns the full device description if this device is an actual device, otherwise this is a virtual device and the device subtype (model) is returned.
        /// </summary>
        public string Description
        {
            get { return this.m_deviceInfo.FullDescription; }
        }

        /// <summary>
        /// Gets or sets the port number.
        /// </summary>
        public int PortNumber { get; set; }

        /// <summary>
        /// Gets the port name based on the port number (such as ZentaZo0).
        /// </summary>
        public string PortName
        {
            get { return string.Format("{0}{1}", DeviceClass, PortNumber); }
        }

        /// <summary>
        /// Gets the file address of the device.
        /// </summary>
        /// <remarks>
        /// Valid address prefix are \\\\.\\ and\\\\?\\.
        /// </remarks>
        public string PortAddress
        {
            get { return string.Format("{0}{1}{2}", AddressPrefix, DeviceClass, PortNumber); }
        }

        /// <summary>
        /// Whether the device successfully opened or not.
        /// </summary>
        public bool IsOpen
        {
            get
            {
                // A virtual device always reports closed, even though no handle check applies to
                // it.
                if (this.DeviceHandle == null || this.DeviceHandle.IsClosed || this.DeviceHandle.IsInvalid || this.IsVirtualDevice)
                { return false; }

                return true;
            }
        }

        /// <summary>
        /// Gets the device subtype.
        /// </summary>
        /// <remarks>If this is a virtual device, the value is known at construction time.</remarks>
        public DeviceSubtype DeviceType
        {
            get
            {
                if (!this.IsVirtualDevice)
                {
                    return this.m_hwCfg.DeviceSubtype;
                }

                return this.m_deviceSubType;
            }
        }

        /// <summary>
        /// The version of the ZentaZo_ComConfigV?? structure that the device driver supports.
        /// </summary>
        /// <remarks>If this is a virtual device, the value is known at construction time.</remarks>
        public uint CommConfigVersion
        {
            get { return this.IsVirtualDevice ? this.m_commConfigVersion : this.m_commCfg.ConfigVersion; }
        }

        /// <summary>
        /// Gets the modem status as returned from GetModemStatus windows API method.
        /// </summary>
        public int ModemStatus
        {
            get
            {
                uint modemStatus;
                // Returns the raw modem-status bits from GetCommModemStatus, reinterpreted as int.
                if (!FileApi.GetCommModemStatus(this.DeviceHandle, out modemStatus))
                {
                    int lastError = FileApi.GetLastError();
                    throw new Exception(string.Format("Error {0} from GetCommModemStatus", lastError));
                }
                return (int)modemStatus;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Helper method for opening a port.
        /// </summary>
        /// <param name="portAddressParam">The file address of the port.</param>
        /// <param name="access">Access Permissions for the Communications Port</param>
        /// <param name="creationDisposition">Creation Disposition to use with the CreateFile method.</param>
        /// <returns>The handle of the opened port.</returns>
        private SafeFileHandle OpenPort(string portAddressParam, FileAccess access,
            FileApi.CreationDisposition creationDisposition)
        {
            if (this.IsVirtualDevice)
            {
                throw new VirtualDeviceException("Error, cannot open a virtual device!");
            }

            // Share mode 0 opens the port exclusively, so a second open of the same port fails
            // while this handle lives. 128 is FILE_ATTRIBUTE_NORMAL.
            SafeFileHandle deviceHdl = FileApi.CreateFile(portAddressParam, (uint)access, 0, IntPtr.Zero, (uint)creationDisposition, 128, IntPtr.Zero);

            if (deviceHdl.IsInvalid)
            {
                int lastError = FileApi.GetLastError();

                // FileNotFoundException is the signal the opening constructor catches. Any other
                // exception type would escape the constructor.
                throw new FileNotFoundException(string.Format("Error {0}, Unable to open ZentaZo port!", lastError));
            }

            return deviceHdl;
        }

        /// <summary>
        /// Closes the open port associated with this device.  After this method completes, the value of the DeviceHandle must be verified that the DeviceHandle.IsInvalid is true or False.
        /// </summary>
        public void ClosePort()
        {
            // A virtual device or a failed open has no handle. SafeHandle.Close may be called again
            // without harm, and the IsClosed check avoids the extra call.
            if (this.DeviceHandle != null && !this.DeviceHandle.IsClosed)
            {
                this.DeviceHandle.Close();
            }
        }

        /// <summary>
        /// Gets the Device Control Block (DCB) structure configuration for this port.
        /// </summary>
        /// <returns>DeviceControlBlock</returns>
        private FileApi.Dcb GetDcbConfiguration()
        {
            if (this.IsVirtualDevice)
            {
                return this.m_dcb;
            }

            FileApi.Dcb dcb = new FileApi.Dcb();

            if (!FileApi.GetCommState(this.DeviceHandle, ref dcb))
            {
                int lastError = FileApi.GetLastError();
                throw new Exception(string.Format("Error {0} from GetCommState", lastError));
            }

            return dcb;
        }

        /// <summary>
        /// Get the communications configuration... uses ioctls SSI_GET_COMM_CONFIG_V3.
        /// </summary>
        /// <returns>Returns the ComConfigV4 structure.</returns>
        private ComConfigV4 GetCommunicationConfiguration()
        {
            if (this.IsVirtualDevice)
            {
                return this.m_commCfg;
            }

            ComConfigV4 commCfg = new ComConfigV4();

            ComConfigV4 requestCommCfg = new ComConfigV4();
            // The same size is used for the request and the reply, because the driver fills a
            // structure of the same shape it receives.
            int commCfgSize = Marshal.SizeOf(commCfg);

            int bytesReturned = 0;

            // The request is an empty structure. Only the output buffer carries data back.
            if (!FileApi.DeviceIoControl(this.DeviceHandle, Ioctls.GetComConfig, ref requestCommCfg, commCfgSize, ref commCfg, commCfgSize, ref bytesReturned, IntPtr.Zero))
            {
                int lastError = FileApi.GetLastError();
                throw new Exception(string.Format("Error {0} from GetCommunicationConfiguration", lastError));
            }

            return commCfg;
        }

        /// <summary>
        /// Gets the hardware configuration (uses ioctls SSI_GET_HW_CFG_V3).
        /// </summary>
        private void GetHardwareConfiguration()
        {
            if (this.IsVirtualDevice)
            {
                throw new VirtualDeviceException("Error, cannot get the hardware configuration of a virtual device!");
            }

            // The call fills the field directly through the ref argument, so the cached hardware
            // configuration is replaced only by this IOCTL.
            this.m_hwCfg = new HardwareConfigurationV4();

            HardwareConfigurationV4 hwCfgRequest = new HardwareConfigurationV4();

            int hwcfgSize = Marshal.SizeOf(this.m_hwCfg);

            int szReturned = 0;

            if (!FileApi.DeviceIoControl(this.DeviceHandle, Ioctls.GetHwCfg, ref hwCfgRequest, hwcfgSize, ref this.m_hwCfg, hwcfgSize, ref szReturned, IntPtr.Zero))
            {
                int lastError = FileApi.GetLastError();
                throw new Exception(string.Format("Error {0} from {1}", lastError, Ioctls.GetComConfig));
            }
        }

        /// <summary>
        /// Gets the port timeout parameters for a .NET serial port object.
        /// </summary>
        /// <returns>Returns a FileApi.CommTimeouts object.</returns>
        private FileApi.CommTimeouts GetTimeouts()
        {
            if (this.IsVirtualDevice)
            {
                return this.m_cto;
            }

            FileApi.CommTimeouts cto = new FileApi.CommTimeouts();
            if (!FileApi.GetCommTimeouts(this.DeviceHandle, ref cto))
            {
                int lastError = FileApi.GetLastError();
                throw new Exception(string.Format("Error {0} from GetCommTimeouts", lastError));
            }

            return cto;
        }

        /// <summary>
        /// Sets the Device Control Block (DCB) structure used with the particular port.
        /// </summary>
        /// <param name="newDcb">The new Device Control Block (DCB) structure FileApi.Dcb.</param>
        private void SetDcbConfiguration(FileApi.Dcb newDcb)
        {
            if (!FileApi.SetCommState(this.DeviceHandle, ref newDcb))
            {
                int lastError = FileApi.GetLastError();
                throw new Exception(string.Format("Error {0} from SetCommState\n", lastError));
            }
        }

        /// <summary>
        /// Sets the communications configuration... uses ioctl SSI_Set_COMM_CONFIG_V3.
        /// </summary>
        /// <param name="commCfg">The configuration to set.</param>
        private void SetCommunicationConfiguration(ComConfigV4 commCfg)
        {
            if (this.IsVirtualDevice)
            {
                this.m_commCfg = commCfg;
            }

            ComConfigV4 returnedCommCfg = new ComConfigV4();
            int commCfgSize = Marshal.SizeOf(commCfg);

            int bytesReturned = 0;

            // The reply buffer is required by the call but is not read afterwards.
            if (!FileApi.DeviceIoControl(this.DeviceHandle, Ioctls.SetComConfig, ref commCfg, commCfgSize, ref returnedCommCfg, commCfgSize, ref bytesReturned, IntPtr.Zero))
            {
                int lastError = FileApi.GetLastError();
                throw new Exception(string.Format("Error {0} from SetCommunicationConfiguration", lastError));
            }
        }

        /// <summary>
        /// Uses ioctl to save the SSI_COMM_CONFIG_V3 preferably before the IOCTLs: Remote Loopback, Local Loopback, Hunt, Modify Com Idle Mode, or Modify Com Character Sync Control are performed.
        /// </summary>
        /// <param name="commCfg">The configuration to save.</param>
        public void SaveCommunicationConfiguration(ComConfigV4 commCfg)
        {
            if (this.IsVirtualDevice)
            {
                throw new VirtualDeviceException("Error cannot save the communication configuration of a virtual device!");
            }

            ComConfigV4 returnedCommCfg = new ComConfigV4();
            int commCfgSize = Marshal.SizeOf(commCfg);

            int bytesReturned = 0;

            // Saving stores the passed structure as the device default. It does not first apply it
            // as the current setting.
            if (!FileApi.DeviceIoControl(this.DeviceHandle, Ioctls.SaveComConfig, ref commCfg, commCfgSize, ref returnedCommCfg, commCfgSize, ref bytesReturned, IntPtr.Zero))
            {
                int lastError = FileApi.GetLastError();
                throw new Exception(string.Format("Error {0} from DeviceIoControl", lastError));
            }
        }

        /// <summary>
        /// Sets the port timeout settings.
        /// </summary>
        private void SetTimeouts(FileApi.CommTimeouts cto)
        {
            if (!FileApi.SetCommTimeouts(this.DeviceHandle, ref cto))
            {
                int lastError = FileApi.GetLastError();
                throw new Exception(string.Format("Error {0} from SetCommTimeouts\n", lastError));
            }
        }

        /// <summary>
        /// Clears Request to Transmit (RTS).
        /// </summary>
        /// <returns>True if the function succeeded.</returns>
        public bool ClearRts()
        {
            // EscapeCommFunction returns false on failure. The Win32 error is not read here, so
            // callers only learn success or failure.
            return FileApi.EscapeCommFunction(this.DeviceHandle, FileApi.ModemControlFunctions.ClrRts);
        }

        /// <summary>
        /// Sets Request To Transmit (RTS).
        /// </summary>
        /// <returns>True if the function succeeded.</returns>
        public bool SetRts()
        {
            return FileApi.EscapeCommFunction(this.DeviceHandle, FileApi.ModemControlFunctions.SetRts);
        }

        /// <summary>
        /// Clears DTR.
        /// </summary>
        /// <returns>True if the function succeeded.</returns>
        public bool ClearDtr()
        {
            return FileApi.EscapeCommFunction(this.DeviceHandle, FileApi.ModemControlFunctions.ClrDtr);
        }

        /// <summary>
        /// Sets DTR. 
        /// </summary>
        /// <returns>True if the function succeeded.</returns>
        public bool SetDtr()
        {
            return FileApi.EscapeCommFunction(this.DeviceHandle, FileApi.ModemControlFunctions.SetDtr);
        }

        /// <summary>
        /// Gets the Default configurations for supported framing types.
        /// </summary>
        /// <param name="framingType">The framing type (Specifically Sdlc, CharacterSync, CharacterSyncISO1745, ZentaZo_FRAMING_CHARACTER_SYNC_ISO2111, ZentaZo_FRAMING_CHARACTER_SYNC_NAH, ExternalSync, Raw, or Async) to retrieve the default.</param>
        /// <returns>Framing type default configuration.</returns>
        public ComConfigV4 GetDefaultsForFramingType(Framing framingType)
        {
            ComConfigV4 defaultCfg = new ComConfigV4();

            // Every default carries version 4 and the oscillator chosen for this device's subtype,
            // so these two fields are set for any framing value.
            defaultCfg.ConfigVersion = ComConfigVersionV4;
            defaultCfg.Oscillator = this.m_defaultOscillatorFrequency;

            // Framing values without a case, such as Unspecified, return a structure with only the
            // version and oscillator set.
            switch (framingType)
            {
                case Framing.Sdlc:
                    defaultCfg.Electrical = Electrical.RS232;
                    defaultCfg.Framing = Framing.Sdlc;
                    defaultCfg.CharacterSize = 8;
                    defaultCfg.PreTxDelayTime = 0;
                    defaultCfg.PostTxDelayTime = 0;
                    defaultCfg.Loopback = false;
                    defaultCfg.Echo = false;
                    defaultCfg.RsetSource = TimingSource.Rset;
                    defaultCfg.TsetSource = TimingSource.Brg;
                    defaultCfg.TsetFromHere = true;
                    defaultCfg.BitRate = 9600; // 9600bps
                    defaultCfg.BrgSourceFromRset = false;
                    defaultCfg.CrcPolynomial = Crc.None;
                    defaultCfg.IdleMode = IdleMode.Sync;
                    defaultCfg.ClockEncoding = ClockEncodingMethod.None;
                    defaultCfg.DpllBaseFromRset = false;
                    defaultCfg.SyncCharacterSize = 8;
                    defaultCfg.SdlcAddressMode = AddressMode.FromAny;
                    defaultCfg.PreambleLength = 0;
                    defaultCfg.PreamblePattern = PreamblePattern.Zeroes;
                    defaultCfg.DirCon = Dircon.FullDuplex;
                    break;
                case Framing.CharacterSync:
                case Framing.CharacterSyncISO1745:
                case Framing.CharacterSyncISO2111:
                case Framing.CharacterSyncNAH:
                    defaultCfg.Electrical = Electrical.RS232;
                    defaultCfg.Framing = framingType;
                    defaultCfg.CharacterSize = 8;
                    defaultCfg.PreTxDelayTime = 0;
                    defaultCfg.PostTxDelayTime = 0;
                    defaultCfg.Loopback = false;
                    defaultCfg.Echo = false;
                    defaultCfg.RsetSource = TimingSource.Rset;
                    defaultCfg.TsetSource = TimingSource.Brg;
                    defaultCfg.TsetFromHere = true;
                    defaultCfg.BitRate = 9600; // 9600bps
                    defaultCfg.BrgSourceFromRset = false;
                    defaultCfg.CrcPolynomial = Crc.None;
                    defaultCfg.IdleMode = IdleMode.Sync;
                    defaultCfg.ClockEncoding = ClockEncodingMethod.None;
                    defaultCfg.DpllBaseFromRset = false;
                    // Sixteen bits holds the two sync characters given below.
                    defaultCfg.SyncCharacterSize = 16;
                    defaultCfg.SyncCharacter = 0x1610; // SYN SYN
                    defaultCfg.SdlcAddressMode = AddressMode.FromAny;
                    defaultCfg.PreamblePattern = PreamblePattern.Ones;
                    defaultCfg.DirCon = Dircon.FullDuplex;
                    break;
                case Framing.ExternalSync:
                case Framing.Raw:
                    defaultCfg.Electrical = Electrical.RS232;
                    defaultCfg.Framing = framingType;
                    defaultCfg.CharacterSize = 8;
                    defaultCfg.TsetFromHere = false;
                    defaultCfg.PreTxDelayTime = 0;
                    defaultCfg.PostTxDelayTime = 0;
                    defaultCfg.Loopback = false;
                    defaultCfg.Echo = false;
                    defaultCfg.RsetSource = TimingSource.Rset;
                    defaultCfg.TsetSource = TimingSource.Brg;
                    defaultCfg.TsetFromHere = true;
                    defaultCfg.BitRate = 9600; // 9600bps
                    defaultCfg.BrgSourceFromRset = false;
                    defaultCfg.CrcPolynomial = Crc.None;
                    defaultCfg.IdleMode = IdleMode.Sync;
                    defaultCfg.ClockEncoding = ClockEncodingMethod.None;
                    defaultCfg.DpllBaseFromRset = false;
                    // External sync and raw modes send no sync pattern, so both its size and value
                    // are zero.
                    defaultCfg.SyncCharacterSize = 0;
                    defaultCfg.SyncCharacter = 0;
                    defaultCfg.SdlcAddressMode = AddressMode.FromAny;
                    defaultCfg.PreamblePattern = PreamblePattern.Ones;
                    defaultCfg.DirCon = Dircon.FullDuplex;
                    break;
                case Framing.Async:
                    defaultCfg.Electrical = Electrical.RS232;
                    defaultCfg.Framing = Framing.Async;
                    defaultCfg.CharacterSize = 8; // 8bit    
                    defaultCfg.TsetFromHere = false;
                    defaultCfg.PreTxDelayTime = 0;
                    defaultCfg.PostTxDelayTime = 0;
                    defaultCfg.Loopback = false;
                    defaultCfg.Echo = false;
                    // Async derives both the receive and transmit clocks from the baud rate
                    // generator, unlike the synchronous modes, which take the receive clock from
                    // RSET.
                    defaultCfg.RsetSource = TimingSource.Brg;
                    defaultCfg.TsetSource = TimingSource.Brg;
                    defaultCfg.TsetFromHere = false;
                    defaultCfg.BitRate = 9600; // 9600bps
                    defaultCfg.BrgSourceFromRset = false;
                    defaultCfg.CrcPolynomial = Crc.None;
                    defaultCfg.IdleMode = IdleMode.Sync;
                    defaultCfg.ClockEncoding = ClockEncodingMethod.None;
                    defaultCfg.DpllBaseFromRset = false;
                    defaultCfg.SyncCharacterSize = 0;
                    defaultCfg.SyncCharacterSize = 0;
                    defaultCfg.SdlcAddressMode = AddressMode.FromAny;
                    defaultCfg.PreamblePattern = PreamblePattern.Ones;
                    defaultCfg.DirCon = Dircon.FullDuplex;
                    break;
                default:
                    break;
            }

            return defaultCfg;
        }

        /// <summary>
        /// Restores the ZentaZo Serial Port Adapter back to its factory default settings.
        /// </summary>
        public void RestoreFactoryDefaults()
        {
            ComConfigV4 commCfg = new ComConfigV4();
            commCfg.ConfigVersion = ComConfigVersionV4;
            commCfg.Oscillator = this.m_defaultOscillatorFrequency;

            // These are the fields the factory state defines. All others stay zero from the new
            // structure.
            commCfg.Electrical = Electrical.HighZ;
            commCfg.Framing = Framing.Sdlc;
            commCfg.ClockEncoding = ClockEncodingMethod.None;
            commCfg.SdlcAddressMode = AddressMode.FromAny;
            commCfg.SdlcAddress = 0xFF;
            commCfg.SdlcFlagsShareZero = true;
            commCfg.RsetSource = TimingSource.Brg;
            commCfg.TsetSource = TimingSource.Brg;
            commCfg.TsetFromHere = false;
            commCfg.DpllBaseFromRset = false;
            commCfg.PreTxDelayTime = 0;
            commCfg.PostTxDelayTime = 0;
            commCfg.CrcPresetOnes = true;
            commCfg.CrcPolynomial = Crc.Ccitt;
            commCfg.SyncCharacterSize = 16;
            // Code 0 means 1.0 stop bit.
            commCfg.StopBits = 0;
            commCfg.CharacterSize = 8;
            commCfg.Parity = Convert.ToByte(FileApi.Parity.None);
            commCfg.IdleMode = IdleMode.Sync;
            commCfg.Loopback = false;
            commCfg.BitRate = 19200; // = 19200 bps
            commCfg.BrgSourceFromRset = false;
            commCfg.PreamblePattern = PreamblePattern.Ones;
            commCfg.PreambleLength = 0;
            commCfg.DirCon = Dircon.FullDuplex;

            // Applying through the property writes the configuration to the driver and refreshes
            // the cache. Saving afterwards makes the same values the stored default. On a virtual
            // device the property succeeds but the save throws VirtualDeviceException.
            this.CommunicationConfiguration = commCfg;
            this.SaveCommunicationConfiguration(commCfg);

        }

        /// <summary>
        /// Get collection of available ZentaZo Serial Port Adapters.
        /// </summary>
        /// <returns>Collection of available ZentaZo PCI Serial Adapters.</returns>
        public static ArrayList GetAvailableDevices()
        {
            ArrayList availableDevices = new ArrayList();
            ValneNia currentDevice;
            int testIndex = 0;
            // Probes ports 0, 1, 2, ... and stops at the first one that does not open. A missing
            // number therefore hides every port above it.
            do
            {
                // Each probe opens the port exclusively, so an open probe is closed again once its
                // hardware configuration is read.
                currentDevice = new ValneNia(testIndex, FileAccess.ReadWriteAccess, FileApi.CreationDisposition.OpenExisting);

                if (currentDevice.DeviceHandle != null)
                {
                    currentDevice.GetHardwareConfiguration();
                    DeviceInformation di = new DeviceInformation()
                    {
                        PortName = string.Format("{0}{1}", DeviceClass, testIndex),
                        Description = currentDevice.DeviceType.ToString().TrimStart("Subtype".ToCharArray())
                    };
                    availableDevices.Add(di);
                    currentDevice.ClosePort();
                }

                testIndex++;
            } while (currentDevice.DeviceHandle != null);

            // The WMI lookup runs only when at least one port opened, and it only fills in
            // FullDescription.
            if (availableDevices.Count > 0)
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("select * from Win32_PnPEntity where Manufacturer = \"SLS\"");

                foreach (ManagementObject mObject in searcher.Get())
                {
                    if (mObject != null )
                    {
                        foreach (PropertyData item in mObject.Properties)
                        {
                            if (item.Name.Equals("Description"))
                            {
                                // Takes the four characters after the last '(' in the description
                                // as the model number, which must equal a trimmed subtype name to
                                // match. The text must have at least four characters after that
                                // '(', or Substring throws.
                                string description = ((string)item.Value).Substring(((string)item.Value).LastIndexOf('(') + 1, 4);
                                for (int i = 0; i < availableDevices.Count; i++)
                                {
                                    DeviceInformation odi = (DeviceInformation) availableDevices[i];
                                    if( odi.Description.Equals(description))
                                    {
                                        odi.FullDescription = (string)item.Value;
                                        // DeviceInformation is a struct, so the ArrayList holds a
                                        // boxed copy. The changed copy must be stored back, or the
                                        // update is lost.
                                        availableDevices[i] = odi;
                                    }
                                }
                            }
                        }
                    }
                }

            }
            return availableDevices;
        }

        /// <summary>
        /// Returns FullDescription, which is null for an opened port until device information is
        /// supplied.
        /// </summary>
        public override string ToString()
        {
            return this.Description;
        }

        public static void SerializeToXML(ValneNia device, string filename)
        {
            // XmlSerializer writes only public read-write members. Derived properties such as
            // PortName and IsOpen are not written.
            XmlSerializer serializer = new XmlSerializer(typeof(ValneNia));

            // The writer is closed whether or not Serialize completes.
            TextWriter writer = new StreamWriter(filename);
            try
            {
                serializer.Serialize(writer, device);
            }
            finally
            {
                writer.Close();
            }
        }
        #endregion Public Methods
    }
}
