using System;
using System.IO.Ports;
using System.Text;

namespace nsWinSerial
{
    /// <summary>
    /// PLC 와 연결된 시리얼 포트 (8 data bits, no parity, 1 stop bit).
    /// </summary>
    public class WinSerial
    {
        private const int ETX = 0x03;
        private const int TIME_OUT = 1000;      // 수신 대기 (ms)

        private SerialPort m_Port;

        public WinSerial(string szPortName, int nBaudRate)
        {
            m_Port = new SerialPort(szPortName, nBaudRate, Parity.None, 8, StopBits.One);
            m_Port.ReadTimeout = TIME_OUT;
            m_Port.WriteTimeout = TIME_OUT;
        }

        #region Open/Close
        /// <summary>
        /// 포트를 연다. 성공 0, 실패 -1.
        /// </summary>
        public int Open()
        {
            try
            {
                m_Port.Open();
                return 0;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        public void Close()
        {
            if (m_Port.IsOpen) m_Port.Close();
        }
        #endregion

        #region Send
        /// <summary>
        /// Frame 을 ASCII 로 송신한다. 보낸 바이트 수, 실패시 -1.
        /// </summary>
        public int Send(string szSendStr)
        {
            try
            {
                byte[] bySend = Encoding.ASCII.GetBytes(szSendStr);
                m_Port.Write(bySend, 0, bySend.Length);
                return bySend.Length;
            }
            catch (Exception)
            {
                return -1;
            }
        }
        #endregion

        #region Read_PLC
        /// <summary>
        /// ETX 까지 응답 하나를 읽는다 (ETX 포함). 받은 길이, Time Out 이나 실패시 -1.
        /// </summary>
        public int Read_PLC(ref string szReadStr)
        {
            try
            {
                StringBuilder sbRead = new StringBuilder();
                int nByte;
                do
                {
                    nByte = m_Port.ReadByte();
                    if (nByte < 0) return -1;
                    sbRead.Append((char)nByte);
                } while (nByte != ETX);

                szReadStr = sbRead.ToString();
                return szReadStr.Length;
            }
            catch (Exception)
            {
                return -1;
            }
        }
        #endregion
    }
}
