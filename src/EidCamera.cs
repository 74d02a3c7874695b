using System;
using System.Collections.Generic;
using System.Runtime.InteropServices; 

namespace EasyIDSDK_Net
{
    /// <summary>
    /// EasyID camera class
    /// </summary>
    public class EidCamera
    {
        #region Constants
        // Error codes
        public static int eidErrorOK                        = 0;
        public static int eidErrorUnknown                   = 1;
        public static int eidErrorInternalError             = 2;
        public static int eidErrorInvalidParameter          = 3;
        public static int eidErrorNotConnected              = 4;
        public static int eidErrorNotFound                  = 5;
        public static int eidErrorTimeout                   = 6;
        public static int eidErrorNotImplemented            = 7;
        public static int eidErrorRepeatOperation           = 8;
        public static int eidErrorNullPtr                   = 9;
        public static int eidErrorReadDataFail              = 10;
        public static int eidErrorWriteDataFail             = 11;
        public static int eidErrorDataCheckFail             = 12;
        public static int eidErrorImageSizeError            = 13;
        public static int eidErrorImageTypeError            = 14;
        public static int eidErrorImageDataTypeError        = 15;
        public static int eidErrorSerializeFail             = 16;
        public static int eidErrorDeserializeFail           = 17;
        public static int eidErrorOpenFileFail              = 18;
        public static int eidErrorWriteFileFail             = 19;
        public static int eidErrorInvalidHandle             = 20;
        public static int eidErrorInsufficientBuffer        = 21;

        // String length
        private const int EID_INFO_STR_LEN              = 64;

        // Define epixel type
        private const int EID_GVSP_PIX_MONO             = 0x01000000;
        private const int EID_GVSP_PIX_COLOR            = 0x02000000;
        /// <summary>
        /// The unchecked cast is needed because 0x80000000 is above int.MaxValue. As an int it
        /// reads as a negative value with only the top bit set.
        /// </summary>
        private const int EID_GVSP_PIX_CUSTOM           = unchecked((int)0x80000000);
        /// <summary>
        /// Masks the top byte, which holds the mono, color or custom flag of a pixel format. For
        /// example, 0x02180014 masked gives 0x02000000, which is color.
        /// </summary>
        private const int EID_GVSP_PIX_COLOR_MASK       = unchecked((int)0xFF000000);

        // Define epixel bits
        private const int EID_PIX_OCCUPY1BIT            = (1 << 16);
        private const int EID_PIX_OCCUPY2BIT            = (2 << 16);
        private const int EID_PIX_OCCUPY4BIT            = (4 << 16);
        private const int EID_PIX_OCCUPY8BIT            = (8 << 16);
        /// <summary>
        /// Twelve bits per pixel covers the packed 10 and 12 bit formats and the 4:1:1 YUV layouts,
        /// where pixels share chroma samples.
        /// </summary>
        private const int EID_PIX_OCCUPY12BIT           = (0xC << 16);
        private const int EID_PIX_OCCUPY16BIT           = (0x10 << 16);
        private const int EID_PIX_OCCUPY24BIT           = (0x18 << 16);
        private const int EID_PIX_OCCUPY32BIT           = (0x20 << 16);
        private const int EID_PIX_OCCUPY36BIT           = (0x24 << 16);
        private const int EID_PIX_OCCUPY48BIT           = (0x30 << 16);
        #endregion

        #region Enumerations
        /// <summary>
        /// Device interface type
        /// </summary>
        public enum EidInterfaceType
        {
            eidInterfaceTypeUnknown = 0,
            eidInterfaceTypeGige    = 1,
            eidInterfaceTypeUsb     = 2,
            /// <summary>
            /// Used as the filter for eidEnumDevices_Net, which takes a uint. Casting -1 gives
            /// 0xFFFFFFFF, which has every interface bit set.
            /// </summary>
            eidInterfaceTypeAll     = -1
        };
        
        /// <summary>
        /// Device type
        /// </summary>
        public enum EidDeviceType
        {
            eidDeviceTypeUnknown = 0,
            eidDeviceTypeGige    = 1,
            eidDeviceTypeUSB     = 2
        };
        
        /// <summary>
        /// Device data type used to create device
        /// </summary>
        public enum EidDeviceDataType
        {
            /// <summary>
            /// Selects how eidCreateDevice_Net interprets its data string, so the string must match
            /// the kind named here.
            /// </summary>
            eidDeviceDataTypeID      = 0,     //!< Device ID (e.g. Ethernet device ID is MAC address or serial number, USB device ID is serial number)
            eidDeviceDataTypeSN      = 1,     //!< Device serial number
            eidDeviceDataTypeIP      = 2,     //!< Device IP address
            eidDeviceDataTypeMAC     = 3,     //!< Device MAC address
        };
        
        /// <summary>
        /// Feature type
        /// </summary>
        public enum EidFeatureType
        {
            eidFeatureTypeUnknown   = 0,    //!< Unknown type
            eidFeatureTypeInt       = 1,    //!< The data type of feature value is integer
            eidFeatureTypeFloat     = 2,    //!< The data type of feature value is floating
            eidFeatureTypeEnum      = 3,    //!< The data type of feature value is enumeration 
            eidFeatureTypeBool      = 4,    //!< The data type of feature value is Boolean
            eidFeatureTypeString    = 5,    //!< The data type of feature value is a character string
            eidFeatureTypeCommand   = 6,    //!< Command
            eidFeatureTypeGroup     = 7,    //!< Feature group
        }
        
        /// <summary>
        /// Pixel format supported by EasyID
        /// </summary>
        public enum EidPixelFormat
        {
            /// <summary>
            /// Each value packs three parts: the top byte holds the color class, bits 16 to 23 hold
            /// the bits per pixel, and the low 16 bits hold an index. Mono8 is 0x01000000 |
            /// 0x00080000 | 0x0001, which is 0x01080001.
            /// </summary>
            eidPixelUnknwon = -1,

