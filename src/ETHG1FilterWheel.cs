/*
 * Presents the filter wheel of a connected camera as an ASCOM IFilterWheelV2 COM device. The
 * camera id is loaded from the ASCOM profile in the constructor, can be changed in the setup
 * dialog, and is written back by SaveSettings. Setting Connected to true gets a handle and a
 * CDriverCCDandETH from CameraHandler, and then reads the filter count, names and focus offsets
 * from the driver. Position must only be written while connected: the value is range-checked
 * against FilterCount, reported to CameraHandler, and sent to the driver under the camera's shared
 * lock. Names and FocusOffsets return placeholder arrays until filters have been read.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Text;

using ASCOM;
using ASCOM.Attributes;
using ASCOM.Utilities;
using ASCOM.DeviceInterface;

namespace ASCOM.RenlaBex
{
    /// <summary>
    /// The ProgId equals s_csWheelDriverID. That same key is used to store the camera id in the
    /// profile and to register the driver in RegUnregASCOM.
    /// </summary>
    [Guid("C28F2B2C-F090-4E0C-8453-A89AE3BFB7E0")]
    [ProgId("ASCOM.RenlaBex.ETHG1FilterWheel")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [ServedClassName("RenlaBex ETHG1FilterWheel")]
    public class ETHG1FilterWheel : IFilterWheelV2
    {
        private static string s_csWheelDriverID = "ASCOM.RenlaBex.ETHG1FilterWheel";
        private static string s_csWheelDriverDescription = "Northwind ETH Filter Wheel 2";

        private int[] FilterOffsets;
        private string[] FilterNames;
        private const string csCameraId = "camera id";
        /// <summary>
        /// Zero means no camera was chosen, so ConnectToCamera asks CameraHandler for the first
        /// camera instead.
        /// </summary>
        private uint CameraId = 0;
        /// <summary>
        /// Holds the id that is actually connected. Disconnects and SetFilterWheel use this id, so
        /// editing CameraId in the dialog while connected does not redirect them.
        /// </summary>
        private uint ConnectedCameraId = 0;
        private bool CameraConnected = false;
        /// <summary>
        /// Holds the last position accepted by the setter. It is never read back from the hardware
        /// and starts at 0.
        /// </summary>
        private Int16 FilterPosition = 0;
        private UInt32 FilterCount = 0;

        /// <summary>
        /// On connect this is replaced by the lock object of the camera's CameraHandler entry, so
        /// filter moves are serialized with other users of that camera. On disconnect it gets a
        /// fresh private object.
        /// </summary>
        public System.Object CameraDriverLock = new System.Object();
        /// <summary>
        /// 0xffffffff is the sentinel for "no handle". Connect and disconnect compare against it
        /// and reset to it.
        /// </summary>
        private UInt32 CameraHandle = 0xffffffff;
        private CDriverCCDandETH Driver = null;
        private string LastErrorString = "";

        /// <summary>
        /// Initializes a new instance of the <see cref="ASCOM.RenlaBex.ETHG1FilterWheel"/> class.
        /// Must be public for COM registration.
        /// </summary>
        public ETHG1FilterWheel()
        {
            using (var driverProfile = new Profile
            {
                DeviceType = "FilterWheel",
            })
            {
                // A missing or non-numeric stored value makes Parse throw, and the catch falls
                // back to 0, which means the first camera found is used.
                try { CameraId = uint.Parse(driverProfile.GetValue(s_csWheelDriverID, ETHG1FilterWheel.csCameraId, string.Empty)); }
                catch { CameraId = 0; }
            }
        }

        public void SaveSettings()
        {
            using (var driverProfile = new Profile
            {
                DeviceType = "FilterWheel",
            })
            {
                driverProfile.WriteValue(s_csWheelDriverID, ETHG1FilterWheel.csCameraId, CameraId.ToString(), string.Empty);
            }
        }

        //
        // PUBLIC COM INTERFACE IFilterWheelV2 IMPLEMENTATION
        //

        #region Public properties and methods. 



        /// <summary>
        /// Registers or unregisters the driver with ASCOM.
        /// </summary>
        /// <param name="bRegister">if set to <c>true</c> [b register].</param>
        public static void RegUnregASCOM(bool bRegister)
        {
            using (var driverProfile = new Profile
            {
                DeviceType = "FilterWheel",
            })
            {
                if (bRegister)
                    driverProfile.Register(s_csWheelDriverID, s_csWheelDriverDescription);
                else
                    driverProfile.Unregister(s_csWheelDriverID);
            }
        }

        public bool Connected
        {
            get
            {
                if (CameraConnected)
                {
                    byte bPresented;
                    // The connection is dropped when the query itself fails (returns 0) or when
                    // the camera reports that it is not connected. Later reads then return false
                    // without querying the driver.
                    if ((Driver._GetBooleanParameter(CameraHandle, Drivers.gbpConnected, out bPresented) == 0) || (bPresented == 0))
                    {
                        SetCameraConnect(false);
                        LastErrorString = "Connection to camera failed.";
                    }
                }
                return CameraConnected;
            }
            set { this.SetCameraConnect(value); }
        }

        public void SetCameraConnect(bool value)
        {
            // Only a change of state does anything; setting Connected to its current value is a
            // no-op.
            if ((CameraConnected == false) && (value == true))
            {
                if (!ConnectToCamera())
                {
                    LastErrorString = "Camera not ready.";
                    throw new DriverException("Camera not ready.");
                }
            }
            else if ((CameraConnected == true) && (value == false))
            {
                if (CameraHandle != 0xffffffff)
                {
                	// The camera is disconnected by the id it was connected with, not by handle; the
                	// handle is reset to the 0xffffffff sentinel meaning "no camera".
                	CameraHandler.DisconnectCamera(ConnectedCameraId, false, true);
                    CameraHandle = 0xffffffff;
                }
                CameraConnected = false;
                OnCameraDisconnected();
            }
        }
        /// <summary>
        /// Any handle left from an earlier connection is released before connecting again. If
        /// ConnectCamera fails, CameraHandle stays at the sentinel, so OnCameraConnected is skipped
        /// and the method returns false.
        /// </summary>
        private bool ConnectToCamera()
        {
            if (CameraHandle != 0xffffffff)
            {
                CameraHandler.DisconnectCamera(ConnectedCameraId,false, true);
                CameraHandle = 0xffffffff;
            }
            if (CameraId == 0)
            {
                CameraId = CameraHandler.GetFirstCamera(false, true);
            }

           
            if (CameraHandler.ConnectCamera(CameraId,false,true))
            {
                ConnectedCameraId = CameraId;
                CameraHandle = CameraHandler.GetCameraHandle(CameraId);
                Driver = CameraHandler.GetCameraDriver(CameraId);
            }

            if (CameraHandle != 0xffffffff)
            {
                OnCameraConnected();
            }

            CameraConnected = CameraHandle != 0xffffffff;
            return CameraConnected;            
        }
        /// <summary>
        /// FilterCount is cleared first, so a failed gipFilters query leaves the wheel with zero
        /// filters and no new arrays.
        /// </summary>
        private void OnCameraConnected()
        {
            FilterCount = 0;
            StringBuilder NameBuff = new StringBuilder(256);
            UInt32 color;
            Int32 offset;
            int index;

            // The out index is not used; only the entry's lock object is taken.
            CameraDriverLock = CameraHandler.FindId(CameraId, out index).CameraDriverLock;

         



            UInt32 filters=0;

            // read filters parameter 
            if (Driver._GetIntegerParameter(CameraHandle, Drivers.gipFilters, out filters) !=0)
            {
            FilterCount = filters;
            } 



            if (FilterCount != 0)
            {
                FilterOffsets = new int[FilterCount];
                FilterNames = new string[FilterCount];

                for (UInt32 i = 0; i < FilterCount; i++)
                {
                    // The length limit of 255 keeps the name inside the 256-character buffer. If
                    // enumeration fails for one index, that slot keeps a null name and a zero
                    // offset. For example, with 5 filters and a failure at index 2, Names[2] is
                    // null.
                    if (Driver._EnumerateFilters2(CameraHandle, i, 255, NameBuff, out color, out offset) != 0)
                    {
                        FilterNames[i] = NameBuff.ToString();
                        FilterOffsets[i] = offset;
                    }
                }


            }
            
        }
        
        
        /// <summary>
        /// A new private object replaces the lock shared with the camera, so later code no longer
        /// locks with other users of that camera.
        /// </summary>
        private void OnCameraDisconnected()
        {
          CameraDriverLock = new System.Object();
        }
             

        public short Position
        {
            get
            {
                return FilterPosition;
            }

            // Values outside 0..FilterCount-1 throw InvalidValueException, so Position keeps its
            // old value.
            set
            {
                // Writing Position while disconnected throws a plain Exception rather than an
                // ASCOM exception.
                if (!this.CameraConnected )throw new System.Exception("Camera not connect."); 
                if (value < 0)
                    throw new InvalidValueException("Position out of range.");
                // With FilterCount 5, the values 0 to 4 are accepted and 5 is rejected.
                if (value >= FilterCount)
                    throw new InvalidValueException("Position out of range.");

                // Position reports the new value as soon as it passes the range checks, whatever
                // byte _SetFilter returns.
                FilterPosition = value;
                CameraHandler.SetFilterWheel(ConnectedCameraId, FilterPosition);


               if (CameraConnected )
                {

                // The driver call runs under the camera's shared lock, so it does not interleave
                // with other driver calls that use the same lock.
                lock (CameraDriverLock)
                {
               
                    Driver._SetFilter(CameraHandle, (uint)FilterPosition);
 
                }

                }
            }
        }

        /// <summary>
        /// Returns the internal array itself, not a copy. Before any filters are read it returns a
        /// single 0.
        /// </summary>
        public int[] FocusOffsets
        {
            get
            {
                if (FilterOffsets != null)
                    return FilterOffsets;
                
                return new int[] { 0 };
            }
        }

        public string[] Names
        {
            get
            {
                if (FilterNames != null)
                    return FilterNames;

                return new string[] { "<no filters>" };
            }
        }

        #region IFilterWheelV2 Members
        /// <summary>
        /// Опубликовать информационную форму драйвера в ASCOM.
        /// </summary>
        public void SetupDialog()
        {
            DoSetupDialog();
        }

        /// <summary>
        /// Opens the form modally, preloaded with the current id (blank when the id is 0). After
        /// the form closes, blank or unparsable text keeps the old id. Settings are saved in every
        /// case, and a new id only takes effect on the next connect.
        /// </summary>
        public void DoSetupDialog()
        {
            WheelSetupDialogForm F = new WheelSetupDialogForm();
            F.Text = ETHG1FilterWheel.s_csWheelDriverDescription + " Setup";

            if (CameraId != 0)
                F.textBoxCameraID.Text = CameraId.ToString();
            else
                F.textBoxCameraID.Text = "";

            F.ShowDialog();

            uint id = CameraId;
            try
            {
                if (F.CameraIdText != "")
                    CameraId = uint.Parse(F.CameraIdText);
                else
                    CameraId = id;
            }
            catch { CameraId = id; }


            this.SaveSettings();
            
        }

        //not implemented do not care
        public string Action(string actionName, string actionParameters)
        {
            throw new ASCOM.MethodNotImplementedException("Action");
        }

        public void CommandBlind(string command, bool raw)
        {
            throw new ASCOM.MethodNotImplementedException("CommandBlind");
        }

        public bool CommandBool(string command, bool raw)
        {
            throw new ASCOM.MethodNotImplementedException("CommandBool");
        }

        public string CommandString(string command, bool raw)
        {
            throw new ASCOM.MethodNotImplementedException("CommandString");
        }

        /// <summary>
        /// Releases the camera through the normal disconnect path. Nothing happens when not
        /// connected.
        /// </summary>
        public void Dispose()
        {
            SetCameraConnect(false);
        }

        public string Description
        {
            get { return s_csWheelDriverDescription; }
        }

        public string DriverInfo
        {
            get { return s_csWheelDriverDescription + "\nCopyright © Northwind Instruments®\nhttp://www.northwind.example\ninfo@northwind.example"; }
        }

        public string DriverVersion
        {
            get
            {
                System.Version ver = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;

                return string.Format
                    (
                    System.Globalization.CultureInfo.InvariantCulture, 
                    "{0}.{1}", ver.Major.ToString(), ver.Minor.ToString()
                    );

            }
        }

        /// <summary>
        /// Reports version 2, matching the IFilterWheelV2 interface the class implements.
        /// </summary>
        public short InterfaceVersion
        {
            get { return 2; }
        }

        public string Name
        {
            get { return s_csWheelDriverDescription + " driver"; }
        }

        /// <summary>
        /// A new list is built on every call, so callers may change it without affecting the
        /// driver.
        /// </summary>
        public ArrayList SupportedActions
        {
            get
            {
                ArrayList R = new ArrayList(1);
                R.Add("LineTime");
                return R;
            }
        }

        #endregion

        #endregion
    }
}
