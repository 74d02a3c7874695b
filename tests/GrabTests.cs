/*
 * Tests acquisition on an opened GigE camera that the constructor sets to software trigger, Mono8
 * and 320x240, so a frame appears only after Trigger runs TriggerSoftware. Take gets a frame,
 * reads its information and releases it, in that order. Frames are made on another thread, so
 * Trigger sleeps after firing and the frame callback locks its list. The barcodes a frame reports
 * come from a scene file named by an environment variable set through libc.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Xunit;

namespace EasyIDSDK_Net.Tests
{
    /// <summary>
    /// Acquisition, frames with their barcodes, and frame events.
    /// </summary>
    public class GrabTests : CameraTest
    {
        private readonly EidCamera camera;

        public GrabTests()
        {
            // Size and format are set before any test starts grabbing, because grabbing makes them
            // unwritable.
            camera = OpenGige();
            camera.eidSetEnumFeatureSymbol_Net("TriggerMode", "On");
            camera.eidSetEnumFeatureSymbol_Net("PixelFormat", "Mono8");
            camera.eidSetIntFeatureValue_Net("Width", 320);
            camera.eidSetIntFeatureValue_Net("Height", 240);
        }

        /// <summary>
        /// The stand-in reads EID_STANDIN_SCENE from the native environment, which
        /// Environment.SetEnvironmentVariable does not change on Linux.
        /// </summary>
        [DllImport("libc")]
        private static extern int setenv(string name, string value, int overwrite);

        /// <summary>
        /// Clears the variable in the native environment, where setenv put it.
        /// </summary>
        [DllImport("libc")]
        private static extern int unsetenv(string name);

        /// <summary>
        /// Runs TriggerSoftware count times and gives the stand-in's thread time to make the frames.
        /// </summary>
        private void Trigger(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Assert.Equal(EidCamera.eidErrorOK, camera.eidExecCommandFeature_Net("TriggerSoftware"));
            }
            // A fixed 300 ms pause; callers then take frames with a zero timeout, relying on the
            // frames being ready by then.
            Thread.Sleep(300);
        }

        /// <summary>
        /// The next frame's information, taken after the frame is released: its addresses are stale.
        /// </summary>
        private EidCamera.EidFrameInfo Take(uint timeout)
        {
            // Only value fields such as id, width and codeNum of the returned information may be
            // used after the release.
            IntPtr frame = camera.eidGetFrame_Net(timeout);
            Assert.True(camera.eidIsFrameValid_Net(frame));
            EidCamera.EidFrameInfo info = new EidCamera.EidFrameInfo();
            Assert.Equal(EidCamera.eidErrorOK, camera.eidGetFrameInfo_Net(frame, ref info));
            camera.eidReleaseFrame_Net(ref frame);
            return info;
        }

        [Fact]
        public void GrabbingStartsStopsAndLocksTheImageFormat()
        {
            // A buffer count of zero is refused, and a second start counts as a repeat.
            Assert.Equal(EidCamera.eidErrorInvalidParameter, camera.eidStartGrabbing_Net(0));
            Assert.Equal(EidCamera.eidErrorOK, camera.eidStartGrabbing_Net(1));
            Assert.True(camera.eidIsGrabbing_Net());
            Assert.Equal(EidCamera.eidErrorRepeatOperation, camera.eidStartGrabbing_Net(1));
            // While grabbing, PixelFormat is unwritable and Width is refused, yet ExposureTime can
            // change; after stopping, Width is accepted again.
            Assert.False(camera.eidIsFeatureWriteable_Net("PixelFormat"));
            Assert.Equal(EidCamera.eidErrorWriteDataFail, camera.eidSetIntFeatureValue_Net("Width", 640));
            Assert.Equal(EidCamera.eidErrorOK, camera.eidSetFloatFeatureValue_Net("ExposureTime", 800));
            Assert.Equal(EidCamera.eidErrorOK, camera.eidStopGrabbing_Net());
            Assert.False(camera.eidIsGrabbing_Net());
            Assert.Equal(EidCamera.eidErrorOK, camera.eidSetIntFeatureValue_Net("Width", 640));

            // Closing a grabbing camera ends grabbing, and a closed camera cannot start.
            camera.eidStartGrabbing_Net(1);
            camera.eidCloseDevice_Net();
            Assert.False(camera.eidIsGrabbing_Net());
            Assert.Equal(EidCamera.eidErrorNotConnected, camera.eidStartGrabbing_Net(1));

            camera.eidOpenDevice_Net();
            camera.eidStartGrabbing_Net(1);
            EidCamera other = Create(Devices(EidCamera.EidInterfaceType.eidInterfaceTypeGige)[0].deviceID, EidCamera.EidDeviceDataType.eidDeviceDataTypeID);
            // Releasing a grabbing handle stops grabbing for the camera as seen through another
            // handle.
            camera.eidReleaseHandle_Net();
            Assert.False(other.eidIsGrabbing_Net());
        }

        [Fact]
        public void FramesWaitInABoundedBuffer()
        {
            camera.eidStartGrabbing_Net(2);
            // With no trigger, a 100 ms wait returns IntPtr.Zero.
            Assert.Equal(IntPtr.Zero, camera.eidGetFrame_Net(100));
            Trigger(1);
            ulong first = Take(0).id;
            Trigger(3);
            // Three triggers into a two-frame buffer keep the newest two: if the first id is 10,
            // frame 11 is dropped and 12 and 13 are returned.
            Assert.Equal(new[] { first + 2, first + 3 }, new[] { Take(0).id, Take(0).id });
            Assert.Equal(IntPtr.Zero, camera.eidGetFrame_Net(100));

            Trigger(1);
            // Clearing discards the waiting frame, so the next wait times out.
            Assert.Equal(EidCamera.eidErrorOK, camera.eidClearFrameBuffer_Net());
            Assert.Equal(IntPtr.Zero, camera.eidGetFrame_Net(100));

            camera.eidSetEnumFeatureSymbol_Net("TriggerMode", "Off");
            // With TriggerMode Off frames arrive untriggered; an id above first+4 shows the
            // cleared frame also used up an id.
            Assert.True(Take(1000).id > first + 4);
        }

        [Fact]
        public void FramesCarryTheirImageUntilReleased()
        {
            camera.eidSetEnumFeatureSymbol_Net("PixelFormat", "RGB8");
            camera.eidStartGrabbing_Net(1);
            Trigger(1);
            IntPtr frame = camera.eidGetFrame_Net(0);
            EidCamera.EidFrameInfo info = new EidCamera.EidFrameInfo();
            Assert.Equal(EidCamera.eidErrorOK, camera.eidGetFrameInfo_Net(frame, ref info));
            // RGB8 takes three bytes per pixel: 320 x 240 x 3 = 230400 bytes.
            Assert.Equal((320u, 240u, EidCamera.EidPixelFormat.eidPixelRGB8, 320u * 240 * 3, false), (info.width, info.height, info.format, info.imageDataLen, info.isJpeg));
            byte[] pixels = new byte[info.imageDataLen];
            Marshal.Copy(info.imageData, pixels, 0, pixels.Length);
            // More than 100 distinct byte values shows the image is not a constant fill.
            Assert.True(pixels.Distinct().Count() > 100);

            // The pointer is copied because release zeroes the variable; the copy is then invalid
            // and yields eidErrorInvalidHandle.
            IntPtr released = frame;
            camera.eidReleaseFrame_Net(ref frame);
            Assert.Equal(IntPtr.Zero, frame);
            Assert.False(camera.eidIsFrameValid_Net(released));
            Assert.False(camera.eidIsFrameValid_Net(IntPtr.Zero));
            Assert.Equal(EidCamera.eidErrorInvalidHandle, camera.eidGetFrameInfo_Net(released, ref info));
        }

        [Fact]
        public void FramesReportTheCodesInTheScene()
        {
            string scene = Path.GetTempFileName();
            // One code per line, type before the first space and data after it; the blank line
            // gives no code, and MaxiCode keeps its name but gets eidCodeTypeUnknown.
            File.WriteAllText(scene, "QR hello scene\nEAN13 4006381333931\n\nMaxiCode 123\n");
            camera.eidStartGrabbing_Net(1);
            Trigger(1);
            // Before the variable is set, a frame carries no codes and read state NoRead.
            EidCamera.EidFrameInfo empty = Take(0);
            Assert.Equal((0u, EidCamera.EidReadState.eidReadStateNoRead), (empty.codeNum, empty.readState));
            // Overwrite 1 replaces any value already in the native environment.
            setenv("EID_STANDIN_SCENE", scene, 1);
            try
            {
                Trigger(1);
                IntPtr frame = camera.eidGetFrame_Net(0);
                EidCamera.EidFrameInfo info = new EidCamera.EidFrameInfo();
                camera.eidGetFrameInfo_Net(frame, ref info);
                Assert.Equal(EidCamera.EidReadState.eidReadStateComplete, info.readState);
                int size = Marshal.SizeOf(typeof(EidCamera.EidCodeInfo));
                EidCamera.EidCodeInfo[] codes = Enumerable.Range(0, (int)info.codeNum)
                    .Select(i => Marshal.PtrToStructure<EidCamera.EidCodeInfo>(info.codeList + i * size)).ToArray();
                Assert.Equal(new[] { EidCamera.EidBarcodeType.eidCodeTypeQR, EidCamera.EidBarcodeType.eidCodeTypeEAN13, EidCamera.EidBarcodeType.eidCodeTypeUnknown },
                    codes.Select(c => c.type));
                Assert.Equal(new[] { "QR:hello scene", "EAN13:4006381333931", "MaxiCode:123" },
                    codes.Select(c => Marshal.PtrToStringAnsi(c.typeName) + ":" + Marshal.PtrToStringAnsi(c.data)));
                // Every position point of every code must lie inside the 320x240 image.
                Assert.All(codes.SelectMany(c => c.position), p => Assert.True(p.x >= 0 && p.x < 320 && p.y >= 0 && p.y < 240));
                camera.eidReleaseFrame_Net(ref frame);
            }
            finally
            {
                // Cleared in finally so frames in later tests carry no codes.
                unsetenv("EID_STANDIN_SCENE");
            }
        }

        [Fact]
        public void FrameCallbackSeesEachFrame()
        {
            var seen = new List<(ulong, uint, IntPtr)>();
            EidCamera.EidFrameCallback cb = (ref EidCamera.EidFrameInfo info, IntPtr userData) =>
            {
                // The list is locked because the callback adds to it while the test later reads
                // it.
                lock (seen)
                {
                    seen.Add((info.id, info.width, userData));
                }
            };
            Assert.Equal(EidCamera.eidErrorOK, camera.eidRegisterFrameCallback_Net(cb, (IntPtr)9));
            camera.eidStartGrabbing_Net(2);
            Trigger(2);
            // Both frames are taken before stopping; the callback must have seen exactly these
            // ids, width 320 and user data 9, in order.
            ulong[] taken = { Take(0).id, Take(0).id };
            camera.eidStopGrabbing_Net();
            Assert.Equal(taken.Select(id => (id, 320u, (IntPtr)9)), seen);
            // Keeps the delegate alive until grabbing has stopped and the callback can no longer
            // fire.
            GC.KeepAlive(cb);
        }
    }
}