            eidPixelMono1p = EID_GVSP_PIX_MONO | EID_PIX_OCCUPY1BIT | 0x0037,
            eidPixelMono2p = EID_GVSP_PIX_MONO | EID_PIX_OCCUPY2BIT | 0x0038,
            eidPixelMono4p = EID_GVSP_PIX_MONO | EID_PIX_OCCUPY4BIT | 0x0039,
            eidPixelMono8 = EID_GVSP_PIX_MONO | EID_PIX_OCCUPY8BIT | 0x0001,
            eidPixelMono8S = EID_GVSP_PIX_MONO | EID_PIX_OCCUPY8BIT | 0x0002,
            eidPixelMono10 = EID_GVSP_PIX_MONO | EID_PIX_OCCUPY16BIT | 0x0003,
            eidPixelMono10Packed = EID_GVSP_PIX_MONO | EID_PIX_OCCUPY12BIT | 0x0004,
            eidPixelMono12 = EID_GVSP_PIX_MONO | EID_PIX_OCCUPY16BIT | 0x0005,
            eidPixelMono12Packed = EID_GVSP_PIX_MONO | EID_PIX_OCCUPY12BIT | 0x0006,
            eidPixelMono14 = EID_GVSP_PIX_MONO | EID_PIX_OCCUPY16BIT | 0x0025,
            eidPixelMono16 = EID_GVSP_PIX_MONO | EID_PIX_OCCUPY16BIT | 0x0007,

            /// <summary>
            /// Bayer formats carry the mono flag because each pixel stores a single sample before
            /// demosaicing.
            /// </summary>
            eidPixelBayGR8 = EID_GVSP_PIX_MONO | EID_PIX_OCCUPY8BIT | 0x0008,
            eidPixelBayRG8 = EID_GVSP_PIX_MONO | EID_PIX_OCCUPY8BIT | 0x0009,
            eidPixelBayGB8 = EID_GVSP_PIX_MONO | EID_PIX_OCCUPY8BIT | 0x000A,
            eidPixelBayBG8 = EID_GVSP_PIX_MONO | EID_PIX_OCCUPY8BIT | 0x000B,
            eidPixelBayGR10 = EID_GVSP_PIX_MONO | EID_PIX_OCCUPY16BIT | 0x000C,
            eidPixelBayRG10 = EID_GVSP_PIX_MONO | EID_PIX_OCCUPY16BIT | 0x000D,
            eidPixelBayGB10 = EID_GVSP_PIX_MONO | EID_PIX_OCCUPY16BIT | 0x000E,
            eidPixelBayBG10 = EID_GVSP_PIX_MONO | EID_PIX_OCCUPY16BIT | 0x000F,
            eidPixelBayGR12 = EID_GVSP_PIX_MONO | EID_PIX_OCCUPY16BIT | 0x0010,
            eidPixelBayRG12 = EID_GVSP_PIX_MONO | EID_PIX_OCCUPY16BIT | 0x0011,
            eidPixelBayGB12 = EID_GVSP_PIX_MONO | EID_PIX_OCCUPY16BIT | 0x0012,
            eidPixelBayBG12 = EID_GVSP_PIX_MONO | EID_PIX_OCCUPY16BIT | 0x0013,
            eidPixelBayGR10Packed = EID_GVSP_PIX_MONO | EID_PIX_OCCUPY12BIT | 0x0026,
            eidPixelBayRG10Packed = EID_GVSP_PIX_MONO | EID_PIX_OCCUPY12BIT | 0x0027,
            eidPixelBayGB10Packed = EID_GVSP_PIX_MONO | EID_PIX_OCCUPY12BIT | 0x0028,
            eidPixelBayBG10Packed = EID_GVSP_PIX_MONO | EID_PIX_OCCUPY12BIT | 0x0029,
            eidPixelBayGR12Packed = EID_GVSP_PIX_MONO | EID_PIX_OCCUPY12BIT | 0x002A,
            eidPixelBayRG12Packed = EID_GVSP_PIX_MONO | EID_PIX_OCCUPY12BIT | 0x002B,
            eidPixelBayGB12Packed = EID_GVSP_PIX_MONO | EID_PIX_OCCUPY12BIT | 0x002C,
            eidPixelBayBG12Packed = EID_GVSP_PIX_MONO | EID_PIX_OCCUPY12BIT | 0x002D,
            eidPixelBayGR16 = EID_GVSP_PIX_MONO | EID_PIX_OCCUPY16BIT | 0x002E,
            eidPixelBayRG16 = EID_GVSP_PIX_MONO | EID_PIX_OCCUPY16BIT | 0x002F,
            eidPixelBayGB16 = EID_GVSP_PIX_MONO | EID_PIX_OCCUPY16BIT | 0x0030,
            eidPixelBayBG16 = EID_GVSP_PIX_MONO | EID_PIX_OCCUPY16BIT | 0x0031,

            /// <summary>
            /// From here on the color flag is set. RGB8 is 0x02000000 | 0x00180000 | 0x0014, which
            /// is 0x02180014.
            /// </summary>
            eidPixelRGB8 = EID_GVSP_PIX_COLOR | EID_PIX_OCCUPY24BIT | 0x0014,
            eidPixelBGR8 = EID_GVSP_PIX_COLOR | EID_PIX_OCCUPY24BIT | 0x0015,
            eidPixelRGBA8 = EID_GVSP_PIX_COLOR | EID_PIX_OCCUPY32BIT | 0x0016,
            eidPixelBGRA8 = EID_GVSP_PIX_COLOR | EID_PIX_OCCUPY32BIT | 0x0017,
            eidPixelRGB10 = EID_GVSP_PIX_COLOR | EID_PIX_OCCUPY48BIT | 0x0018,
            eidPixelBGR10 = EID_GVSP_PIX_COLOR | EID_PIX_OCCUPY48BIT | 0x0019,
            eidPixelRGB12 = EID_GVSP_PIX_COLOR | EID_PIX_OCCUPY48BIT | 0x001A,
            eidPixelBGR12 = EID_GVSP_PIX_COLOR | EID_PIX_OCCUPY48BIT | 0x001B,
            eidPixelRGB16 = EID_GVSP_PIX_COLOR | EID_PIX_OCCUPY48BIT | 0x0033,
            eidPixelRGB10V1Packed = EID_GVSP_PIX_COLOR | EID_PIX_OCCUPY32BIT | 0x001C,
            eidPixelRGB10P32 = EID_GVSP_PIX_COLOR | EID_PIX_OCCUPY32BIT | 0x001D,
            eidPixelRGB12V1Packed = EID_GVSP_PIX_COLOR | EID_PIX_OCCUPY36BIT | 0X0034,
            eidPixelRGB565P = EID_GVSP_PIX_COLOR | EID_PIX_OCCUPY16BIT | 0x0035,
            eidPixelBGR565P = EID_GVSP_PIX_COLOR | EID_PIX_OCCUPY16BIT | 0X0036,

