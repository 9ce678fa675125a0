// Stand-in for the PLC at the far end of the serial line: there is no controller here.
// It serves one serial port, reads frames ENQ(0x05)...EOT(0x04) and answers Cnet (RSS, RSB, WSS,
// WSB) and dedicated-protocol (G, R, W) frames from a word table per device letter.
// Unwritten words are 0000. A word address is its decimal number; a bit address is the word
// number plus one hex digit for the bit (M0015 = bit 5 of M001), and consecutive bits run on into
// the next word. Counts and lengths in frames are two hex digits.
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text;
using System.Threading;

namespace PlcStandIn
{
    public class Plc
    {
        private const char ENQ = (char)0x05, EOT = (char)0x04, ACK = (char)0x06, NAK = (char)0x15, ETX = (char)0x03;
        private const string DEVICES = "PMKLFTCSD";

        private readonly SerialPort m_Port;
        private readonly Dictionary<string, int> m_Words = new Dictionary<string, int>();
        private Thread m_Thread;
        private volatile bool m_bRun;

        public Plc(string szPortName)
        {
            m_Port = new SerialPort(szPortName, 9600, Parity.None, 8, StopBits.One);
            m_Port.ReadTimeout = 100;
        }

        public static void Main(string[] args)
        {
            Plc plc = new Plc(args[0]);
            plc.Start();
            plc.m_Thread.Join();
        }

        #region Start/Stop
        public void Start()
        {
            m_Port.Open();
            m_bRun = true;
            m_Thread = new Thread(Serve) { IsBackground = true };
            m_Thread.Start();
        }

        public void Stop()
        {
            m_bRun = false;
            m_Thread.Join();
            m_Port.Close();
        }

        private void Serve()
        {
            StringBuilder sbFrame = null;
            while (m_bRun)
            {
                int nByte;
                try { nByte = m_Port.ReadByte(); }
                catch (TimeoutException) { continue; }

                if (nByte == ENQ) sbFrame = new StringBuilder();
                else if (nByte == EOT && sbFrame != null)
                {
                    byte[] byReply = Encoding.ASCII.GetBytes(Answer(sbFrame.ToString()));
                    m_Port.Write(byReply, 0, byReply.Length);
                    sbFrame = null;
                }
                else if (sbFrame != null) sbFrame.Append((char)nByte);
            }
        }
        #endregion

        #region Answer
        /// <summary>
        /// The reply to one frame, given without its ENQ and EOT.
        /// </summary>
        private string Answer(string szFrame)
        {
            string szCmd = szFrame.Length > 2 ? szFrame.Substring(2, 1) : "";
            if (szFrame.Length > 4 && (szFrame.Substring(3, 2) == "SS" || szFrame.Substring(3, 2) == "SB"))
                szCmd = szFrame.Substring(2, 3);
            try
            {
                Reader rd = new Reader(szFrame, 2 + szCmd.Length);
                StringBuilder sbData = new StringBuilder();
                switch (szCmd)
                {
                    case "RSS":
                        int nBlocks = rd.Hex();
                        sbData.Append(nBlocks.ToString("X2"));
                        for (int i = 0; i < nBlocks; i++)
                        {
                            Name name = Name.Parse(rd.Take(rd.Hex()));
                            if (name.bBit) sbData.Append("01").Append(GetBit(name.cDevice, name.nBit) ? "01" : "00");
                            else sbData.Append("02").Append(GetWord(name.cDevice, name.nWord).ToString("X4"));
                        }
                        break;
                    case "RSB":
                        Name rsb = Name.Parse(rd.Take(rd.Hex()));
                        int nWords = rd.Hex();
                        sbData.Append("01").Append((nWords * 2).ToString("X2"));
                        for (int i = 0; i < nWords; i++) sbData.Append(GetWord(rsb.cDevice, rsb.nWord + i).ToString("X4"));
                        break;
                    case "WSS":
                        int nWrites = rd.Hex();
                        for (int i = 0; i < nWrites; i++)
                        {
                            Name name = Name.Parse(rd.Take(rd.Hex()));
                            if (name.bBit) SetBit(name.cDevice, name.nBit, rd.Hex() != 0);
                            else SetWord(name.cDevice, name.nWord, rd.Hex(4));
                        }
                        break;
                    case "WSB":
                        Name wsb = Name.Parse(rd.Take(rd.Hex()));
                        int nCount = rd.Hex();
                        for (int i = 0; i < nCount; i++) SetWord(wsb.cDevice, wsb.nWord + i, rd.Hex(4));
                        break;
                    case "G":
                    case "R":
                    case "W":
                        char cDevice = Name.Device(rd.Take(1)[0]);
                        string szAddress = rd.Take(4);
                        int nQty = rd.Hex();
                        for (int i = 0; i < nQty; i++)
                        {
                            if (szCmd == "G") sbData.Append(GetBit(cDevice, Name.Bit(szAddress) + i) ? '1' : '0');
                            else if (szCmd == "R") sbData.Append(GetWord(cDevice, int.Parse(szAddress) + i).ToString("X4"));
                            else SetWord(cDevice, int.Parse(szAddress) + i, rd.Hex(4));
                        }
                        break;
                    default:
                        throw new FormatException();
                }
                rd.End();
                // This stub always replies with station 00 and answers a frame whatever station
                // its first two characters name. A real Cnet station replies with its own station
                // number and does not answer frames addressed to other stations.
                return ACK + "00" + szCmd + sbData + ETX;
            }
            catch (DeviceException)
            {
                return NAK + "00" + szCmd + "1132" + ETX;
            }
            catch (Exception)
            {
                return NAK + "00" + szCmd + "6001" + ETX;
            }
        }
        #endregion

