/*
 * Exercises the feature interface of an opened GigE camera. It covers typed get and set calls for
 * integers, floats, bools, strings, enums and commands, access flags, the feature tree, the update
 * callback, saving and loading configuration files, and the XML feature description. xUnit builds
 * a new instance per test, so the constructor gives each test a freshly opened camera with
 * TriggerMode Off, leaving TriggerSoftware unavailable until a test turns it on. Strings cross to
 * native code as ASCII bytes ending in a zero byte, built by Text and read back by GetString.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.Linq;
using Xunit;

namespace EasyIDSDK_Net.Tests
{
    /// <summary>
    /// Features, configuration files and the feature description.
    /// </summary>
    public class FeatureTests : CameraTest
    {
        /// <summary>
        /// Opened by the constructor for each test; the base class releases it in Dispose.
        /// </summary>
        private readonly EidCamera camera;

        public FeatureTests()
        {
            camera = OpenGige();
            // Reset here because the cameras are shared and an earlier test may have left the mode
            // On.
            camera.eidSetEnumFeatureSymbol_Net("TriggerMode", "Off");
        }

        private static byte[] Text(string value)
        {
            // Adds the terminating zero byte, so "RGB8" becomes five bytes; the string setters
            // take a ref to the first byte.
            return Encoding.ASCII.GetBytes(value + "\0");
        }

        private static string GetString(EidCamera camera, string name)
        {
            // size goes in as the buffer length; on a too-small buffer it comes back as the length
            // needed, terminator included.
            byte[] buffer = new byte[64];
            uint size = (uint)buffer.Length;
            Assert.Equal(EidCamera.eidErrorOK, camera.eidGetStringFeatureValue_Net(name, ref buffer[0], ref size));
            // Cuts the text at the first zero byte the call wrote.
            return Encoding.ASCII.GetString(buffer, 0, Array.IndexOf(buffer, (byte)0));
        }

        [Fact]
        public void TypeAndAccessFollowTheTree()
        {
            // An unknown name yields eidFeatureTypeUnknown rather than an error code.
            Assert.Equal(EidCamera.EidFeatureType.eidFeatureTypeInt, camera.eidGetFeatureType_Net("Width"));
            Assert.Equal(EidCamera.EidFeatureType.eidFeatureTypeGroup, camera.eidGetFeatureType_Net("Root"));
            Assert.Equal(EidCamera.EidFeatureType.eidFeatureTypeUnknown, camera.eidGetFeatureType_Net("Gain"));

            // Valid and available differ: TriggerSoftware exists in the tree but is available only
            // once TriggerMode is On.
            Assert.True(camera.eidIsFeatureValid_Net("TriggerSoftware"));
            Assert.False(camera.eidIsFeatureValid_Net("Gain"));
            Assert.False(camera.eidIsFeatureAvailable_Net("TriggerSoftware"));
            camera.eidSetEnumFeatureSymbol_Net("TriggerMode", "On");
            Assert.True(camera.eidIsFeatureAvailable_Net("TriggerSoftware"));
            Assert.True(camera.eidIsFeatureWriteable_Net("TriggerSoftware"));
            // A command is writeable but not readable, a group is neither, DeviceModelName is
            // read-only and Width is writeable.
            Assert.False(camera.eidIsFeatureReadable_Net("TriggerSoftware"));
            Assert.False(camera.eidIsFeatureReadable_Net("Root"));
            Assert.False(camera.eidIsFeatureWriteable_Net("Root"));
            Assert.True(camera.eidIsFeatureReadable_Net("DeviceModelName"));
            Assert.False(camera.eidIsFeatureWriteable_Net("DeviceModelName"));
            Assert.True(camera.eidIsFeatureWriteable_Net("Width"));
        }

        [Fact]
        public void FeatureCallsNeedAnOpenCamera()
        {
            // After close, status calls give eidErrorNotConnected while the query calls answer
            // Unknown or false, as for a missing feature.
            camera.eidCloseDevice_Net();
            long value = 0;
            Assert.Equal(EidCamera.eidErrorNotConnected, camera.eidGetIntFeatureValue_Net("Width", ref value));
            Assert.Equal(EidCamera.eidErrorNotConnected, camera.eidSetIntFeatureValue_Net("Width", 320));
            Assert.Equal(EidCamera.eidErrorNotConnected, camera.eidSaveDeviceConfig_Net(Path.GetTempFileName()));
            Assert.Equal(EidCamera.EidFeatureType.eidFeatureTypeUnknown, camera.eidGetFeatureType_Net("Width"));
            Assert.False(camera.eidIsFeatureValid_Net("Width"));
            Assert.False(camera.eidIsFeatureReadable_Net("Width"));
        }

        [Fact]
        public void SetsRefuseWhatTheFeatureDoesNotTake()
        {
            // Each call meets a different refusal: Gain is unknown, ExposureTime is a float set
            // through the integer call, 1288 and 324 are refused for Width, 5 is below
            // ExposureTime's minimum of 10, and PixelFormat rejects value 7 and symbol Mono16.
            Assert.Equal(EidCamera.eidErrorNotFound, camera.eidSetIntFeatureValue_Net("Gain", 8));
            Assert.Equal(EidCamera.eidErrorInvalidParameter, camera.eidSetIntFeatureValue_Net("ExposureTime", 100));
            Assert.Equal(EidCamera.eidErrorInvalidParameter, camera.eidSetIntFeatureValue_Net("Width", 1288));
            Assert.Equal(EidCamera.eidErrorInvalidParameter, camera.eidSetIntFeatureValue_Net("Width", 324));
            Assert.Equal(EidCamera.eidErrorInvalidParameter, camera.eidSetFloatFeatureValue_Net("ExposureTime", 5));
            Assert.Equal(EidCamera.eidErrorInvalidParameter, camera.eidSetEnumFeatureValue_Net("PixelFormat", 7));
            Assert.Equal(EidCamera.eidErrorInvalidParameter, camera.eidSetEnumFeatureSymbol_Net("PixelFormat", "Mono16"));
            // "seventeen chars!!" has 17 characters, one over the maxLen of 16 reported for
            // DeviceUserID.
            byte[] tooLong = Text("seventeen chars!!");
            Assert.Equal(EidCamera.eidErrorInvalidParameter, camera.eidSetStringFeatureValue_Net("DeviceUserID", ref tooLong[0]));
            byte[] model = Text("other");
            // Writing a read-only string gives eidErrorWriteDataFail, not an invalid-parameter
            // code.
            Assert.Equal(EidCamera.eidErrorWriteDataFail, camera.eidSetStringFeatureValue_Net("DeviceModelName", ref model[0]));
        }

        [Fact]
        public void IntegersSetGetAndDescribe()
        {
            Assert.Equal(EidCamera.eidErrorOK, camera.eidSetIntFeatureValue_Net("Width", 320));
            long value = 0;
            camera.eidGetIntFeatureValue_Net("Width", ref value);
            Assert.Equal(320, value);
            EidCamera.EidIntFeatureInfo info = new EidCamera.EidIntFeatureInfo();
            // Height reports min 64, max 1024 and step 8; the heights 240 and 256 used elsewhere
            // lie in range and are multiples of 8.
            Assert.Equal(EidCamera.eidErrorOK, camera.eidGetIntFeatureInfo_Net("Height", ref info));
            Assert.Equal((64L, 1024L, 8L), (info.min, info.max, info.inc));
        }

        [Fact]
        public void FloatsSetGetAndDescribe()
        {
            // 1234.5 lies between the limits 10.0 and 100000.0 and must come back exactly; the
            // info also reports the current value and the unit "us".
            Assert.Equal(EidCamera.eidErrorOK, camera.eidSetFloatFeatureValue_Net("ExposureTime", 1234.5));
            double value = 0;
            camera.eidGetFloatFeatureValue_Net("ExposureTime", ref value);
            Assert.Equal(1234.5, value);
            EidCamera.EidFloatFeatureInfo info = new EidCamera.EidFloatFeatureInfo();
            Assert.Equal(EidCamera.eidErrorOK, camera.eidGetFloatFeatureInfo_Net("ExposureTime", ref info));
            Assert.Equal((1234.5, 10.0, 100000.0, "us"), (info.current, info.min, info.max, info.unit));
        }

        [Fact]
        public void BoolsSetAndGet()
        {
            bool value = false;
            // Setting true and then false checks both directions of the round trip.
            foreach (bool set in new[] { true, false })
            {
                Assert.Equal(EidCamera.eidErrorOK, camera.eidSetBoolFeatureValue_Net("ReverseX", set));
                camera.eidGetBoolFeatureValue_Net("ReverseX", ref value);
                Assert.Equal(set, value);
            }
        }

        [Fact]
        public void StringsSetGetAndAskForRoom()
        {
            byte[] id = Text("line-3 reader");
            Assert.Equal(EidCamera.eidErrorOK, camera.eidSetStringFeatureValue_Net("DeviceUserID", ref id[0]));
            Assert.Equal("line-3 reader", GetString(camera, "DeviceUserID"));
            byte[] small = new byte[4];
            uint size = (uint)small.Length;
            // A 4-byte buffer cannot hold "line-3 reader": the call fails and writes back 14, its
            // 13 characters plus the terminator.
            Assert.Equal(EidCamera.eidErrorInsufficientBuffer, camera.eidGetStringFeatureValue_Net("DeviceUserID", ref small[0], ref size));
            Assert.Equal((uint)id.Length, size);
            EidCamera.EidStringFeatureInfo info = new EidCamera.EidStringFeatureInfo();
            Assert.Equal(EidCamera.eidErrorOK, camera.eidGetStringFeatureInfo_Net("DeviceUserID", ref info));
            Assert.Equal(16u, info.maxLen);
            // The info's value field must start with the same bytes, terminator included.
            Assert.Equal(id, info.value.Take(id.Length));
        }

        [Fact]
        public void EnumsSetByValueAndSymbol()
        {
            // Setting by numeric value from EidPixelFormat must read back as the symbol "RGB8"
            // plus its zero byte.
            Assert.Equal(EidCamera.eidErrorOK, camera.eidSetEnumFeatureValue_Net("PixelFormat", (ulong)EidCamera.EidPixelFormat.eidPixelRGB8));
            byte[] symbol = new byte[16];
            Assert.Equal(EidCamera.eidErrorOK, camera.eidGetEnumFeatureSymbol_Net("PixelFormat", ref symbol[0], (uint)symbol.Length));
            Assert.Equal(Text("RGB8"), symbol.Take(5));
            // A length of 4 fits the letters but not the terminator, so the call fails with
            // eidErrorInsufficientBuffer.
            Assert.Equal(EidCamera.eidErrorInsufficientBuffer, camera.eidGetEnumFeatureSymbol_Net("PixelFormat", ref symbol[0], 4));

            Assert.Equal(EidCamera.eidErrorOK, camera.eidSetEnumFeatureSymbol_Net("PixelFormat", "Mono8"));
            ulong value = 0;
            camera.eidGetEnumFeatureValue_Net("PixelFormat", ref value);
            Assert.Equal((ulong)EidCamera.EidPixelFormat.eidPixelMono8, value);

            EidCamera.EidEnumFeatureEntryList list = new EidCamera.EidEnumFeatureEntryList();
            Assert.Equal(EidCamera.eidErrorOK, camera.eidGetEnumFeatureEntryList_Net("TriggerMode", ref list));
            // entryList is a fixed array; only the first num entries count, here value 0 for Off
            // and 1 for On.
            Assert.Equal(new[] { (0UL, "Off"), (1UL, "On") }, list.entryList.Take(list.num).Select(e => (e.value, e.name)));
        }

        [Fact]
        public void CommandsRunOnlyWhileAvailable()
        {
            // With TriggerMode Off the command fails with eidErrorWriteDataFail; running a
            // non-command such as Width is an invalid parameter.
            Assert.Equal(EidCamera.eidErrorWriteDataFail, camera.eidExecCommandFeature_Net("TriggerSoftware"));
            Assert.Equal(EidCamera.eidErrorInvalidParameter, camera.eidExecCommandFeature_Net("Width"));
            camera.eidSetEnumFeatureSymbol_Net("TriggerMode", "On");
            Assert.Equal(EidCamera.eidErrorOK, camera.eidExecCommandFeature_Net("TriggerSoftware"));
        }

        [Fact]
        public void EnumFeatureChildrenWalksAGroup()
        {
            var names = new List<string>();
            // The user data is appended to each name, so 7 gives "@7" and IntPtr.Zero gives "@0",
            // proving it is passed back unchanged.
            EidCamera.EidEnumFeatureChildrenCallback fn = (name, userData) => names.Add(name + "@" + userData);
            // Children come one level deep in tree order: Root lists its three groups, not the
            // features inside them.
            Assert.Equal(EidCamera.eidErrorOK, camera.eidEnumFeatureChildren_Net("Root", fn, (IntPtr)7));
            Assert.Equal(new[] { "DeviceControl@7", "ImageFormatControl@7", "AcquisitionControl@7" }, names);
            names.Clear();
            camera.eidEnumFeatureChildren_Net("ImageFormatControl", fn, IntPtr.Zero);
            Assert.Equal(new[] { "Width@0", "Height@0", "PixelFormat@0", "ReverseX@0" }, names);
            Assert.Equal(EidCamera.eidErrorInvalidParameter, camera.eidEnumFeatureChildren_Net("Width", fn, IntPtr.Zero));
        }

        [Fact]
        public void UpdateCallbackNamesEachChangedFeature()
        {
            var names = new List<string>();
            EidCamera.EidFeatureUpdateCallback cb = (name, userData) => names.Add(name + "@" + userData);
            Assert.Equal(EidCamera.eidErrorOK, camera.eidRegisterFeatureUpdateCallback_Net(cb, (IntPtr)5));
            // Setting Width to 512 and then 513 must yield one Width entry, so the second call
            // raises no notification.
            camera.eidSetIntFeatureValue_Net("Width", 512);
            camera.eidSetIntFeatureValue_Net("Width", 513);
            camera.eidSetEnumFeatureSymbol_Net("PixelFormat", "Mono8");
            // Loading a file also notifies once per applied feature, in file order, after the
            // earlier direct sets.
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "Height=256\nReverseX=true\n");
            EidCamera.EidErrorList errors = new EidCamera.EidErrorList();
            camera.eidLoadDeviceConfig_Net(path, ref errors);
            Assert.Equal(new[] { "Width@5", "PixelFormat@5", "Height@5", "ReverseX@5" }, names);
            GC.KeepAlive(cb);
        }

        [Fact]
        public void SavedConfigurationLoadsIntoTheOtherCamera()
        {
            byte[] id = Text("copied");
            camera.eidSetStringFeatureValue_Net("DeviceUserID", ref id[0]);
            camera.eidSetIntFeatureValue_Net("Width", 800);
            camera.eidSetFloatFeatureValue_Net("ExposureTime", 1000.0 / 3);
            camera.eidSetBoolFeatureValue_Net("ReverseX", true);
            camera.eidSetEnumFeatureSymbol_Net("PixelFormat", "RGB8");
            camera.eidSetEnumFeatureSymbol_Net("TriggerMode", "On");
            string path = Path.GetTempFileName();
            Assert.Equal(EidCamera.eidErrorOK, camera.eidSaveDeviceConfig_Net(path));
            string[] lines = File.ReadAllLines(path);
            // The save writes one name=value line per feature in this fixed order, including
            // Height, which the test never set.
            Assert.Equal(new[] { "DeviceUserID", "Width", "Height", "PixelFormat", "ReverseX", "ExposureTime", "TriggerMode" }, lines.Select(l => l.Split('=')[0]));
            Assert.Contains("PixelFormat=RGB8", lines);

            // The file goes to the USB camera, so a saved configuration loads into a different
            // camera.
            EidCamera usb = Create(Devices(EidCamera.EidInterfaceType.eidInterfaceTypeUsb)[0].deviceID, EidCamera.EidDeviceDataType.eidDeviceDataTypeID);
            usb.eidOpenDevice_Net();
            EidCamera.EidErrorList errors = new EidCamera.EidErrorList();
            Assert.Equal(EidCamera.eidErrorOK, usb.eidLoadDeviceConfig_Net(path, ref errors));
            // Zero errors means every line applied; 1000.0 / 3 must survive the text round trip
            // exactly.
            Assert.Equal(0u, errors.num);
            long width = 0;
            double exposure = 0;
            usb.eidGetIntFeatureValue_Net("Width", ref width);
            usb.eidGetFloatFeatureValue_Net("ExposureTime", ref exposure);
            Assert.Equal((800L, 1000.0 / 3, "copied"), (width, exposure, GetString(usb, "DeviceUserID")));
        }

        [Fact]
        public void LoadListsWhatItCannotApply()
        {
            string path = Path.GetTempFileName();
            // Of five lines only Height=128 applies: Gain is unknown, DeviceModelName is
            // read-only, 65 is refused for Width and "maybe" is no bool, so the load returns
            // eidErrorDeserializeFail.
            File.WriteAllText(path, "Gain=3\nDeviceModelName=X\nWidth=65\nHeight=128\nReverseX=maybe\n");
            EidCamera.EidErrorList errors = new EidCamera.EidErrorList();
            Assert.Equal(EidCamera.eidErrorDeserializeFail, camera.eidLoadDeviceConfig_Net(path, ref errors));
            // errors.names points to errors.num string pointers; entry i lies i times IntPtr.Size
            // bytes in, 8 on a 64-bit process.
            IEnumerable<string> names = Enumerable.Range(0, (int)errors.num).Select(i => Marshal.PtrToStringAnsi(Marshal.ReadIntPtr(errors.names, i * IntPtr.Size)));
            Assert.Equal(new[] { "Gain", "DeviceModelName", "Width", "ReverseX" }, names);
            long height = 0;
            camera.eidGetIntFeatureValue_Net("Height", ref height);
            Assert.Equal(128, height);

            // A missing file fails to open, and a path beneath a regular file fails to write.
            Assert.Equal(EidCamera.eidErrorOpenFileFail, camera.eidLoadDeviceConfig_Net(path + ".missing", ref errors));
            Assert.Equal(EidCamera.eidErrorWriteFileFail, camera.eidSaveDeviceConfig_Net(Path.Combine(path, "no.cfg")));
        }

        [Fact]
        public void DownloadedXmlListsEveryFeature()
        {
            string path = Path.GetTempFileName();
            Assert.Equal(EidCamera.eidErrorOK, camera.eidDownloadGenICamXML_Net(path));
            // Each top-level element is one feature, named by its Name attribute and typed by its
            // element name; ToDictionary throws on a repeated name.
            var types = XDocument.Load(path).Root.Elements().ToDictionary(e => (string)e.Attribute("Name"), e => e.Name.LocalName);
            // 13 features, counting groups such as Root.
            Assert.Equal(13, types.Count);
            Assert.Equal(("Integer", "Enumeration", "Command"), (types["Width"], types["PixelFormat"], types["TriggerSoftware"]));
            var root = XDocument.Load(path).Root.Elements().First(e => (string)e.Attribute("Name") == "Root");
            // A group lists its children as pFeature elements, in the order
            // eidEnumFeatureChildren_Net reports them.
            Assert.Equal(new[] { "DeviceControl", "ImageFormatControl", "AcquisitionControl" }, root.Elements("pFeature").Select(e => e.Value));
            Assert.Equal(EidCamera.eidErrorWriteFileFail, camera.eidDownloadGenICamXML_Net(Path.Combine(path, "no.xml")));
        }
    }
}