            eidPixelYUV411_8_UYYVYY = EID_GVSP_PIX_COLOR | EID_PIX_OCCUPY12BIT | 0x001E,
            eidPixelYUV422_8_UYVY = EID_GVSP_PIX_COLOR | EID_PIX_OCCUPY16BIT | 0x001F,
            eidPixelYUV422_8 = EID_GVSP_PIX_COLOR | EID_PIX_OCCUPY16BIT | 0x0032,
            eidPixelYUV8_UYV = EID_GVSP_PIX_COLOR | EID_PIX_OCCUPY24BIT | 0x0020,
            eidPixelYCbCr8CbYCr = EID_GVSP_PIX_COLOR | EID_PIX_OCCUPY24BIT | 0x003A,
            eidPixelYCbCr422_8 = EID_GVSP_PIX_COLOR | EID_PIX_OCCUPY16BIT | 0x003B,
            eidPixelYCbCr422_8_CbYCrY = EID_GVSP_PIX_COLOR | EID_PIX_OCCUPY16BIT | 0x0043,
            eidPixelYCbCr411_8_CbYYCrYY = EID_GVSP_PIX_COLOR | EID_PIX_OCCUPY12BIT | 0x003C,
            eidPixelYCbCr601_8_CbYCr = EID_GVSP_PIX_COLOR | EID_PIX_OCCUPY24BIT | 0x003D,
            eidPixelYCbCr601_422_8 = EID_GVSP_PIX_COLOR | EID_PIX_OCCUPY16BIT | 0x003E,
            eidPixelYCbCr601_422_8_CbYCrY = EID_GVSP_PIX_COLOR | EID_PIX_OCCUPY16BIT | 0x0044,
            eidPixelYCbCr601_411_8_CbYYCrYY = EID_GVSP_PIX_COLOR | EID_PIX_OCCUPY12BIT | 0x003F,
            eidPixelYCbCr709_8_CbYCr = EID_GVSP_PIX_COLOR | EID_PIX_OCCUPY24BIT | 0x0040,
            eidPixelYCbCr709_422_8 = EID_GVSP_PIX_COLOR | EID_PIX_OCCUPY16BIT | 0x0041,
            eidPixelYCbCr709_422_8_CbYCrY = EID_GVSP_PIX_COLOR | EID_PIX_OCCUPY16BIT | 0x0045,
            eidPixelYCbCr709_411_8_CbYYCrYY = EID_GVSP_PIX_COLOR | EID_PIX_OCCUPY12BIT | 0x0042,

            eidPixelRGB8Planar = EID_GVSP_PIX_COLOR | EID_PIX_OCCUPY24BIT | 0x0021,
            eidPixelRGB10Planar = EID_GVSP_PIX_COLOR | EID_PIX_OCCUPY48BIT | 0x0022,
            eidPixelRGB12Planar = EID_GVSP_PIX_COLOR | EID_PIX_OCCUPY48BIT | 0x0023,
            eidPixelRGB16Planar = EID_GVSP_PIX_COLOR | EID_PIX_OCCUPY48BIT | 0x0024
        };

        /// <summary>
        /// Available connection state
        /// </summary>
        public enum EidConnectionState
        {
            eidConnStateOffline = 0,
            eidConnStateOnline = 1
        }
        
        /// <summary>
        /// Barcode type
        /// </summary>
        public enum EidBarcodeType
        {
            /// <summary>
            /// Values from 100 up are two-dimensional symbologies. The lower values are linear
            /// barcodes.
            /// </summary>
            eidCodeTypeUnknown      = -1,
            eidCodeTypeEAN8         = 0,
            eidCodeTypeEAN13        = 1,
            eidCodeTypeCode39       = 2,
            eidCodeTypeCode93       = 3,
            eidCodeTypeCode128      = 4,
            eidCodeTypeUPCA         = 5,
            eidCodeTypeUPCE         = 6,
            eidCodeTypeITF25        = 7,
            eidCodeTypeCODABAR      = 8,
            eidCodeTypeCODE128A     = 9,
            eidCodeTypeCODE128B     = 10,
            eidCodeTypeCODE128C     = 11,
            eidCodeTypeQR           = 100,
            eidCodeTypeDM           = 101,
            eidCodeTypePDF417       = 102,
            eidCodeTypeVERICODE     = 103
        };
        
        /// <summary>
        /// Available read state
        /// </summary>
        public enum EidReadState
        {
            eidReadStateUnknown         = 0,     //!< unknown
            eidReadStateNA              = 1,     //!< Read state not available
            eidReadStateComplete        = 2,     //!< Read success
            eidReadStateNoRead          = 3,     //!< No barcode found
            eidReadStatePartial         = 4,     //!< Partial success
            eidReadStateFail            = 5,     //!< Fail
            /// <summary>
            /// The Phase states mirror the plain states from NA to Fail, each shifted by 5, and
            /// report the searching phase instead of the final result.
            /// </summary>
            eidReadStatePhaseNA         = 6,     //!< Read state not available at searching phase
            eidReadStatePhaseComplete   = 7,     //!< Success at searching phase
            eidReadStatePhaseNoRead     = 8,     //!< No barcode found at searching phase
            eidReadStatePhasePartial    = 9,     //!< Partial success at searching phase
            eidReadStatePhaseFail       = 10,    //!< Fail at searching phase
        }
        #endregion
        