        #region Word table
        private int GetWord(char cDevice, int nWord)
        {
            int nValue;
            return m_Words.TryGetValue(cDevice.ToString() + nWord, out nValue) ? nValue : 0;
        }

        private void SetWord(char cDevice, int nWord, int nValue)
        {
            m_Words[cDevice.ToString() + nWord] = nValue;
        }

        private bool GetBit(char cDevice, int nBit)
        {
            return (GetWord(cDevice, nBit / 16) & (1 << (nBit % 16))) != 0;
        }

        private void SetBit(char cDevice, int nBit, bool bOn)
        {
            int nWord = GetWord(cDevice, nBit / 16);
            SetWord(cDevice, nBit / 16, bOn ? nWord | (1 << (nBit % 16)) : nWord & ~(1 << (nBit % 16)));
        }
        #endregion

        #region Frame reading
        private class DeviceException : Exception { }

        /// <summary>
        /// A Cnet device name: '%', device letter, 'X' or 'W', address.
        /// </summary>
        private struct Name
        {
            public char cDevice;
            public bool bBit;
            public int nWord, nBit;

            public static Name Parse(string szName)
            {
                if (szName[0] != '%' || (szName[2] != 'X' && szName[2] != 'W')) throw new FormatException();
                Name name = new Name { cDevice = Device(szName[1]), bBit = szName[2] == 'X' };
                string szAddress = szName.Substring(3);
                if (name.bBit) name.nBit = Bit(szAddress);
                else name.nWord = int.Parse(szAddress);
                return name;
            }

            public static char Device(char cDevice)
            {
                if (DEVICES.IndexOf(cDevice) < 0) throw new DeviceException();
                return cDevice;
            }

            public static int Bit(string szAddress)
            {
                return int.Parse(szAddress.Substring(0, szAddress.Length - 1)) * 16
                    + Convert.ToInt32(szAddress.Substring(szAddress.Length - 1), 16);
            }
        }

        private class Reader
        {
            private readonly string m_szText;
            private int m_nPos;

            public Reader(string szText, int nPos)
            {
                m_szText = szText;
                m_nPos = nPos;
            }

            public string Take(int nLen)
            {
                string szPart = m_szText.Substring(m_nPos, nLen);
                m_nPos += nLen;
                return szPart;
            }

            public int Hex(int nDigits = 2)
            {
                return Convert.ToInt32(Take(nDigits), 16);
            }

            public void End()
            {
                if (m_nPos != m_szText.Length) throw new FormatException();
            }
        }
        #endregion
    }
}
