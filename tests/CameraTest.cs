using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EasyIDSDK_Net.Tests
{
    /// <summary>
    /// Base of the tests: the stand-in's cameras are shared state, so each test releases the
    /// handles that it created.
    /// </summary>
    public abstract class CameraTest : IDisposable
    {
        private readonly List<EidCamera> created = new List<EidCamera>();

        /// <summary>
        /// The cameras that eidEnumDevices_Net lists for the interface type.
        /// </summary>
        protected static EidCamera.EidDeviceInfo[] Devices(EidCamera.EidInterfaceType type)
        {
            EidCamera.EidDeviceList list = new EidCamera.EidDeviceList();
            Assert.Equal(EidCamera.eidErrorOK, EidCamera.eidEnumDevices_Net(ref list, unchecked((uint)type)));
            EidCamera.EidDeviceInfo[] infos = new EidCamera.EidDeviceInfo[list.num];
            int size = Marshal.SizeOf(typeof(EidCamera.EidDeviceInfo));
            for (int i = 0; i < infos.Length; i++)
            {
                infos[i] = Marshal.PtrToStructure<EidCamera.EidDeviceInfo>(list.infos + i * size);
            }
            return infos;
        }

        /// <summary>
        /// The GigE addresses that stSpecialInfo holds.
        /// </summary>
        protected static EidCamera.EidGigeDeviceInfo Gige(EidCamera.EidDeviceInfo info)
        {
            GCHandle pin = GCHandle.Alloc(info.stSpecialInfo.gigeDeviceInfo, GCHandleType.Pinned);
            try
            {
                return Marshal.PtrToStructure<EidCamera.EidGigeDeviceInfo>(pin.AddrOfPinnedObject());
            }
            finally
            {
                pin.Free();
            }
        }

        protected EidCamera Create(string data, EidCamera.EidDeviceDataType type)
        {
            EidCamera camera = new EidCamera();
            Assert.Equal(EidCamera.eidErrorOK, camera.eidCreateDevice_Net(data, type));
            created.Add(camera);
            return camera;
        }

        /// <summary>
        /// The GigE camera, created by its ID and opened.
        /// </summary>
        protected EidCamera OpenGige()
        {
            EidCamera camera = Create(Devices(EidCamera.EidInterfaceType.eidInterfaceTypeGige)[0].deviceID, EidCamera.EidDeviceDataType.eidDeviceDataTypeID);
            Assert.Equal(EidCamera.eidErrorOK, camera.eidOpenDevice_Net());
            return camera;
        }

        public void Dispose()
        {
            foreach (EidCamera camera in created)
            {
                camera.eidReleaseHandle_Net();
            }
        }
    }
}
