/*  This is a wrapper class for access gxeth.dll driver functions.
 * 
 */

using System;
using System.Text;
using System.Windows.Forms;


using System.Runtime.InteropServices;

namespace ASCOM.RenlaBex
{
    /// <summary>
    /// Index values passed to GetBooleanParameter (gbp), GetIntegerParameter (gip),
    /// GetStringParameter (gsp) and GetValue (gv). They must match the numbering used inside
    /// gxeth.dll.
    /// </summary>
    public class Drivers
    {

        //Flags
        public const uint gbpConnected = 0;
        public const uint gbpSubFrame = 1;
        public const uint gbpReadModes = 2;
        public const uint gbpShutter = 3;
        public const uint gbpCooler = 4;
        public const uint gbpFan = 5;
        public const uint gbpFilters = 6;
        public const uint gbpGuide = 7;
        public const uint gbpWindowHeating = 8;
        public const uint gbpPreflash = 9;

        public const uint gbpGain = 13;
        public const uint gbpReadBeforeClose = 15;
        public const uint gbpGPS = 16;
       
        public const uint gbpRGB = 0x0080;
        public const uint gbpCMY = 0x0081;
        public const uint gbpCMYG = 0x0082;
        public const uint gbpDebayerXOdd = 0x0083;
        public const uint gbpDebayerYOdd = 0x0084;
        
        public const uint gbpInterlaced = 0x0100;


        public const uint gbpReadPowerUtilization=0x00010000; 

        //Integers
        public const uint gipCameraId = 0;
        public const uint gipChipW = 1;
        public const uint gipChipD = 2;
        public const uint gipPixelW = 3;
        public const uint gipPixelD = 4;

        public const uint gipMaxBinningX = 5;
        public const uint gipMaxBinningY = 6;
        public const uint gipReadModes = 7;
        public const uint gipFilters = 8;


        public const uint gipMinimalExposure = 9;
        public const uint gipMaximalExposure = 10;
        public const uint gipMaximalMoveTime = 11;

        public const uint gipDefaultReadMode = 12;
        public const uint gipPreviewReadMode = 13;
        public const uint gipMaxWindowHeating = 14;
        public const uint gipMaxFan = 15;

        public const uint gipMaxGain = 16;
        public const uint gipMaxPossiblePixelValue = 17;
        public const uint gipLineTime = 18;
       
        public const uint gipFirmwareMajor = 128;
        public const uint gipFirmwareMinor = 129;
        public const uint gipFirmwareBuild = 130;

        public const uint gipDriverMajor = 131;
        public const uint gipDriverMinor = 132;
        public const uint gipDriverBuild = 133;


        //Strings
        public const uint gspCameraDescription = 0;
        public const uint gspManufacturer = 1;
        public const uint gspCameraSerial = 2;
        public const uint gspChipDescription = 3;

        //Values
        public const uint gvChipTemperature = 0;
        public const uint gvHotTemperature = 1;
        public const uint gvCameraTemperature = 2;
        public const uint gvEnvironmentTemperature = 3;

        public const uint gvSupplyVoltage = 10;
        public const uint gvPowerUtilization = 11;
       
        public const uint gvADCGain = 20;


    }

    #region Define communication with gxeth.dll driver
    /// <summary>
    /// Managed bindings for gxeth.dll. The byte-returning calls return nonzero on success and 0 on
    /// failure, which is how the filter wheel code tests them.
    /// </summary>
    public class CDriverCCDandETH
    {


        /// <summary>
        /// Resolved by the loader at first call; the DLL must be findable next to the assembly or
        /// on the search path, or the call throws DllNotFoundException.
        /// </summary>
        const string CameraDriverDllName = "gxeth.dll";

