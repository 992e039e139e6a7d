/*
 * Drives the filter wheel driver from the command line. A first argument of "register" or
 * "unregister" goes to RegUnregASCOM, and "setup" opens the dialog. Any other run connects, prints
 * the description, the version and each filter with its focus offset, then moves to each argument
 * as a position before disconnecting. Any exception is printed and gives exit code 1.
 */
using System;

using ASCOM.DeviceInterface;

namespace ASCOM.RenlaBex.Example
{
    /// <summary>
    /// Plays the ASCOM client's part: "register" / "unregister" the driver, open its "setup"
    /// dialog, or connect, list the filters, move the wheel to each position given and disconnect.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            try
            {
                if ((args.Length > 0) && ((args[0] == "register") || (args[0] == "unregister")))
                {
                    ETHG1FilterWheel.RegUnregASCOM(args[0] == "register");
                    return 0;
                }

                IFilterWheelV2 Wheel = new ETHG1FilterWheel();
                if ((args.Length > 0) && (args[0] == "setup"))
                {
                    Wheel.SetupDialog();
                    return 0;
                }

                Wheel.Connected = true;
                Console.WriteLine("{0} {1}", Wheel.Description, Wheel.DriverVersion);
                string[] Names = Wheel.Names;
                int[] Offsets = Wheel.FocusOffsets;
                // Offsets is read with the same index as Names, so this loop relies on
                // FocusOffsets being at least as long as Names.
                for (int i = 0; i < Names.Length; i++)
                    Console.WriteLine("{0} {1} {2}", i, Names[i], Offsets[i]);

                foreach (string Arg in args)
                {
                    // short.Parse throws on text that is not a number in range, and the catch
                    // turns that into exit code 1; with no arguments this loop is skipped.
                    Wheel.Position = short.Parse(Arg);
                    Console.WriteLine("Position {0}", Wheel.Position);
                }
                Wheel.Connected = false;
                return 0;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return 1;
            }
        }
    }
}
