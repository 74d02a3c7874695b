/*
 * Runs the whole camera life cycle once. It lists every camera, creates a handle for the first by
 * its device ID, opens it and sets a 640x480 Mono8 image. It then starts grabbing with a one-frame
 * buffer and waits up to a second for a frame, whose code list it walks as a native array of
 * EidCodeInfo. Each status-returning call goes through Check, so the first failure ends the run
 * with an exception, while the finally block releases the handle whether the run succeeds, throws
 * or returns early.
 */
using System;
using System.Runtime.InteropServices;

namespace EasyIDSDK_Net.Example
{
    /// <summary>
    /// Lists the cameras, opens the first, grabs one frame and prints its size, format and barcodes.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Stops the example with a message when a call does not give eidErrorOK.
        /// </summary>
        private static void Check(int result, string call)
        {
            // Any status other than eidErrorOK is a failure; the message carries the call's name
            // and the raw code.
            if (result != EidCamera.eidErrorOK)
            {
                throw new InvalidOperationException(call + " failed with error " + result);
            }
        }

        public static int Main()
        {
            Console.WriteLine("SDK version " + EidCamera.eidGetVersion_Net());
            EidCamera.EidDeviceList list = new EidCamera.EidDeviceList();
            // unchecked keeps the conversion to the unsigned parameter from throwing if the enum
            // value does not fit uint.
            Check(EidCamera.eidEnumDevices_Net(ref list, unchecked((uint)EidCamera.EidInterfaceType.eidInterfaceTypeAll)), "eidEnumDevices_Net");
            int size = Marshal.SizeOf(typeof(EidCamera.EidDeviceInfo));
            for (int i = 0; i < list.num; i++)
            {
                // Record i starts i times the marshalled size past infos, so record 2 sits twice
                // the size in.
                EidCamera.EidDeviceInfo info = Marshal.PtrToStructure<EidCamera.EidDeviceInfo>(list.infos + i * size);
                Console.WriteLine($"Camera {i}: {info.deviceID} {info.vendorName} {info.modelName} ({info.interfaceType})");
            }
            // The loop simply runs zero times on an empty list; the exit code 1 then reports the
            // failure.
            if (list.num == 0)
            {
                Console.WriteLine("No camera found");
                return 1;
            }

            EidCamera.EidDeviceInfo first = Marshal.PtrToStructure<EidCamera.EidDeviceInfo>(list.infos);
            EidCamera camera = new EidCamera();
            // Created before the try, so a failed create throws without reaching
            // eidReleaseHandle_Net.
            Check(camera.eidCreateDevice_Net(first.deviceID, EidCamera.EidDeviceDataType.eidDeviceDataTypeID), "eidCreateDevice_Net");
            try
            {
                Check(camera.eidOpenDevice_Net(), "eidOpenDevice_Net");
                Check(camera.eidSetIntFeatureValue_Net("Width", 640), "eidSetIntFeatureValue_Net(Width)");
                Check(camera.eidSetIntFeatureValue_Net("Height", 480), "eidSetIntFeatureValue_Net(Height)");
                Check(camera.eidSetEnumFeatureSymbol_Net("PixelFormat", "Mono8"), "eidSetEnumFeatureSymbol_Net(PixelFormat)");
                Check(camera.eidStartGrabbing_Net(1), "eidStartGrabbing_Net");
                IntPtr frame = camera.eidGetFrame_Net(1000);
                if (!camera.eidIsFrameValid_Net(frame))
                {
                    Console.WriteLine("No frame within a second");
                    // This early return skips stop and close; only the release in finally runs.
                    return 1;
                }
                EidCamera.EidFrameInfo frameInfo = new EidCamera.EidFrameInfo();
                Check(camera.eidGetFrameInfo_Net(frame, ref frameInfo), "eidGetFrameInfo_Net");
                Console.WriteLine($"Frame {frameInfo.id}: {frameInfo.width}x{frameInfo.height} {frameInfo.format}, {frameInfo.imageDataLen} bytes, {frameInfo.readState}");
                int codeSize = Marshal.SizeOf(typeof(EidCamera.EidCodeInfo));
                for (int i = 0; i < frameInfo.codeNum; i++)
                {
                    // typeName and data are pointers to ANSI strings, read here before the frame
                    // is released below.
                    EidCamera.EidCodeInfo code = Marshal.PtrToStructure<EidCamera.EidCodeInfo>(frameInfo.codeList + i * codeSize);
                    Console.WriteLine($"  {Marshal.PtrToStringAnsi(code.typeName)}: {Marshal.PtrToStringAnsi(code.data)}");
                }
                camera.eidReleaseFrame_Net(ref frame);
                Check(camera.eidStopGrabbing_Net(), "eidStopGrabbing_Net");
                Check(camera.eidCloseDevice_Net(), "eidCloseDevice_Net");
            }
            finally
            {
                camera.eidReleaseHandle_Net();
            }
            return 0;
        }
    }
}
