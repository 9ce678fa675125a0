using System;
using System.IO;
using System.Linq;
using nsMaster_K_Clasic;
using nsMaster_K_Cnet;
using nsWinSerial;
using Xunit;

namespace MasterK.Tests
{
    /// <summary>
    /// Each call of both protocols through a real WinSerial, with the PLC stand-in at the far end.
    /// </summary>
    [Collection("Line")]
    public class LineTests
    {
        private readonly LineFixture m_Line;

        public LineTests(LineFixture line)
        {
            m_Line = line;
            // xUnit builds a new instance for each test while the fixture is shared, so clearing
            // here leaves each test only its own box titles.
            m_Line.Titles.Clear();
        }

        /// <summary>Ten words, so that counts and lengths are past nine and differ in hex.</summary>
        private static readonly string[] TEN_WORDS = { "1234", "ABCD", "0007", "0001", "0002", "0003", "0004", "0005", "0006", "FFFF" };

        [Fact]
        public void Cnet_consecutive_words_come_back_one_per_word()
        {
            string[] szResponse = new string[10];
            // A write returns 0 on success, while the read below returns the number of words read.
            Assert.Equal(0, m_Line.Run(() => Cnet_Frame.Write_Word_Data_Continue(m_Line.Port, "D", "0000", TEN_WORDS, 10)));
            Assert.Equal(10, m_Line.Run(() => Cnet_Frame.Read_Word_Data_Continue(m_Line.Port, "D", "0000", 10, ref szResponse)));
            Assert.Equal(TEN_WORDS, szResponse);
        }

        [Fact]
        public void Cnet_scattered_words_come_back_per_address()
        {
            // The two addresses are not adjacent, so the block calls must name each address.
            string[] szAddress = { "0100", "0105" };
            string[] szResponse = new string[2];
            Assert.Equal(0, m_Line.Run(() => Cnet_Frame.Write_Word_Data_Block(m_Line.Port, "D", szAddress, new[] { "BEEF", "0042" }, 2)));
            Assert.Equal(2, m_Line.Run(() => Cnet_Frame.Read_Word_Data_Block(m_Line.Port, "D", szAddress, ref szResponse, 2)));
            Assert.Equal(new[] { "BEEF", "0042" }, szResponse);
        }

        [Fact]
        public void Cnet_bit_comes_back()
        {
            string szResponse = "";
            Assert.Equal(0, m_Line.Run(() => Cnet_Frame.Write_Bit_Data(m_Line.Port, "M", "0015", "01")));
            Assert.Equal(1, m_Line.Run(() => Cnet_Frame.Read_Bit_Data(m_Line.Port, "M", "0015", ref szResponse)));
            Assert.Equal("01", szResponse);
        }

        [Fact]
        public void Master_K_words_come_back()
        {
            string[] szResponse = new string[10];
            Assert.Equal(0, m_Line.Run(() => Master_K.Write_Word_Data(m_Line.Port, "D", "0200", TEN_WORDS, 10, "N")));
            Assert.Equal(10, m_Line.Run(() => Master_K.Read_Word_Data(m_Line.Port, "D", "0200", ref szResponse, 10, "N")));
            Assert.Equal(TEN_WORDS, szResponse);
        }

        [Fact]
        public void Master_K_bits_are_those_of_a_written_word()
        {
            string[] szResponse = new string[16];
            // Word K003 is set to 8005, whose set bits are 0, 2 and 15. Bit address 0030 is 3 × 16
            // + 0 = 48, which is bit 0 of word 3. Reading from bit 0 upward gives
            // 1010000000000001.
            Assert.Equal(0, m_Line.Run(() => Master_K.Write_Word_Data(m_Line.Port, "K", "0003", new[] { "8005" }, 1, "N")));
            Assert.Equal(16, m_Line.Run(() => Master_K.Read_Bit_Data(m_Line.Port, "K", "0030", ref szResponse, 16, "N")));
            Assert.Equal("1010000000000001", string.Concat(szResponse));
        }

        [Fact]
        public void Refused_request_goes_out_three_times_then_is_boxed_and_logged()
        {
            string[] szResponse = new string[1];
            // The daily log files are appended across tests and runs, so only lines after these
            // counts are checked.
            int nCnet = LogLines("Cnet").Length, nClasic = LogLines("Clasic").Length;

            Assert.Equal(-1, m_Line.Run(() => Cnet_Frame.Read_Word_Data_Block(m_Line.Port, "Z", new[] { "0100" }, ref szResponse, 1, "Y")));
            Assert.Equal(-1, m_Line.Run(() => Master_K.Read_Word_Data(m_Line.Port, "Z", "0200", ref szResponse, 1, "Y")));

            Assert.Equal(new[] { "Read_Word_Data_Block", "Read_Word_Data" }, m_Line.Titles);
            // The block read with one address goes out as an RSS frame.
            AssertRetried(LogLines("Cnet").Skip(nCnet).ToArray(), "\u000500RSS0107%ZW0100\u0004", "\u001500RSS1132\u0003");
            AssertRetried(LogLines("Clasic").Skip(nClasic).ToArray(), "\u000500RZ020001\u0004", "\u001500R1132\u0003");
        }

        [Fact]
        public void Closed_port_or_silent_line_is_boxed_and_gives_minus_one()
        {
            string szResponse = "";
            // This WinSerial is never opened, so its Send fails before anything is read.
            WinSerial closed = new WinSerial("/dev/null", 9600);

            Assert.Equal(-1, m_Line.Run(() => Cnet_Frame.Read_Bit_Data(closed, "M", "0015", ref szResponse)));
            // With no reply on Silent the read times out, so this case takes about a second per
            // try.
            Assert.Equal(-1, m_Line.Run(() => Master_K.Write_Word_Data(m_Line.Silent, "D", "0000", new[] { "0001" }, 1, "N")));
            Assert.Equal(new[] { "Read_Bit_Data", "Write_Word_Data" }, m_Line.Titles);
        }

        private static string[] LogLines(string szName)
        {
            // Rebuilt from today's date, so a test running across midnight would read the next
            // day's file.
            string szFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log", szName + "_" + DateTime.Now.ToString("yyyyMMdd") + ".log");
            return File.Exists(szFile) ? File.ReadAllLines(szFile) : new string[0];
        }

        private static void AssertRetried(string[] szLines, string szSent, string szNak)
        {
            // Exactly six new lines are expected: sent frame and NAK in turn, three times over.
            Assert.Equal(6, szLines.Length);
            for (int i = 0; i < 6; i++) Assert.EndsWith(i % 2 == 0 ? szSent : szNak, szLines[i]);
        }
    }
}
