/*
 * Opens the serial port named on the command line at 9600 baud and runs several calls once each,
 * printing one line per call. It writes the given values and reads them back with the Cnet
 * continuous and block word calls. It then writes and reads one Cnet bit, writes and reads the
 * values with Master-K, and reads 16 Master-K bits. Each read fills an array or string through
 * ref, and Print shows that beside the call's return value. The exit code reports only bad usage
 * (2) and a port that cannot be opened (1); the calls' own return values never change it.
 */
using System;
using System.Linq;
using nsMaster_K_Clasic;
using nsMaster_K_Cnet;
using nsWinSerial;

namespace Example
{
    /// <summary>
    /// Example.exe PORT DEVICE VALUE... (VALUE: four hex digits, one to four of them).
    /// Writes the values and reads them back with each call of both protocols, logging every frame.
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            // PORT and DEVICE plus one to four values make three to six arguments; for example,
            // four values give six.
            if (args.Length < 3 || args.Length > 6)
            {
                Console.WriteLine("usage: Example.exe PORT DEVICE VALUE... (one to four values of four hex digits)");
                return 2;
            }
            string szDevice = args[1];
            string[] szValues = args.Skip(2).ToArray();
            int nCount = szValues.Length;

            WinSerial plc = new WinSerial(args[0], 9600);
            if (plc.Open() < 0)
            {
                Console.WriteLine("cannot open " + args[0]);
                return 1;
            }

            #region Cnet
            string[] szResponse = new string[nCount];
            Print("Cnet_Frame.Write_Word_Data_Continue", Cnet_Frame.Write_Word_Data_Continue(plc, szDevice, "0000", szValues, nCount, "Y"));
            // Arguments are evaluated left to right, so szResponse is read only after the call has
            // filled it through ref.
            Print("Cnet_Frame.Read_Word_Data_Continue", Cnet_Frame.Read_Word_Data_Continue(plc, szDevice, "0000", nCount, ref szResponse, "Y"), szResponse);

            // One decimal four-digit address per value, starting at 0100; for example, three
            // values give 0100, 0101 and 0102, away from the 0000 range written above.
            string[] szAddress = Enumerable.Range(100, nCount).Select(n => n.ToString("0000")).ToArray();
            szResponse = new string[nCount];
            Print("Cnet_Frame.Write_Word_Data_Block", Cnet_Frame.Write_Word_Data_Block(plc, szDevice, szAddress, szValues, nCount, "Y"));
            Print("Cnet_Frame.Read_Word_Data_Block", Cnet_Frame.Read_Word_Data_Block(plc, szDevice, szAddress, ref szResponse, nCount, "Y"), szResponse);

            string szBit = "";
            Print("Cnet_Frame.Write_Bit_Data", Cnet_Frame.Write_Bit_Data(plc, "M", "0010", "01", "Y"));
            Print("Cnet_Frame.Read_Bit_Data", Cnet_Frame.Read_Bit_Data(plc, "M", "0010", ref szBit, "Y"), szBit);
            #endregion

            #region Master_K
            szResponse = new string[nCount];
            Print("Master_K.Write_Word_Data", Master_K.Write_Word_Data(plc, szDevice, "0200", szValues, nCount, "Y"));
            Print("Master_K.Read_Word_Data", Master_K.Read_Word_Data(plc, szDevice, "0200", ref szResponse, nCount, "Y"), szResponse);

            string[] szBits = new string[16];
            // Concat joins the 16 entries into one printed column.
            Print("Master_K.Read_Bit_Data", Master_K.Read_Bit_Data(plc, "M", "0010", ref szBits, 16, "Y"), string.Concat(szBits));
            #endregion

            plc.Close();
            return 0;
        }

        private static void Print(string szCall, int nRet, params string[] szValues)
        {
            // The call name is left-aligned in 36 columns and the return value right-aligned in 3;
            // with no values the last column stays empty.
            Console.WriteLine("{0,-36} {1,3}  {2}", szCall, nRet, string.Join(" ", szValues));
        }
    }
}