        #region Structures
        /// <summary>
        /// GigE device information
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct EidGigeDeviceInfo
        {
            /// <summary>
            /// MAC address
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = EID_INFO_STR_LEN)]
            public string           macAddress;
            /// <summary>
            /// IP address
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = EID_INFO_STR_LEN)]
            public string           ipAddress;
            /// <summary>
            /// Subnet mask
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = EID_INFO_STR_LEN)]
            public string           subnetMask;
            /// <summary>
            /// Gateway address
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = EID_INFO_STR_LEN)]
            public string           defaultGateWay;
            /// <summary>
            /// Valid IP flag
            /// </summary>
            [MarshalAs(UnmanagedType.I1)]
            public bool             isIpValid;
            /// <summary>
            /// Reserved
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = (3 * 256 - 1))]
            public byte[]   chReserved;
        };
        
        /// <summary>
        /// Device information
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct EidDeviceInfo
        {
            /// <summary>
            /// Raw 1024-byte block for interface-specific data. Its size equals that of
            /// EidGigeDeviceInfo: four 64-byte strings, 1 byte for the flag and 767 reserved bytes,
            /// which totals 1024. That lets the bytes be reinterpreted as that struct for GigE
            /// devices.
            /// </summary>
            [StructLayout(LayoutKind.Explicit, Size = 1024)]
            public struct SPECIAL_INFO
            {
                /// <summary>
                /// Kept as a raw byte array at offset 0 so that more interface layouts can share
                /// the same storage.
                /// </summary>
                [FieldOffset(0)]
                [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024, ArraySubType = UnmanagedType.I1)]
                public byte[] gigeDeviceInfo;
            }

            /// <summary>
            /// Camera type
            /// </summary>
            public EidDeviceType deviceType;
            
            /// <summary>
            /// interface type
            /// </summary>
            public EidInterfaceType interfaceType;
            
            /// <summary>
            /// Camera id
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = EID_INFO_STR_LEN)]
            public string deviceID;
            
            /// <summary>
            /// Camera name
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = EID_INFO_STR_LEN)]
            public byte[] cameraName;

            /// <summary>
            /// Serial number
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = EID_INFO_STR_LEN) ]
            public string serialNumber;

            /// <summary>
            /// Vendor name
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = EID_INFO_STR_LEN)]
            public string vendorName;
            
            /// <summary>
            /// Model name
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = EID_INFO_STR_LEN)]
            public string modelName;
            
            /// <summary>
            /// Manufacture info
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = EID_INFO_STR_LEN)]
            public string manufactureInfo;
            
            /// <summary>
            /// Firmware version
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = EID_INFO_STR_LEN)]
            public string deviceVersion;
            
            /// <summary>
            /// Interface name
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
            public byte[] interfaceName;
            
            /// <summary>
            /// Reserved
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 440)]
            public byte[] reserved;
            
            /// <summary>
            /// Must remain the last field. Moving it, or resizing any ByValTStr or ByValArray field
            /// above it, shifts the layout away from the native structure.
            /// </summary>
            public SPECIAL_INFO stSpecialInfo;
        };
        
        /// <summary>
        /// List of camera information
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct EidDeviceList
        {
            /// <summary>
            /// Number of camera information
            /// </summary>
            public uint             num;
            
            /// <summary>
            /// List of camera information
            /// </summary>
            public IntPtr   infos;
            
            /// <summary>
            /// Reserved
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16 * 4)]
            public byte[]   reserved;
        };
        
        /// <summary>
        /// Integer type feature information
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct EidIntFeatureInfo
        {
            /// <summary>
            /// Current value with its allowed range and step. A valid value to write is min plus a
            /// whole multiple of inc, no greater than max.
            /// </summary>
            public long    current;
            public long    min;
            public long    max;
            public long    inc;
            
            /// <summary>
            /// Reserved
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[]   reserved;
        };
        
        /// <summary>
        /// Floating type feature information
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct EidFloatFeatureInfo
        {
            /// <summary>
            /// Floating range. It has no increment field, and unit is a short ANSI string of up to
            /// 32 bytes.
            /// </summary>
            public double   current;
            public double   min;
            public double   max;
            
            /// <summary>
            /// Feature unit
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string unit;
            
            /// <summary>
            /// Reserved
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 72)]
            public byte[]   reserved;
        };
        
        /// <summary>
        /// String type feature information
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct EidStringFeatureInfo
        {
            /// <summary>
            /// value is a fixed 256-byte buffer. maxLen reports the longest string the feature
            /// accepts.
            /// </summary>
            public uint maxLen;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128 * 2)]
            public byte[] value;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] reserved;
        }
        
        /// <summary>
        /// List of error feature
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct EidErrorList
        {
            /// <summary>
            /// Number of feature
            /// </summary>
            public uint             num;
            
            /// <summary>
            /// List of feature names
            /// </summary>
            public IntPtr   names;
            
            /// <summary>
            /// Reserved for extension
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[]   reserved;
        };
        
        /// <summary>
        /// Enum type feature entry
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct EidEnumFeatureEntry
        {
            /// <summary>
            /// Each entry pairs a numeric value, as used by eidSetEnumFeatureValue_Net, with its
            /// symbol, as used by eidSetEnumFeatureSymbol_Net.
            /// </summary>
            public ulong value;                                     //!< Value
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string                   name;                   //!< Name
        }
        
        /// <summary>
        /// Enum type feature list
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct EidEnumFeatureEntryList
        {
            /// <summary>
            /// Only the first num entries of the fixed 64-slot array are filled. The slots after
            /// them carry no data.
            /// </summary>
            public int num;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public EidEnumFeatureEntry[] entryList;
        }
        
        /// <summary>
        /// Frame information
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct EidFrameInfo
        {
            /// <summary>
            /// imageData points to imageDataLen valid bytes, and codeList to codeNum EidCodeInfo
            /// records. Both are addresses in native memory, so they are read with Marshal methods
            /// rather than accessed directly.
            /// </summary>
            public ulong        id;             //!< Frame id
            public ulong        timestamp;      //!< Timestamp
            public uint         width;          //!< Width
            public uint         height;         //!< Height
            public EidPixelFormat       format;         //!< Pixel Format
            public EidReadState         readState;      //!< Read state
            public uint         codeNum;        //!< Code number
            /// <summary>
            /// When isJpeg is set, this length is the size of the compressed stream, not width ×
            /// height × bytes per pixel.
            /// </summary>
            public uint         imageDataLen;   //!< Valid data length
            public IntPtr       imageData;      //!< Address of image data
            public IntPtr       codeList;       //!< Address of code data

            /// <summary>
            /// The flag is marshalled as one byte to match the native layout. The default four-byte
            /// BOOL would shift every field after it.
            /// </summary>
            [MarshalAs(UnmanagedType.I1)]
            public bool isJpeg;                         //!< Decodable by using jpeglib

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 255)]
            public byte[] reserved;         //!< Reserved
        };

        /// <summary>
        /// Coordinate structure
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct EidPoint
        {
            public int  x;  //!< x
            public int  y;  //!< y
        }

        /// <summary>
        /// Barcode information
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct EidCodeInfo
        {
            /// <summary>
            /// position holds exactly 4 corner points. ppm is the number of image pixels per
            /// barcode module.
            /// </summary>
            public EidBarcodeType   type;   //!< Type
            public float            ppm;    //!< Pixels per module
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public EidPoint[] position;
            /// <summary>
            /// Both pointers refer to native strings or data, so they are read through Marshal
            /// methods such as PtrToStringAnsi.
            /// </summary>
            public IntPtr   data;                               //!< Additional data
            public IntPtr   typeName;                           //!< Name of barcode type
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public byte[]   reserved;                           //!< Reserved
        };

        /// <summary>
        /// Connection information
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct EidConnectionInfo
        {
            /// <summary>
            /// Connection state
            /// </summary>
            public EidConnectionState state;

            /// <summary>
            /// Reserved for extension
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] reserved;
        };

        #endregion
        
        #region Callback functions
        /// <summary>
        /// Frame callback function
        /// </summary>
        /// <param name="frameInfo"></param>
        /// <param name="userData"></param>
        public delegate void EidFrameCallback(ref EidFrameInfo frameInfo, IntPtr userData);

        /// <summary>
        /// Connection callback function
        /// </summary>
        /// <param name="connectionInfo"></param>
        /// <param name="userData"></param>
        public delegate void EidConnectionCallback(ref EidConnectionInfo connectionInfo, IntPtr userData);
        
        /// <summary>
        /// Feature callback function
        /// </summary> 
        /// <param name="name"></param>
        /// <param name="userData"></param>
        public delegate void EidFeatureUpdateCallback(string name, IntPtr userData);
        
        /// <summary>
        /// Callback function of enuming Feature children
        /// </summary>
        /// <param name="name"></param>
        /// <param name="userData"></param>
        public delegate void EidEnumFeatureChildrenCallback(string name, IntPtr userData);
        #endregion

        /// <summary>
        /// Native camera handle. It stays IntPtr.Zero until eidCreateDevice_Net succeeds and
        /// returns to zero after eidReleaseHandle_Net. Every instance method passes it to the
        /// native side unchanged.
        /// </summary>
        private IntPtr cameraPtr;   //camera handle

        #region Function
        public EidCamera()
        {
            this.cameraPtr = IntPtr.Zero;
        }
        
        /// <summary>
        /// Get the SDK version information
        /// </summary>
        /// <returns></returns>
        public static String eidGetVersion_Net()
        {
            // The returned pointer is only copied into a managed string. No native release call
            // follows it here.
            return Marshal.PtrToStringAnsi(eidGetVersion());
        }
        
        /// <summary>
        /// Query the list of device
        /// </summary>
        /// <param name="deviceList"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static int eidEnumDevices_Net(ref EidDeviceList deviceList, uint type)
        {
            // On success, deviceList.infos points to num consecutive EidDeviceInfo records. Walk
            // them by stepping Marshal.SizeOf(typeof(EidDeviceInfo)) bytes at a time.
            return eidEnumDevices(ref deviceList, type);
        }

        /// <summary>
        /// Create and initialize a device
        /// </summary>
        /// <param name="data"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public int eidCreateDevice_Net(String data, EidDeviceDataType type)
        {
            // A handle of zero is mapped to eidErrorNullPtr. No more specific native error reaches
            // the caller on this path.
            this.cameraPtr = eidCreateDevice(data, type);
            if (this.cameraPtr == IntPtr.Zero)
            {
                return eidErrorNullPtr;
            }
            return eidErrorOK;
        }

        /// <summary>
        /// Release device handle created by eidCreateDevice_Net
        /// </summary>
        public void eidReleaseHandle_Net()
        {
            // Setting the handle back to zero makes repeated calls harmless, and later calls then
            // pass a zero handle to the native side.
            if (this.cameraPtr != IntPtr.Zero)
            {
                eidReleaseHandle(this.cameraPtr);
                this.cameraPtr = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Get the device information
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public int eidGetDeviceInfo_Net(ref EidDeviceInfo info)
        {
            return eidGetDeviceInfo(this.cameraPtr, ref info);
        }
        
        /// <summary>
        /// Open connection
        /// </summary>
        /// <returns></returns>
        public int eidOpenDevice_Net()
        {
            return eidOpenDevice(this.cameraPtr);
        }

        /// <summary>
        /// Close connection
        /// </summary>
        /// <returns></returns>
        public int eidCloseDevice_Net()
        {
            return eidCloseDevice(this.cameraPtr);
        }

        /// <summary>
        /// Querty whether the connection has been established
        /// </summary>
        /// <returns></returns>
        public bool eidIsDeviceOpen_Net()
        {
            return eidIsDeviceOpen(this.cameraPtr);
        }

        /// <summary>
        /// Force to allocate IP address
        /// </summary>
        /// <param name="ipAddr"></param>
        /// <param name="subnetMask"></param>
        /// <param name="gateway"></param>
        /// <returns></returns>
        public int eidForceIpAddress_Net(String ipAddr, String subnetMask, String gateway)
        {
            return eidForceIpAddress(this.cameraPtr, ipAddr, subnetMask, gateway);
        }

        /// <summary>
        /// Download camera XML file to select the path
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public int eidDownloadGenICamXML_Net(String path)
        {
            return eidDownloadGenICamXML(this.cameraPtr, path);
        }

        /// <summary>
        /// Save device configuration
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public int eidSaveDeviceConfig_Net(String path)
        {
            return eidSaveDeviceConfig(this.cameraPtr, path);
        }

        /// <summary>
        /// Load the device configuration from the specified path
        /// </summary>
        /// <param name="path"></param>
        /// <param name="errorList"></param>
        /// <returns></returns>
        public int eidLoadDeviceConfig_Net(String path, ref EidErrorList errorList)
        {
            // On failure, errorList.names points to num native strings naming the features that
            // could not be applied.
            return eidLoadDeviceConfig(this.cameraPtr, path, ref errorList);
        }

        /// <summary>
        /// Query the type of feature
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public EidFeatureType eidGetFeatureType_Net(String name)
        {
            return eidGetFeatureType(this.cameraPtr, name);
        }
        
        /// <summary>
        /// Query whether the feature supports to read or write
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool eidIsFeatureValid_Net(String name)
        {
            return eidIsFeatureValid(this.cameraPtr, name);
        }
        
        /// <summary>
        /// Determine whether the feature is available
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool eidIsFeatureAvailable_Net(String name)
        {
            return eidIsFeatureAvailable(this.cameraPtr, name);
        }

        /// <summary>
        /// Determine whether the feature is readable
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool eidIsFeatureReadable_Net(String name)
        {
            return eidIsFeatureReadable(this.cameraPtr, name);
        }
        
        /// <summary>
        /// Determine whether the feature is writeable
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool eidIsFeatureWriteable_Net(String name)
        {
            return eidIsFeatureWriteable(this.cameraPtr, name);
        }

        /// <summary>
        /// Query the value of integer type feature
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public int eidGetIntFeatureValue_Net(String name, ref long value)
        {
            return eidGetIntFeatureValue(this.cameraPtr, name, ref value);
        }
        
        /// <summary>
        /// Set the value of integer type feature
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public int eidSetIntFeatureValue_Net(String name, long value)
        {
            return eidSetIntFeatureValue(this.cameraPtr, name, value);
        }
        
        /// <summary>
        /// Query the information of integer type feature
        /// </summary>
        /// <param name="name"></param>
        /// <param name="info"></param>
        /// <returns></returns>
        public int eidGetIntFeatureInfo_Net(String name, ref EidIntFeatureInfo info)
        {
            return eidGetIntFeatureInfo(this.cameraPtr, name, ref info);
        }

        /// <summary>
        /// Query the value of floating type feature
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public int eidGetFloatFeatureValue_Net(String name, ref double value)
        {
            return eidGetFloatFeatureValue(this.cameraPtr, name, ref value);
        }
        
        /// <summary>
        /// Set the value of floating type feature
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public int eidSetFloatFeatureValue_Net(String name, double value)
        {
            return eidSetFloatFeatureValue(this.cameraPtr, name, value);
        }
        
        /// <summary>
        /// Query information of floating type feature
        /// </summary>
        /// <param name="name"></param>
        /// <param name="info"></param>
        /// <returns></returns>
        public int eidGetFloatFeatureInfo_Net(String name, ref EidFloatFeatureInfo info)
        {
            return eidGetFloatFeatureInfo(this.cameraPtr, name, ref info);
        }

        /// <summary>
        /// Query the value of Boolean type feature
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public int eidGetBoolFeatureValue_Net(String name, ref bool value)
        {
            return eidGetBoolFeatureValue(this.cameraPtr, name, ref value);
        }
        
        /// <summary>
        /// Set the Boolean type feature value
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public int eidSetBoolFeatureValue_Net(String name, bool value)
        {
            return eidSetBoolFeatureValue(this.cameraPtr, name, value);
        }
        
        /// <summary>
        /// Query the value of string type feature
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        public int eidGetStringFeatureValue_Net(String name, ref byte value, ref uint size)
        {
            // Pass the first element of a byte buffer. size carries that buffer's length in and
            // can be updated by the native side.
            return eidGetStringFeatureValue(this.cameraPtr, name, ref value, ref size);
        }
        
        /// <summary>
        /// Set the value of string type feature
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public int eidSetStringFeatureValue_Net(String name, ref byte value)
        {
            // value is the first byte of an encoded string buffer, read from native memory
            // starting at that element.
            return eidSetStringFeatureValue(this.cameraPtr, name, ref value);
        }
        
        /// <summary>
        /// Query the information of string type feature
        /// </summary>
        /// <param name="name"></param>
        /// <param name="info"></param>
        /// <returns></returns>
        public int eidGetStringFeatureInfo_Net(String name, ref EidStringFeatureInfo info)
        {
            return eidGetStringFeatureInfo(this.cameraPtr, name, ref info);
        }

        /// <summary>
        /// Query the value of enum type feature
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public int eidGetEnumFeatureValue_Net(String name, ref ulong value)
        {
            return eidGetEnumFeatureValue(this.cameraPtr, name, ref value);
        }
        
        /// <summary>
        /// Set the value of enum type feature
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public int eidSetEnumFeatureValue_Net(String name, ulong value)
        {
            return eidSetEnumFeatureValue(this.cameraPtr, name, value);
        }
        
        /// <summary>
        /// Query the symbol of the current value of enum type feature
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        public int eidGetEnumFeatureSymbol_Net(String name, ref byte value, uint size)
        {
            // Unlike the string getter, size is passed by value, so the buffer length cannot be
            // reported back.
            return eidGetEnumFeatureSymbol(this.cameraPtr, name, ref value, size);
        }
        
        /// <summary>
        /// Set the symbol of the current value of enum type feature
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public int eidSetEnumFeatureSymbol_Net(String name, String value)
        {
            return eidSetEnumFeatureSymbol(this.cameraPtr, name, value);
        }
        
        /// <summary>
        /// Query the enum type feature list
        /// </summary>
        /// <param name="name"></param>
        /// <param name="entryList"></param>
        /// <returns></returns>
        public int eidGetEnumFeatureEntryList_Net(String name, ref EidEnumFeatureEntryList entryList)
        {
            return eidGetEnumFeatureEntryList(this.cameraPtr, name, ref entryList);
        }

        /// <summary>
        /// Excute command type feature
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public int eidExecCommandFeature_Net(String name)
        {
            return eidExecCommandFeature(this.cameraPtr, name);
        }

        /// <summary>
        /// Enum child feature
        /// </summary>
        /// <param name="name"></param>
        /// <param name="fn"></param>
        /// <param name="userData"></param>
        /// <returns></returns>
        public int eidEnumFeatureChildren_Net(String name, EidEnumFeatureChildrenCallback fn, IntPtr userData)
        {
            // fn is only needed while this call runs, unless the native side keeps it afterwards.
            // userData is passed back to fn as given.
            return eidEnumFeatureChildren(this.cameraPtr, name, fn, userData);
        }
        #endregion

        #region Image-acquiring function

        /// <summary>
        /// Start image acquisition
        /// </summary>
        /// <param name="bufferCount"></param>
        /// <returns></returns>
        public int eidStartGrabbing_Net(int bufferCount)
        {
            // bufferCount sets how many frame buffers the native side queues for acquisition.
            return eidStartGrabbing(this.cameraPtr, bufferCount);
        }
        
        /// <summary>
        /// Stop image acquisition
        /// </summary>
        /// <returns></returns>
        public int eidStopGrabbing_Net()
        {
            return eidStopGrabbing(this.cameraPtr);
        }
        
        /// <summary>
        /// Check whether it is in the state of acquiring image
        /// </summary>
        /// <returns></returns>
        public bool eidIsGrabbing_Net()
        {
            return eidIsGrabbing(this.cameraPtr);
        }
        
        /// <summary>
        /// Discard the acquired image buffer
        /// </summary>
        /// <returns></returns>
        public int eidClearFrameBuffer_Net()
        {
            // Drops frames already queued, so the next eidGetFrame_Net returns a frame acquired
            // after this call.
            return eidClearFrameBuffer(this.cameraPtr);
        }

        /// <summary>
        /// Query a frame
        /// </summary>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public IntPtr eidGetFrame_Net(uint timeout)
        {
            // Waits up to timeout for a frame. A non-zero result must later be handed to
            // eidReleaseFrame_Net.
            return eidGetFrame(this.cameraPtr, timeout);
        }
        
        /// <summary>
        /// Release pFrame buffer obtained by eidGetFrame
        /// </summary>
        /// <param name="frame"></param>
        public void eidReleaseFrame_Net(ref IntPtr frame)
        {
            // Frames go back through the same native release call as device handles. Clearing the
            // caller's variable through ref makes a second release do nothing.
            if (frame != IntPtr.Zero)
            {
                eidReleaseHandle(frame);
                frame = IntPtr.Zero;
            }
        }
        
        /// <summary>
        /// Check whether the frame is valid
        /// </summary>
        /// <param name="frame"></param>
        /// <returns></returns>
        public bool eidIsFrameValid_Net(IntPtr frame)
        {
            // Check the frame with this before reading its EidFrameInfo.
            return eidIsFrameValid(frame);
        }
        
        /// <summary>
        /// Query further frame information
        /// </summary>
        /// <param name="frame"></param>
        /// <param name="info"></param>
        /// <returns></returns>
        public int eidGetFrameInfo_Net(IntPtr frame, ref EidFrameInfo info)
        {
            return eidGetFrameInfo(frame, ref info);
        }
        
        /// <summary>
        /// Register image acquisition callback function
        /// </summary>
        /// <param name="cb"></param>
        /// <param name="userData"></param>
        /// <returns></returns>
        public int eidRegisterFrameCallback_Net(EidFrameCallback cb, IntPtr userData)
        {
            // The native side keeps the delegate pointer. The caller must hold a reference to cb
            // for as long as it is registered, because a delegate reclaimed by the garbage
            // collector leaves the native side calling freed code.
            return eidRegisterFrameCallback(this.cameraPtr, cb, userData);
        }

        /// <summary>
        /// Register connection callback function
        /// </summary>
        /// <param name="cb"></param>
        /// <param name="userData"></param>
        /// <returns></returns>
        public int eidRegisterConnectionCallback_Net(EidConnectionCallback cb, IntPtr userData)
        {
            // Keep cb referenced while it is registered, as with the frame callback.
            return eidRegisterConnectionCallback(this.cameraPtr, cb, userData);
        }

        /// <summary>
        /// Register feature update callback function
        /// </summary>
        /// <param name="cb"></param>
        /// <param name="userData"></param>
        /// <returns></returns>
        public int eidRegisterFeatureUpdateCallback_Net(EidFeatureUpdateCallback cb, IntPtr userData)
        {
            // Keep cb referenced while it is registered, as with the frame callback.
            return eidRegisterFeatureUpdateCallback(this.cameraPtr, cb, userData);
        }
        #endregion

        #region Dll
        [DllImport("EasyID.dll")]
        private static extern IntPtr eidGetVersion();

        [DllImport("EasyID.dll")]
        private static extern int eidEnumDevices(ref EidDeviceList deviceList, uint type);

        [DllImport("EasyID.dll")]
        private static extern IntPtr eidCreateDevice(String data, EidDeviceDataType type);

        [DllImport("EasyID.dll")]
        private static extern void eidReleaseHandle(IntPtr handle);

        [DllImport("EasyID.dll")]
        private static extern int eidGetDeviceInfo(IntPtr camera, ref EidDeviceInfo info);

        [DllImport("EasyID.dll")]
        private static extern int eidOpenDevice(IntPtr camera);

        [DllImport("EasyID.dll")]
        private static extern int eidCloseDevice(IntPtr camera);

        /// <summary>
        /// A plain bool return from DllImport is marshalled as a four-byte Win32 BOOL by default.
        /// </summary>
        [DllImport("EasyID.dll")]
        private static extern bool eidIsDeviceOpen(IntPtr camera);

        [DllImport("EasyID.dll")]
        private static extern int eidForceIpAddress(IntPtr camera, String ipAddr, String subnetMask, String gateway);

        [DllImport("EasyID.dll")]
        private static extern int eidDownloadGenICamXML(IntPtr camera, String path);

        [DllImport("EasyID.dll")]
        private static extern int eidSaveDeviceConfig(IntPtr camera, String path);

        [DllImport("EasyID.dll")]
        private static extern int eidLoadDeviceConfig(IntPtr camera, String path, ref EidErrorList errorList);

        [DllImport("EasyID.dll")]
        private static extern EidFeatureType eidGetFeatureType(IntPtr camera, String name);

        [DllImport("EasyID.dll")]
        private static extern bool eidIsFeatureValid(IntPtr camera, String name);

        [DllImport("EasyID.dll")]
        private static extern bool eidIsFeatureAvailable(IntPtr camera, String name);
        
        [DllImport("EasyID.dll")]
        private static extern bool eidIsFeatureReadable(IntPtr camera, String name);
        
        [DllImport("EasyID.dll")]
        private static extern bool eidIsFeatureWriteable(IntPtr camera, String name);

        [DllImport("EasyID.dll")]
        private static extern int eidGetIntFeatureValue(IntPtr camera, String name, ref long value);
        
        [DllImport("EasyID.dll")]
        private static extern int eidSetIntFeatureValue(IntPtr camera, String name, long value);
        
        [DllImport("EasyID.dll")]
        private static extern int eidGetIntFeatureInfo(IntPtr camera, String name, ref EidIntFeatureInfo info);

        [DllImport("EasyID.dll")]
        private static extern int eidGetFloatFeatureValue(IntPtr camera, String name, ref double value);
        
        [DllImport("EasyID.dll")]
        private static extern int eidSetFloatFeatureValue(IntPtr camera, String name, double value);
        
        [DllImport("EasyID.dll")]
        private static extern int eidGetFloatFeatureInfo(IntPtr camera, String name, ref EidFloatFeatureInfo info);
        
        [DllImport("EasyID.dll")]
        private static extern int eidGetBoolFeatureValue(IntPtr camera, String name, ref bool value);
        
        [DllImport("EasyID.dll")]
        private static extern int eidSetBoolFeatureValue(IntPtr camera, String name, bool value);
        
        [DllImport("EasyID.dll")]
        private static extern int eidGetStringFeatureValue(IntPtr camera, String name, ref byte value, ref uint size);
        
        [DllImport("EasyID.dll")]
        private static extern int eidSetStringFeatureValue(IntPtr camera, String name, ref byte value);
        
        [DllImport("EasyID.dll")]
        private static extern int eidGetStringFeatureInfo(IntPtr camera, String name, ref EidStringFeatureInfo info);

        [DllImport("EasyID.dll")]
        private static extern int eidGetEnumFeatureValue(IntPtr camera, String name, ref ulong value);
        
        [DllImport("EasyID.dll")]
        private static extern int eidSetEnumFeatureValue(IntPtr camera, String name, ulong value);
        
        [DllImport("EasyID.dll")]
        private static extern int eidGetEnumFeatureSymbol(IntPtr camera, String name, ref byte value, uint size);
        
        [DllImport("EasyID.dll")]
        private static extern int eidSetEnumFeatureSymbol(IntPtr camera, String name, String value);
        
        [DllImport("EasyID.dll")]
        private static extern int eidGetEnumFeatureEntryList(IntPtr camera, String name, ref EidEnumFeatureEntryList entryList);

        [DllImport("EasyID.dll")]
        private static extern int eidExecCommandFeature(IntPtr camera, String name);

        [DllImport("EasyID.dll")]
        private static extern int eidEnumFeatureChildren(IntPtr camera, String name, EidEnumFeatureChildrenCallback fn, IntPtr userData);
        
        [DllImport("EasyID.dll")]
        private static extern int eidStartGrabbing(IntPtr camera, int bufferCount);
        
        [DllImport("EasyID.dll")]
        private static extern int eidStopGrabbing(IntPtr camera);
        
        [DllImport("EasyID.dll")]
        private static extern bool eidIsGrabbing(IntPtr camera);
        
        [DllImport("EasyID.dll")]
        private static extern int eidClearFrameBuffer(IntPtr camera);
        
        [DllImport("EasyID.dll")]
        private static extern IntPtr eidGetFrame(IntPtr camera, uint timeout);

        [DllImport("EasyID.dll")]
        private static extern bool eidIsFrameValid(IntPtr frame);
        
        [DllImport("EasyID.dll")]
        private static extern int eidGetFrameInfo(IntPtr frame, ref EidFrameInfo info);
        
        [DllImport("EasyID.dll")]
        private static extern int eidRegisterFrameCallback(IntPtr camera, EidFrameCallback cb, IntPtr userData);

        [DllImport("EasyID.dll")]
        private static extern int eidRegisterConnectionCallback(IntPtr camera, EidConnectionCallback cb, IntPtr userData);

        [DllImport("EasyID.dll")]
        private static extern int eidRegisterFeatureUpdateCallback(IntPtr camera, EidFeatureUpdateCallback cb, IntPtr userData);
        #endregion
    }
}