        #region All commands declared in the gxeth.dll
        // int __stdcall RegisterNotifyHWND(unsigned long Handle, HWND h);
        [DllImport(CameraDriverDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void RegisterNotifyHWND(UInt32 Handle, IntPtr HWND);

        // unsigned long __stdcall Initialize(unsigned long Id);
        [DllImport(CameraDriverDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt32 Initialize(UInt32 Id);

        //unsigned char __stdcall ReadPowerUtilization(unsigned long Handle, float *Utilization)

        [DllImport(CameraDriverDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte ReadPowerUtilization(UInt32 Handle, out float Utilization);                                

        //void __stdcall Release(unsigned long Handle);
        [DllImport(CameraDriverDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void Release(UInt32 Handle);

        //typedef void (__stdcall* EnumCallBack)(unsigned long Id);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void EnumCallBack(UInt32 Id);
        //void __stdcall Enumerate(EnumCallBack);
        [DllImport(CameraDriverDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void Enumerate(EnumCallBack e);

        //unsigned char __stdcall GetBooleanParameter(unsigned long Handle, unsigned long Index, unsigned char *Value);
        [DllImport(CameraDriverDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte GetBooleanParameter(UInt32 Handle, UInt32 Index, out byte Value);

        //unsigned char __stdcall GetIntegerParameter(unsigned long Handle, unsigned long Index, unsigned long *Value);
        [DllImport(CameraDriverDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte GetIntegerParameter(UInt32 Handle, UInt32 Index, out UInt32 Value);

        //unsigned char __stdcall GetStringParameter(unsigned long Handle, unsigned long Index, char *String);
        [DllImport(CameraDriverDllName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte GetStringParameter(UInt32 Handle, UInt32 Index, Int32 String_HIGH, StringBuilder String);

        //unsigned char __stdcall GetValue(unsigned long Handle, unsigned long Index, float *Value);
        [DllImport(CameraDriverDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte GetValue(UInt32 Handle, UInt32 Index, out  float Value);

        //void __stdcall ClearSensor(unsigned long Handle);
        [DllImport(CameraDriverDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void ClearSensor(UInt32 Handle);

        //void __stdcall Open(unsigned long Handle);
        [DllImport(CameraDriverDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void Open(UInt32 Handle);

        //void __stdcall Close(unsigned long Handle);
        [DllImport(CameraDriverDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void Close(UInt32 Handle);

        //void __stdcall BeginExposure(unsigned long Handle, unsigned char UseShutter);
        [DllImport(CameraDriverDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void BeginExposure(UInt32 Handle, byte UseShutter);


        //void __stdcall EndExposure(unsigned long Handle, unsigned char UseShutter, unsigned char AbortData);
        [DllImport(CameraDriverDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void EndExposure(UInt32 Handle, byte UseShutter, byte AbortData);

        //unsigned char __stdcall GetImage(unsigned long Handle, long x, long y, long w, long d, unsigned long BufferLen, unsigned short *BufferAdr);
        [DllImport(CameraDriverDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte GetImage(UInt32 Handle, int x, int y,int w,int d,UInt32 BufferLen, UInt16[] BufferAdr);

        //unsigned char __stdcall ReadImage(unsigned long Handle, unsigned long BufferLen, unsigned short *BufferAdr);
        [DllImport(CameraDriverDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte ReadImage(UInt32 Handle, UInt32 BufferLen, UInt16[] BufferAdr);

        //unsigned char __stdcall StartExposure(unsigned long Handle, double ExpTime, unsigned char UseShutter, long x, long y, long w, long d);
        [DllImport(CameraDriverDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte StartExposure(UInt32 Handle, double ExpTime, byte UseShutter, int x, int y, int w, int d);

        //unsigned char __stdcall GetImageExposure(unsigned long Handle, double ExpTime, unsigned char UseShutter, long x, long y, long w, long d, unsigned long BufferLen, unsigned short *BufferAdr);
        [DllImport(CameraDriverDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte GetImageExposure(UInt32 Handle, double ExpTime, byte UseShutter, int x, int y, int w, int d, UInt32 BufferLen, UInt16[] BufferAdr);


        //unsigned char __stdcall EnumerateFilters2(unsigned long Handle, unsigned long Index, unsigned long String_HIGH, char *String, unsigned long *Color, int *Offest); 
        [DllImport(CameraDriverDllName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte EnumerateFilters2(UInt32 Handle, UInt32 Index, Int32 String_HIGH, StringBuilder String, out UInt32 Color, out Int32 Offest);

        //unsigned char __stdcall EnumerateReadModes(unsigned long Handle, long Index, unsigned long String_HIGH, char *String);
        [DllImport(CameraDriverDllName, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte EnumerateReadModes(UInt32 Handle, Int32 Index, Int32 String_HIGH, StringBuilder String);

       //unsigned char __stdcall SetReadMode(unsigned long Handle, long Mode);
        [DllImport(CameraDriverDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte SetReadMode(UInt32 Handle, Int32 Mode);

        //unsigned char __stdcall SetBinning(unsigned long Handle, unsigned long x, unsigned long y);
        [DllImport(CameraDriverDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte SetBinning(UInt32 Handle, UInt32 x, UInt32 y);

        //unsigned char __stdcall SetFilter(unsigned long Handle, unsigned long Index);
        [DllImport(CameraDriverDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte SetFilter(UInt32 Handle, UInt32 Index);

        //void __stdcall SetTemperature(unsigned long Handle, float Temperature);
        [DllImport(CameraDriverDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetTemperature(UInt32 Handle, float Temperature);

        //void __stdcall SetGain(unsigned long Handle, unsigned long gain)
        [DllImport(CameraDriverDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetGain(UInt32 Handle, UInt32 gain);
 

        //void __stdcall SetTemperatureRamp(unsigned long Handle, float TemperatureRamp);
        [DllImport(CameraDriverDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetTemperatureRamp(UInt32 Handle, float TemperatureRamp);

        //unsigned char __stdcall SetWindowHeating(unsigned long Handle, unsigned char On);
        [DllImport(CameraDriverDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte SetWindowHeating(UInt32 Handle, byte On);

        //unsigned char __stdcall SetPreflash(unsigned long Handle, double PreflashTime, unsigned long ClearNum);
        [DllImport(CameraDriverDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte SetPreflash(UInt32 Handle, double PreflashTime, UInt32 ClearNum);

        //unsigned char __stdcall SetFan(unsigned long Handle, unsigned char On);
        [DllImport(CameraDriverDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte SetFan(UInt32 Handle, byte On);


        //unsigned char __stdcall MoveTelescope(unsigned long Handle, short RADurationMs, short DecDurationMs);
        [DllImport(CameraDriverDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte MoveTelescope(UInt32 Handle, Int16 RADurationMs, Int16 DecDurationMs);

        //unsigned char __stdcall MoveInProgress(unsigned long Handle, unsigned char *Moving);
        [DllImport(CameraDriverDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte MoveInProgress(UInt32 Handle, out byte Moving);

        //void __stdcall Configure(unsigned long Handle, HWND h);
        [DllImport(CameraDriverDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void Configure(UInt32 Handle, IntPtr h);

        //unsigned char __stdcall ImageReady(unsigned long Handle, unsigned char *Ready);
        [DllImport(CameraDriverDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte ImageReady(UInt32 Handle, out byte Ready);

        //unsigned char __stdcall GetImageTimeStamp(unsigned long Handle, int *Year, int *Month, 
        //    int *Day, int *Hour, int *Minute, double *Second)
        [DllImport(CameraDriverDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte GetImageTimeStamp(UInt32 Handle, out int Year, out int Month, out int Day,out int Hour,out int Minute , out double Second);


        
        #endregion
        #region All functions that wraps the driver functions
        //this is virtual to allow to call the driver from devman instead the gxeth.
        public virtual void _RegisterNotifyHWND(UInt32 Handle, IntPtr HWND)
        {
            RegisterNotifyHWND( Handle,  HWND);
        }

        public virtual UInt32 _Initialize(UInt32 Id)
        {
            return Initialize(Id);
        }

        public virtual byte _ReadPowerUtilization(UInt32 Handle, out float Utilization)
        {
            return ReadPowerUtilization( Handle, out Utilization);  
        }

        public virtual void _Release(UInt32 Handle)
        {
            Release(Handle);
        }

        public virtual byte _GetBooleanParameter(UInt32 Handle, UInt32 Index, out byte Value)
        {
            return GetBooleanParameter(Handle, Index, out Value);
        }

        public virtual byte _GetIntegerParameter(UInt32 Handle, UInt32 Index, out UInt32 Value)
        {
            return GetIntegerParameter(Handle, Index, out Value);
        }

        public virtual byte _GetStringParameter(UInt32 Handle, UInt32 Index, Int32 String_HIGH, StringBuilder String)
        {
            return GetStringParameter(Handle, Index, String_HIGH, String);
        }

        public virtual byte _GetValue(UInt32 Handle, UInt32 Index, out  float Value)
        {
            return GetValue(Handle, Index, out Value);
        }

        public virtual void _ClearSensor(UInt32 Handle)
        {
            ClearSensor(Handle);
        }

        public virtual void _Open(UInt32 Handle)
        {
            Open(Handle);
        }

        public virtual void _Close(UInt32 Handle)
        {
            Close(Handle);
        }

        public virtual void _BeginExposure(UInt32 Handle, byte UseShutter)
        {
            BeginExposure(Handle, UseShutter);
        }


        public virtual void _EndExposure(UInt32 Handle, byte UseShutter, byte AbortData)
        {
            EndExposure( Handle,  UseShutter,  AbortData);
        }

        public virtual byte _GetImage(UInt32 Handle, int x, int y, int w, int d, UInt32 BufferLen, UInt16[] BufferAdr)
        {
            return GetImage(Handle, x, y, w, d, BufferLen, BufferAdr);
        }

        public virtual byte _ReadImage(UInt32 Handle, UInt32 BufferLen, UInt16[] BufferAdr)
        {
            return ReadImage(Handle, BufferLen, BufferAdr);
        }

        public virtual byte _StartExposure(UInt32 Handle, double ExpTime, byte UseShutter, int x, int y, int w, int d)
        {
           return StartExposure( Handle,  ExpTime,  UseShutter,  x,  y,  w,  d);
        }

        public virtual byte _GetImageExposure(UInt32 Handle, double ExpTime, byte UseShutter, int x, int y, int w, int d, UInt32 BufferLen, UInt16[] BufferAdr)
        {
            return GetImageExposure( Handle,  ExpTime,  UseShutter,  x,  y,  w,  d, BufferLen,  BufferAdr);
        }

        /// <summary>
        /// String_HIGH is the usable length of the StringBuilder; callers must size the builder
        /// above it, as OnCameraConnected does with 256 versus 255. The native side fills the name
        /// as ANSI text.
        /// </summary>
        public virtual byte _EnumerateFilters2(UInt32 Handle, UInt32 Index, Int32 String_HIGH, StringBuilder String, out UInt32 Color, out Int32 Offest)
        {
           return EnumerateFilters2( Handle,  Index,  String_HIGH,  String,  out Color,  out Offest); 
        }

        public virtual byte _EnumerateReadModes(UInt32 Handle, Int32 Index, Int32 String_HIGH, StringBuilder String)
        {
            return EnumerateReadModes(Handle, Index, String_HIGH, String);
        }

        public virtual byte _SetReadMode(UInt32 Handle, Int32 Mode)
        {
            return SetReadMode( Handle,  Mode);
        }

        public virtual byte _SetBinning(UInt32 Handle, UInt32 x, UInt32 y)
        {
            return SetBinning( Handle,  x,  y);
        }

        public virtual byte _SetFilter(UInt32 Handle, UInt32 Index)
        {
            return SetFilter( Handle,  Index);
        }

        public virtual void _SetTemperature(UInt32 Handle, float Temperature)
        {
            SetTemperature( Handle,  Temperature);
        }

        public virtual void _SetGain(UInt32 Handle, UInt32 gain)
        {
            SetGain(Handle, gain);
        }

        public virtual void _SetTemperatureRamp(UInt32 Handle, float TemperatureRamp)
        {
            SetTemperatureRamp( Handle,  TemperatureRamp);
        }

        public virtual byte _SetWindowHeating(UInt32 Handle, byte On)
        {
            return SetWindowHeating( Handle,  On);
        }

        public virtual byte _SetPreflash(UInt32 Handle, double PreflashTime, UInt32 ClearNum)
        {
            return SetPreflash( Handle,  PreflashTime,  ClearNum);
        }

        public virtual byte _SetFan(UInt32 Handle, byte On)
        {
            return SetFan( Handle,  On);
        }


        public virtual byte _MoveTelescope(UInt32 Handle, Int16 RADurationMs, Int16 DecDurationMs)
        {
          return MoveTelescope( Handle,  RADurationMs,  DecDurationMs);
        }

        public virtual byte _MoveInProgress(UInt32 Handle, out byte Moving)
        {
            return MoveInProgress( Handle,  out Moving);
        }

        public virtual void _Configure(UInt32 Handle, IntPtr h)
        {
            Configure( Handle,  h);
        }

        public virtual byte _ImageReady(UInt32 Handle, out byte Ready)
        {
            return  ImageReady( Handle,  out Ready);
        }

        public virtual byte _GetImageTimeStamp(UInt32 Handle, out int Year, out int Month, out int Day, out int Hour, out int Minute, out double Second)
        {
           return GetImageTimeStamp( Handle,  out Year,  out Month,  out Day, out Hour,  out Minute, out Second);
        }

        /// <summary>
        /// Has no native counterpart here and always returns 0, which callers read as failure.
        /// </summary>
        public virtual byte _AbortExposure(UInt32 Handle, byte DownloadFlag)
        {
            	return 0;
        }
        #endregion
    }
    

  
    /// <summary>
    /// Adds nothing; it shares every binding and the same gxeth.dll with its base class.
    /// </summary>
    public class CDriverCMOS : CDriverCCDandETH
    {
    }
    #endregion
}
