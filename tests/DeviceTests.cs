/*
 * Checks the device side of EidCamera against two cameras, one GigE and one USB. It covers
 * enumeration by interface, creation by each key type, handle release, device information, open
 * and close, the connection callback and forced IP addresses. Handles made through Create are
 * released after each test, and the cameras themselves are shared by all tests, which is why the
 * IP test restores the original addresses in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Xunit;

namespace EasyIDSDK_Net.Tests
{
    /// <summary>
    /// Finding, creating, describing, connecting and re-addressing cameras.
    /// </summary>
    public class DeviceTests : CameraTest
    {
        private const EidCamera.EidDeviceDataType ById = EidCamera.EidDeviceDataType.eidDeviceDataTypeID;

        [Fact]
        public void VersionIsTheStandIns()
        {
            // Passes only when the version string reported by the library contains that exact
            // word.
            Assert.Contains("stand-in", EidCamera.eidGetVersion_Net());
        }

        [Fact]
        public void EnumDevicesFiltersByInterface()
        {
            EidCamera.EidDeviceInfo[] all = Devices(EidCamera.EidInterfaceType.eidInterfaceTypeAll);
            // Assert.Single both checks that exactly one camera matches the filter and returns it.
            EidCamera.EidDeviceInfo gige = Assert.Single(Devices(EidCamera.EidInterfaceType.eidInterfaceTypeGige));
            EidCamera.EidDeviceInfo usb = Assert.Single(Devices(EidCamera.EidInterfaceType.eidInterfaceTypeUsb));
            Assert.Equal(2, all.Length);
            Assert.Equal(EidCamera.EidInterfaceType.eidInterfaceTypeGige, gige.interfaceType);
            Assert.Equal(EidCamera.EidInterfaceType.eidInterfaceTypeUsb, usb.interfaceType);
            // The ID rule differs by interface: a GigE camera's deviceID is its MAC address from
            // the special-info union, a USB camera's is its serial number.
            Assert.Equal(Gige(gige).macAddress, gige.deviceID);
            Assert.True(Gige(gige).isIpValid);
            Assert.Equal(usb.serialNumber, usb.deviceID);
            // Distinct serial numbers are needed so that creating by serial number resolves to one
            // camera.
            Assert.NotEqual(gige.serialNumber, usb.serialNumber);
        }

        [Fact]
        public void CreateFindsTheCameraByEachDataType()
        {
            EidCamera.EidDeviceInfo gige = Devices(EidCamera.EidInterfaceType.eidInterfaceTypeGige)[0];
            EidCamera.EidDeviceInfo usb = Devices(EidCamera.EidInterfaceType.eidInterfaceTypeUsb)[0];
            // Each tuple holds the key, how to read it and the serial number the created camera
            // must report; the four GigE keys must all reach the same camera.
            var keys = new (string, EidCamera.EidDeviceDataType, string)[]
            {
                (gige.deviceID, ById, gige.serialNumber),
                (gige.serialNumber, EidCamera.EidDeviceDataType.eidDeviceDataTypeSN, gige.serialNumber),
                (Gige(gige).ipAddress, EidCamera.EidDeviceDataType.eidDeviceDataTypeIP, gige.serialNumber),
                (Gige(gige).macAddress, EidCamera.EidDeviceDataType.eidDeviceDataTypeMAC, gige.serialNumber),
                (usb.deviceID, ById, usb.serialNumber),
            };
            foreach (var (data, type, serialNumber) in keys)
            {
                EidCamera.EidDeviceInfo info = new EidCamera.EidDeviceInfo();
                // Create asserts eidErrorOK itself and queues the handle for release, so only the
                // reported serial number is checked here.
                Assert.Equal(EidCamera.eidErrorOK, Create(data, type).eidGetDeviceInfo_Net(ref info));
                Assert.Equal(serialNumber, info.serialNumber);
            }
            // An unknown ID and a serial number passed as an IP both fail with eidErrorNullPtr;
            // these bypass Create because no handle comes out of them.
            Assert.Equal(EidCamera.eidErrorNullPtr, new EidCamera().eidCreateDevice_Net("no such camera", ById));
            Assert.Equal(EidCamera.eidErrorNullPtr, new EidCamera().eidCreateDevice_Net(gige.serialNumber, EidCamera.EidDeviceDataType.eidDeviceDataTypeIP));
        }

        [Fact]
        public void ReleaseClosesTheCameraAndIgnoresUnknownHandles()
        {
            // Two handles to one camera: the second reports open though only the first opened it,
            // so open state belongs to the camera.
            EidCamera camera = OpenGige();
            EidCamera other = Create(Devices(EidCamera.EidInterfaceType.eidInterfaceTypeGige)[0].deviceID, ById);
            Assert.True(other.eidIsDeviceOpen_Net());
            // Releasing one handle closes the camera for every handle, and the released handle
            // then answers eidErrorInvalidHandle.
            camera.eidReleaseHandle_Net();
            Assert.False(other.eidIsDeviceOpen_Net());
            Assert.Equal(EidCamera.eidErrorInvalidHandle, camera.eidOpenDevice_Net());

            // Unmanaged memory the library never issued is passed as a frame: release still zeroes
            // the variable and leaves the camera usable, and the test frees the memory itself.
            IntPtr unknown = Marshal.AllocHGlobal(64);
            IntPtr frame = unknown;
            other.eidReleaseFrame_Net(ref frame);
            Assert.Equal(IntPtr.Zero, frame);
            Assert.Equal(EidCamera.eidErrorOK, other.eidOpenDevice_Net());
            Marshal.FreeHGlobal(unknown);
        }

        [Fact]
        public void DeviceInfoDescribesTheCamera()
        {
            EidCamera.EidDeviceInfo listed = Devices(EidCamera.EidInterfaceType.eidInterfaceTypeUsb)[0];
            EidCamera.EidDeviceInfo info = new EidCamera.EidDeviceInfo();
            // Created by serial number rather than ID, yet the information must match the listed
            // entry field for field.
            Assert.Equal(EidCamera.eidErrorOK, Create(listed.serialNumber, EidCamera.EidDeviceDataType.eidDeviceDataTypeSN).eidGetDeviceInfo_Net(ref info));
            Assert.Equal(EidCamera.EidDeviceType.eidDeviceTypeUSB, info.deviceType);
            Assert.Equal(listed.modelName, info.modelName);
            Assert.Equal(listed.vendorName, info.vendorName);
            Assert.Equal(listed.deviceVersion, info.deviceVersion);
            Assert.Equal(listed.interfaceName, info.interfaceName);
            // Guards against both sides being empty, which would let the equality checks above
            // pass trivially.
            Assert.NotEmpty(info.modelName);
        }

        [Fact]
        public void OpenAndCloseRefuseRepeats()
        {
            EidCamera camera = OpenGige();
            Assert.True(camera.eidIsDeviceOpen_Net());
            // A second open is refused as a repeat, while a second close reports
            // eidErrorNotConnected instead.
            Assert.Equal(EidCamera.eidErrorRepeatOperation, camera.eidOpenDevice_Net());
            Assert.Equal(EidCamera.eidErrorOK, camera.eidCloseDevice_Net());
            Assert.False(camera.eidIsDeviceOpen_Net());
            Assert.Equal(EidCamera.eidErrorNotConnected, camera.eidCloseDevice_Net());
        }

        [Fact]
        public void ConnectionCallbackTellsOnlineAndOffline()
        {
            EidCamera camera = Create(Devices(EidCamera.EidInterfaceType.eidInterfaceTypeUsb)[0].deviceID, ById);
            var seen = new List<(EidCamera.EidConnectionState, IntPtr)>();
            // The user data 42 is only a marker that must come back unchanged with each event.
            EidCamera.EidConnectionCallback cb = (ref EidCamera.EidConnectionInfo info, IntPtr userData) => seen.Add((info.state, userData));
            Assert.Equal(EidCamera.eidErrorOK, camera.eidRegisterConnectionCallback_Net(cb, (IntPtr)42));
            // Return codes are not checked; the recorded list alone must show online for open,
            // then offline for close.
            camera.eidOpenDevice_Net();
            camera.eidCloseDevice_Net();
            Assert.Equal(new[] { (EidCamera.EidConnectionState.eidConnStateOnline, (IntPtr)42), (EidCamera.EidConnectionState.eidConnStateOffline, (IntPtr)42) }, seen);
            // Keeps the delegate reachable so the garbage collector cannot reclaim it while native
            // code may still call it.
            GC.KeepAlive(cb);
        }

        [Fact]
        public void ForceIpReaddressesAGigeCamera()
        {
            // The original addresses are read first so the finally block can put them back for
            // later tests.
            EidCamera.EidGigeDeviceInfo before = Gige(Devices(EidCamera.EidInterfaceType.eidInterfaceTypeGige)[0]);
            EidCamera camera = Create(Devices(EidCamera.EidInterfaceType.eidInterfaceTypeGige)[0].deviceID, ById);
            try
            {
                // The handle is created but never opened; forcing an IP does not require an open
                // camera.
                Assert.Equal(EidCamera.eidErrorOK, camera.eidForceIpAddress_Net("198.51.100.7", "255.255.0.0", "198.51.100.1"));
                // The new addresses must appear in a fresh enumeration and in the handle's own
                // device info, and the camera must be creatable by the new IP.
                EidCamera.EidGigeDeviceInfo listed = Gige(Devices(EidCamera.EidInterfaceType.eidInterfaceTypeGige)[0]);
                Assert.Equal(("198.51.100.7", "255.255.0.0", "198.51.100.1"), (listed.ipAddress, listed.subnetMask, listed.defaultGateWay));
                EidCamera.EidDeviceInfo info = new EidCamera.EidDeviceInfo();
                camera.eidGetDeviceInfo_Net(ref info);
                Assert.Equal("198.51.100.7", Gige(info).ipAddress);
                Create("198.51.100.7", EidCamera.EidDeviceDataType.eidDeviceDataTypeIP);

                // An octet above 255 and an empty gateway are invalid parameters; a USB camera
                // cannot be re-addressed and reports eidErrorNotImplemented.
                Assert.Equal(EidCamera.eidErrorInvalidParameter, camera.eidForceIpAddress_Net("198.51.100.300", "255.255.0.0", "198.51.100.1"));
                Assert.Equal(EidCamera.eidErrorInvalidParameter, camera.eidForceIpAddress_Net("198.51.100.8", "255.255.0.0", ""));
                Assert.Equal(EidCamera.eidErrorNotImplemented, Create(Devices(EidCamera.EidInterfaceType.eidInterfaceTypeUsb)[0].deviceID, ById).eidForceIpAddress_Net("198.51.100.8", "255.255.0.0", "198.51.100.1"));
            }
            finally
            {
                // Runs even after a failed assertion, since every test shares this camera.
                camera.eidForceIpAddress_Net(before.ipAddress, before.subnetMask, before.defaultGateWay);
            }
        }
    }
}
