using System;
using System.Collections.Generic;

namespace ASCOM.RenlaBex
{
    /// <summary>
    /// One camera in use by this process: its handle (0xffffffff means no camera), its gxeth
    /// driver, the lock object shared by every user of the camera, the last wheel position and
    /// which users hold it.
    /// </summary>
    public class CameraEntry
    {
        public uint Id;
        public UInt32 Handle = 0xffffffff;
        public CDriverCCDandETH Driver = new CDriverCCDandETH();
        public System.Object CameraDriverLock = new System.Object();
        public short FilterPosition = 0;
        public bool UsedByCamera = false;
        public bool UsedByFilterWheel = false;
    }

    /// <summary>
    /// Keeps one entry per camera id for the whole process, so the camera driver and the filter
    /// wheel of the same camera share one handle. The two bools name the user: (camera, filter
    /// wheel).
    /// </summary>
    public static class CameraHandler
    {
        private static List<CameraEntry> Cameras = new List<CameraEntry>();

        /// <summary>
        /// The first id that the driver enumerates, or 0 when no camera answers.
        /// </summary>
        public static uint GetFirstCamera(bool bCamera, bool bFilterWheel)
        {
            uint FirstId = 0;
            CDriverCCDandETH.Enumerate(delegate(UInt32 Id)
            {
                if (FirstId == 0)
                    FirstId = Id;
            });
            return FirstId;
        }

        /// <summary>
        /// Opens the camera when no user holds it yet; returns whether it has a handle.
        /// </summary>
        public static bool ConnectCamera(uint id, bool bCamera, bool bFilterWheel)
        {
            int index;
            CameraEntry Entry = FindId(id, out index);
            if (Entry == null)
            {
                Entry = new CameraEntry();
                Entry.Id = id;
                Cameras.Add(Entry);
            }

            if (Entry.Handle == 0xffffffff)
                Entry.Handle = Entry.Driver._Initialize(id);

            if (Entry.Handle == 0xffffffff)
                return false;

            Entry.UsedByCamera |= bCamera;
            Entry.UsedByFilterWheel |= bFilterWheel;
            return true;
        }

        /// <summary>
        /// Releases the handle only when no user holds the camera any more.
        /// </summary>
        public static void DisconnectCamera(uint id, bool bCamera, bool bFilterWheel)
        {
            int index;
            CameraEntry Entry = FindId(id, out index);
            if (Entry == null)
                return;

            if (bCamera)
                Entry.UsedByCamera = false;
            if (bFilterWheel)
                Entry.UsedByFilterWheel = false;

            if (!Entry.UsedByCamera && !Entry.UsedByFilterWheel && (Entry.Handle != 0xffffffff))
            {
                Entry.Driver._Release(Entry.Handle);
                Entry.Handle = 0xffffffff;
            }
        }

        public static UInt32 GetCameraHandle(uint id)
        {
            int index;
            CameraEntry Entry = FindId(id, out index);
            return (Entry == null) ? 0xffffffff : Entry.Handle;
        }

        public static CDriverCCDandETH GetCameraDriver(uint id)
        {
            int index;
            CameraEntry Entry = FindId(id, out index);
            return (Entry == null) ? null : Entry.Driver;
        }

        public static CameraEntry FindId(uint id, out int index)
        {
            index = Cameras.FindIndex(delegate(CameraEntry E) { return E.Id == id; });
            return (index < 0) ? null : Cameras[index];
        }

        public static void SetFilterWheel(uint id, short position)
        {
            int index;
            CameraEntry Entry = FindId(id, out index);
            if (Entry != null)
                Entry.FilterPosition = position;
        }
    }
}
