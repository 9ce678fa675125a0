/*
 * Checks offline that the Cnet and Master-K builders produce exact frames and that the reply
 * parsers split ACK data or return the NAK code.
 */
using nsMaster_K_Clasic;
using nsMaster_K_Cnet;
using Xunit;

namespace MasterK.Tests
{
    /// <summary>
    /// Frame building and reply parsing, no line needed.
    /// </summary>
    public class FrameTests
    {
        [Fact]
        public void Cnet_builders_give_exact_frames()
        {
            Data_Format_Cnet.READ[] dfr = { Data_Format_Cnet.MAKE_READ_WORD_DATA("D", "0100"), Data_Format_Cnet.MAKE_READ_BIT_DATA("M", "0015") };
            // Layout traced: ENQ, station 00, RSS, block count 02, then per block a two-hex-digit
            // name length (07) and the name, then EOT.
            Assert.Equal("\u000500RSS0207%DW010007%MX0015\u0004", Cnet_Frame.MAKE_RSS("00", 2, dfr));
            // RSB carries one name followed by the word count, here 03.
            Assert.Equal("\u000500RSB07%DW000003\u0004", Cnet_Frame.MAKE_RSB("00", Data_Format_Cnet.MAKE_READ_WORD_DATA_CONTINUE("D", "0000", 3)));

            Data_Format_Cnet.WRITE[] dfw = { Data_Format_Cnet.MAKE_WRITE_BIT_DATA("M", "0010", "01"), Data_Format_Cnet.MAKE_WRITE_WORD_DATA("D", "0100", "ABCD") };
            Assert.Equal("\u000500WSS0207%MX00100107%DW0100ABCD\u0004", Cnet_Frame.MAKE_WSS("00", 2, dfw));
            // Three values are given but the count is 2, so only 1234 and ABCD appear and the
            // count field reads 02.
            Assert.Equal("\u000500WSB07%DW0000021234ABCD\u0004",
                Cnet_Frame.MAKE_WSB("00", Data_Format_Cnet.MAKE_WRITE_WORD_DATA_CONTINUE("D", "0000", new[] { "1234", "ABCD", "FFFF" }, 2)));
        }

        [Fact]
        public void Master_K_builders_give_exact_frames()
        {
            Assert.Equal("\u000500RD020002\u0004", Master_K.MAKE_READ("00", Data_Format_Master_K.MAKE_READ_WORD_DATA("D", "0200", 2)));
            // The bit read uses command G, and its count of 16 goes out as hex 10.
            Assert.Equal("\u000500GM001010\u0004", Master_K.MAKE_READ("00", Data_Format_Master_K.MAKE_READ_Bit_DATA("M", "0010", 16)));
            Assert.Equal("\u000500WD0200021234ABCD\u0004",
                Master_K.MAKE_WRITE("00", Data_Format_Master_K.MAKE_WRITE_WORD_DATA("D", "0200", new[] { "1234", "ABCD" }, 2)));
        }

        [Fact]
        public void Cnet_reply_is_split_into_blocks_or_gives_the_nak_code()
        {
            // The reply block count 02 is consumed; block one has size 01 and data 01, block two
            // has size 02 and data ABCD, and only the data is returned.
            Assert.Equal(new[] { "01", "ABCD" }, Cnet_Frame.Response_RSS("\u000600RSS02010102ABCD\u0003"));
            // A NAK reply gives just its four-digit error code.
            Assert.Equal(new[] { "1132" }, Cnet_Frame.Response_RSS("\u001500RSS1132\u0003"));
            Assert.Equal(new[] { "6001" }, Cnet_Frame.Response_RSB("\u001500RSB6001\u0003", 4));
        }

        [Fact]
        public void Master_K_reply_is_split_by_command_or_gives_the_nak_code()
        {
            // A G reply gives one character per bit, while an R reply gives four characters per
            // word.
            Assert.Equal(new[] { "0", "1", "1", "0" }, Master_K.Response_Read("\u000600G0110\u0003"));
            Assert.Equal(new[] { "1234", "ABCD" }, Master_K.Response_Read("\u000600R1234ABCD\u0003"));
            Assert.Equal(new[] { "1132" }, Master_K.Response_Read("\u001500R1132\u0003"));
        }

        [Fact]
        public void Nak_Error_knows_the_manual_codes_and_marks_others_undefined()
        {
            Cnet_Frame.NAK_ERROR known = Cnet_Frame.Nak_Error("1132");
            Assert.Equal("1", known.Level);
            Assert.Equal("디바이스 메모리 에러", known.ErrorType);

            // An unknown code keeps the code itself, with level 0 and "No Define" as its type.
            Cnet_Frame.NAK_ERROR unknown = Cnet_Frame.Nak_Error("9999");
            Assert.Equal(new[] { "0", "9999", "No Define" }, new[] { unknown.Level, unknown.Code, unknown.ErrorType });
        }
    }
}
