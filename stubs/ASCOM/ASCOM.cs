// Stand-in for the ASCOM Platform, which is not here: only the types and members that the
// RenlaBex driver uses. Profile keeps its values in the registry (Mono's own, under Linux).
using System;
using System.Collections;
using Microsoft.Win32;

namespace ASCOM
{
    public class DriverException : Exception
    {
        public DriverException(string message) : base(message)
        {
        }
    }

    public class InvalidValueException : DriverException
    {
        public InvalidValueException(string message) : base(message)
        {
        }
    }

    public class MethodNotImplementedException : DriverException
    {
        public MethodNotImplementedException(string method) : base(method + " is not implemented.")
        {
        }
    }
}

namespace ASCOM.Attributes
{
    /// <summary>
    /// This stub drops the name; the ASCOM Platform's attribute keeps it as its DisplayName.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ServedClassNameAttribute : Attribute
    {
        public ServedClassNameAttribute(string name)
        {
        }
    }
}

namespace ASCOM.DeviceInterface
{
    public interface IFilterWheelV2
    {
        bool Connected { get; set; }
        short Position { get; set; }
        int[] FocusOffsets { get; }
        string[] Names { get; }
        void SetupDialog();
        string Action(string actionName, string actionParameters);
        void CommandBlind(string command, bool raw);
        bool CommandBool(string command, bool raw);
        string CommandString(string command, bool raw);
        void Dispose();
        string Description { get; }
        string DriverInfo { get; }
        string DriverVersion { get; }
        short InterfaceVersion { get; }
        string Name { get; }
        ArrayList SupportedActions { get; }
    }
}

namespace ASCOM.Utilities
{
    /// <summary>
    /// Driver settings under Software\ASCOM\&lt;DeviceType&gt; Drivers\&lt;driverId&gt; of the
    /// current user's registry.
    /// </summary>
    public class Profile : IDisposable
    {
        public string DeviceType { get; set; }

        private string KeyPath(string driverId, string subKey)
        {
            // This stub keeps driver profiles under the current user's hive, while the ASCOM
            // Platform keeps them under the local machine's registry.
            string path = @"Software\ASCOM\" + DeviceType + @" Drivers\" + driverId;
            return string.IsNullOrEmpty(subKey) ? path : path + @"\" + subKey;
        }

        public string GetValue(string driverId, string name, string subKey)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyPath(driverId, subKey)))
            {
                return key == null ? "" : Convert.ToString(key.GetValue(name, ""));
            }
        }

        public void WriteValue(string driverId, string name, string value, string subKey)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyPath(driverId, subKey)))
            {
                key.SetValue(name, value);
            }
        }

        public void Register(string driverId, string description)
        {
            WriteValue(driverId, "", description, "");
        }

        public void Unregister(string driverId)
        {
            Registry.CurrentUser.DeleteSubKeyTree(KeyPath(driverId, ""), false);
        }

        public void Dispose()
        {
        }
    }
}
