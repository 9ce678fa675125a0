/*
 * Builds ASCII frames for a serial PLC link and runs request/reply exchanges over a WinSerial
 * port. Data_Format_Master_K turns a device type, address and count into a READ or WRITE record;
 * writes also include values. MAKE_READ or MAKE_WRITE then wraps that record between an ENQ (0x05)
 * header and an EOT (0x04) tail, using station "00". The three exchange methods send the frame and
 * read one reply, sending again while the reply starts with NAK (0x15), and give up on the third
 * NAK. Response_Read splits an ACK (0x06) reply into fixed-width entries, or takes a
 * four-character error code from any other reply. The exchange methods report every failure by
 * message box and return -1 instead of throwing.
 */
using System;
using System.Text;
using System.Windows.Forms;

using nsWinSerial;
using nsUsrFunction;

namespace nsMaster_K_Clasic
{
    #region Structure Define & Definition...

    /// <summary>
    /// Every member is static or const, so calls share nothing but the port passed in.
    /// </summary>
    public class Master_K
    {
        /// <summary>
        /// Number of NAK replies allowed per call: the frame is sent again after the first and
        /// second NAK, and the third ends the call with -1.
        /// </summary>
        private const int MAX_RETRY = 3;

        public const int MAXLEN = 63;
        public const int MAXBITLEN = 127;

        #region Structure Define...
        //SCU
        public struct ACK_RESPONSE
        {
            public string HEADER;
            public string DEVICE_ID;
            public string DATA_TYPE;
            public string DATA;
            public string TAIL;
        }

        public struct NAK_RESPONSE
        {
            public string HEADER;
            public string DEVICE_ID;
            public string COMMAND;
            public string DATA;
            public string TAIL;
        }

        //PLC
        public struct PLC_FRAME
        {
            public string HEADER;
            public string DEVICE_ID;
            public string COMMAND;
            public string COMMAND_TYPE;
            public string ADDRESS;
            /// <summary>
            /// Set only by MAKE_WRITE; read frames carry their count in DATA instead, so the two
            /// frame layouts differ by this field.
            /// </summary>
            public string BLOCK_QTY;
            public string DATA;
            public string TAIL;
        }
        #endregion


        #region Write_Word_Data
        /// <summary>
        /// Writes nWriteData_Len values starting at szAddress and returns 0 once a reply not
        /// starting with 0x15 arrives. It returns -1 after a send or read failure, a third NAK or
        /// any exception. The reply is not otherwise checked, so any first character other than NAK
        /// counts as success. Only the exact string "Y" in szLog turns on logging of every frame
        /// sent and received.
        /// </summary>
        public static int Write_Word_Data(WinSerial plc, string szDeviceType, string szAddress, string[] szValues, int nWriteData_Len, string szLog)
        {
            try
            {
                string[] szErrorCode = new string[0];
                string szSndMsg = "";
                string szRcvMsg = "";
                int nRetry = 0;

                // The frame is rebuilt on every pass from the same arguments, so a resend after
                // NAK repeats the same request.
                do
                {
                    //Send
                    Data_Format_Master_K.WRITE szDataFormat = Data_Format_Master_K.MAKE_WRITE_WORD_DATA(szDeviceType, szAddress, szValues, nWriteData_Len);
                    // The station number is fixed at "00" for every frame this class sends.
                    szSndMsg = MAKE_WRITE("00", szDataFormat);
                    if (szLog == "Y") nsClientLog.Log.LogWrite("Clasic", szSndMsg);

                    // A negative result from Send or Read_PLC ends the call at once; only NAK
                    // replies lead to another attempt.
                    if (plc.Send(szSndMsg) < 0)
                    {
                        UsrFunction.MessageBoxErr("데이타 송신중 오류발생.", "Write_Word_Data");
                        return -1;
                    }

                    //Read
                    if (plc.Read_PLC(ref szRcvMsg) < 0)
                    {
                        UsrFunction.MessageBoxErr("데이타 수신중 오류발생.", "Write_Word_Data");
                        return -1;
                    }

                    if (szLog == "Y") nsClientLog.Log.LogWrite("Clasic", szRcvMsg);

                    // An empty reply makes this index throw; the catch below turns that into a
                    // message box and -1.
                    if (szRcvMsg[0] == 0x15)
                    {
                        nRetry++;
                        // nRetry counts NAKs, so with MAX_RETRY at 3 the third NAK lands here.
                        // Response_Read then takes the four characters after header, station and
                        // command, and the message shows them.
                        if (nRetry >= MAX_RETRY)
                        {
                            szErrorCode = Response_Read(szRcvMsg);
                            UsrFunction.MessageBoxErr("PLC에서 NAK가 수신되었습니다." + "\r\n" + "오류내용 " + szErrorCode[0], "Write_Word_Data");
                            return -1;
                        }
                    }
                } while (szRcvMsg[0] == 0x15);



                return 0;
            }
            catch (Exception ex)
            {
                // Exceptions from building the frame (such as a szValues shorter than
                // nWriteData_Len) or from indexing the reply end up here.
                UsrFunction.MessageBoxErr(ex.Message, "Write_Word_Data");
            }
            finally { }

            // Reached only after a caught exception.
            return -1;
        }
        #endregion


        #region Read_Bit_Data
        /// <summary>
        /// Reads nReadBit_Len bit entries into szResponse and returns how many were copied, or -1
        /// on any failure. The exchange and retry run as in Write_Word_Data, but an accepted reply
        /// is then split by Response_Read. The caller must allocate szResponse with room for every
        /// entry, because it is filled in place and never resized.
        /// </summary>
        public static int Read_Bit_Data(WinSerial plc, string szDeviceType, string szAddress, ref string[] szResponse, int nReadBit_Len, string szLog)
        {

            try
            {
                int i;
                string[] szResult = new string[0];
                string szSndMsg = "";
                string szRcvMsg = "";
                int nRetry = 0;


                do
                {
                    //Send
                    Data_Format_Master_K.READ szDataFormat = Data_Format_Master_K.MAKE_READ_Bit_DATA(szDeviceType, szAddress, nReadBit_Len);
                    szSndMsg = MAKE_READ("00", szDataFormat);
                    if (szLog == "Y") nsClientLog.Log.LogWrite("Clasic", szSndMsg);

                    if (plc.Send(szSndMsg) < 0)
                    {
                        UsrFunction.MessageBoxErr("데이타 송신중 오류발생.", "Read_Bit_Data");
                        return -1;
                    }

                    //Read
                    if (plc.Read_PLC(ref szRcvMsg) < 0)
                    {
                        UsrFunction.MessageBoxErr("데이타 수신중 오류발생.", "Read_Bit_Data");
                        return -1;
                    }

                    if (szLog == "Y") nsClientLog.Log.LogWrite("Clasic", szRcvMsg);

                    if (szRcvMsg[0] == 0x15)
                    {
                        nRetry++;
                        if (nRetry >= MAX_RETRY)
                        {
                            szResult = Response_Read(szRcvMsg);
                            UsrFunction.MessageBoxErr("PLC에서 NAK가 수신되었습니다." + "\r\n" + "오류내용 " + szResult[0], "Read_Bit_Data");
                            return -1;
                        }
                    }
                } while (szRcvMsg[0] == 0x15);

                // Reached with a reply that does not start with NAK; if it is not ACK either,
                // Response_Read returns a single null entry and this method returns 1.
                szResult = Response_Read(szRcvMsg);
                for (i = 0; i < szResult.Length; i++)
                {
                    // A caller array shorter than the result throws IndexOutOfRangeException,
                    // which is caught and reported as -1, though the earlier slots have already
                    // been overwritten.
                    szResponse[i] = szResult[i];
                }


                // The count comes from the reply length, not from nReadBit_Len, so a short or long
                // reply changes it.
                return szResult.Length;

            }
            catch (Exception ex)
            {
                UsrFunction.MessageBoxErr(ex.Message, "Read_Bit_Data");
            }
            finally { }
            return -1;
        }
        #endregion


        #region Read_Word_Data
        /// <summary>
        /// Same exchange as Read_Bit_Data but with command R. Response_Read cuts the reply into
        /// four-character words, so reading 2 words fills szResponse[0] and szResponse[1].
        /// </summary>
        public static int Read_Word_Data(WinSerial plc, string szDeviceType, string szAddress, ref string[] szResponse, int nReadData_Len, string szLog)
        {
            try
            {
                int i;
                string[] szResult = new string[0];
                string szSndMsg = "";
                string szRcvMsg = "";
                int nRetry = 0;


                do
                {
                    //Send
                    Data_Format_Master_K.READ szDataFormat = Data_Format_Master_K.MAKE_READ_WORD_DATA(szDeviceType, szAddress, nReadData_Len);
                    szSndMsg = MAKE_READ("00", szDataFormat);
                    if (szLog == "Y") nsClientLog.Log.LogWrite("Clasic", szSndMsg);

                    if (plc.Send(szSndMsg) < 0)
                    {
                        UsrFunction.MessageBoxErr("데이타 송신중 오류발생.", "Read_Word_Data");
                        return -1;
                    }

                    //Read
                    if (plc.Read_PLC(ref szRcvMsg) < 0)
                    {
                        UsrFunction.MessageBoxErr("데이타 수신중 오류발생.", "Read_Word_Data");
                        return -1;
                    }

                    if (szLog == "Y") nsClientLog.Log.LogWrite("Clasic", szRcvMsg);

                    if (szRcvMsg[0] == 0x15)
                    {
                        nRetry++;
                        if (nRetry >= MAX_RETRY)
                        {
                            szResult = Response_Read(szRcvMsg);
                            UsrFunction.MessageBoxErr("PLC에서 NAK가 수신되었습니다." + "\r\n" + "오류내용 " + szResult[0], "Read_Word_Data");
                            return -1;
                        }
                    }
                } while (szRcvMsg[0] == 0x15);

                szResult = Response_Read(szRcvMsg);
                for (i = 0; i < szResult.Length; i++)
                {
                    szResponse[i] = szResult[i];
                }

                return szResult.Length;
            }
            catch (Exception ex)
            {
                UsrFunction.MessageBoxErr(ex.Message, "Read_Word_Data");
            }
            finally { }
            return -1;
        }
        #endregion


        #region Response_Read
        /// <summary>
        /// Splits a reply string from Read_PLC according to its first character. Any exception is
        /// thrown again as a plain Exception carrying the same message.
        /// </summary>
        public static string[] Response_Read(string szReadStr)
        {
            try
            {

                // Default result of one null slot, returned unchanged when an ACK reply carries a
                // command letter other than G or R.
                string[] szResponse = new string[1];
                if (szReadStr[0] == 0x06)
                {
                    int i_pos = 4;              //Start Position
                    int data_size = 0;          //Data Size
                    // Index 3 holds the command letter that follows ACK and the two-character
                    // station, and it sets the entry width: G gives one character per entry, R
                    // gives four.
                    if (szReadStr[3] == 'G')
                        data_size = 1;
                    else if (szReadStr[3] == 'R')
                        data_size = 4;
                    else
                        return szResponse;
                    // Skips the four leading characters and drops the last one. Example: ACK +
                    // "00R" + "12340056" + one tail character is 13 characters long, so the length
                    // is 13 - 5 = 8 and data is "12340056".
                    string data = szReadStr.Substring(i_pos, szReadStr.Length - 4 - 1);
                    // Integer division: a data length of 8 with width 4 gives 2, and a length of 9
                    // also gives 2, so the extra character is ignored.
                    int nSize = data.Length / data_size;                                                   // Array Size
                    szResponse = new string[nSize];
                    for (int i = 0; i < nSize; i++)
                    {
                        // Entries are cut from the reply itself at a running offset that starts at
                        // 4, so the example yields "1234" and then "0056".
                        szResponse[i] = szReadStr.Substring(i_pos, data_size);
                        i_pos += data_size;
                    }
                }
                else
                {
                    szResponse = new string[1];
                    // For a reply that is not ACK, the four characters at indices 4 to 7 are the
                    // error code; a reply shorter than 8 characters throws.
                    szResponse[0] = szReadStr.Substring(4, 4);
                }

                return szResponse;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
        #endregion


        #region MAKE_READ
        /// <summary>
        /// Assembles a read request as ENQ, station, command letter, device type, address, count
        /// and EOT, with no separators or checksum. Example: station "00", command G, type M,
        /// address "0010" and count "05" give ENQ + "00GM001005" + EOT.
        /// </summary>
        public static string MAKE_READ(string szDeviceID, Data_Format_Master_K.READ szDFR)
        {
            try
            {
                byte[] szHEADER, szTAIL;
                string ResultStr;

                PLC_FRAME Format_PLC;
                Format_PLC = new PLC_FRAME();

                // Single control bytes decoded as ASCII give one-character strings holding 0x05
                // and 0x04.
                szHEADER = new byte[] { 0x05 };
                szTAIL = new byte[] { 0x04 };

                Format_PLC.HEADER = System.Text.Encoding.ASCII.GetString(szHEADER, 0, 1);
                // Fields are appended as given with no padding, so any fixed width has to be
                // present already in the strings passed in.
                Format_PLC.DEVICE_ID = szDeviceID;
                Format_PLC.COMMAND = szDFR.DATA_TYPE;
                Format_PLC.COMMAND_TYPE = szDFR.DEVICE_TYPE;
                Format_PLC.ADDRESS = szDFR.DEVICE_NO;
                // The read count goes in DATA; BLOCK_QTY stays null and is not appended.
                Format_PLC.DATA = szDFR.READ_DATA_LEN;
                Format_PLC.TAIL = System.Text.Encoding.ASCII.GetString(szTAIL, 0, 1);

                ResultStr = Format_PLC.HEADER;
                ResultStr += Format_PLC.DEVICE_ID;
                ResultStr += Format_PLC.COMMAND;
                ResultStr += Format_PLC.COMMAND_TYPE;
                ResultStr += Format_PLC.ADDRESS;
                ResultStr += Format_PLC.DATA;
                ResultStr += Format_PLC.TAIL;

                return ResultStr;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
        #endregion


        #region MAKE_WRITE
        /// <summary>
        /// Assembles a write request in the same way as MAKE_READ, with the block count inserted
        /// between the address and the data.
        /// </summary>
        public static string MAKE_WRITE(string szDeviceID, Data_Format_Master_K.WRITE szDFW)
        {
            try
            {
                byte[] szHEADER, szTAIL;
                int blk_qty;
                string ResultStr;

                PLC_FRAME Format_PLC;
                Format_PLC = new PLC_FRAME();

                szHEADER = new byte[] { 0x05 };
                szTAIL = new byte[] { 0x04 };

                Format_PLC.HEADER = System.Text.Encoding.ASCII.GetString(szHEADER, 0, 1);
                Format_PLC.DEVICE_ID = szDeviceID;
                Format_PLC.COMMAND = szDFW.DATA_TYPE;
                Format_PLC.COMMAND_TYPE = szDFW.DEVICE_TYPE;
                Format_PLC.ADDRESS = szDFW.DEVICE_NO;
                // The length is parsed back from its decimal text and reformatted to two hex digits,
                // as the read count is; a non-numeric value throws here.
                blk_qty = int.Parse(szDFW.WRITE_DATA_LEN);
                // Block count goes between address and data; 10 becomes "0A" and values above 255
                // grow to three digits.
                Format_PLC.BLOCK_QTY = blk_qty.ToString("X2");
                // WRITE_DATA is the caller's values joined with no separators, so each value must
                // already have its final width.
                Format_PLC.DATA = szDFW.WRITE_DATA;
                Format_PLC.TAIL = System.Text.Encoding.ASCII.GetString(szTAIL, 0, 1);

                ResultStr = Format_PLC.HEADER;
                ResultStr += Format_PLC.DEVICE_ID;
                ResultStr += Format_PLC.COMMAND;
                ResultStr += Format_PLC.COMMAND_TYPE;
                ResultStr += Format_PLC.ADDRESS;
                ResultStr += Format_PLC.BLOCK_QTY;
                ResultStr += Format_PLC.DATA;
                ResultStr += Format_PLC.TAIL;

                return ResultStr;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
        #endregion

    }

    /// <summary>
    /// Builds the command records that Master_K turns into frames; it holds no state.
    /// </summary>
    public class Data_Format_Master_K
    {
        #region Structure Define...
        #region 명령어
        /// <summary>
        /// Command letters; G and R are also the letters that Response_Read switches on.
        /// </summary>
        public struct DATA_TYPE
        {
            public const string READ_BIT = "G";
            public const string READ_WORD = "R";
            public const string WRITE_WORD = "W";
        }
        #endregion

        #region 타입코드
        /// <summary>
        /// Two names map to T and two map to C, so the type code alone cannot tell those pairs
        /// apart.
        /// </summary>
        public struct DEVICE_TYPE
        {
            public const string 입출력_릴레이 = "P";
            public const string 내부_릴레이 = "M";
            public const string 정전유지_릴레이 = "K";
            public const string 링크_릴레이 = "L";
            public const string 특수_릴레이 = "F";
            public const string 타이머_릴레이 = "T";
            public const string 카운트_접점 = "C";
            public const string 스텝_릴레이 = "S";
            public const string 데이타_레지스터 = "D";
            public const string 타이머_현재치 = "T";
            public const string 카운터_현재치 = "C";
        }
        #endregion


        //SCU
        #region [READ_DATA_FORMAT]
        public struct READ
        {
            public string DATA_TYPE;			        //Command (읽기 : ‘G’(비트), ‘R’(워드), 쓰기: ‘W’
            public string DEVICE_TYPE;		            //타입코드
            public string DEVICE_NO;			        //장치번호
            public string READ_DATA_LEN;		        //읽기 데이터갯수
        }
        #endregion

        #region [WRITE_DATA_FORMAT]	
        public struct WRITE
        {
            public string DATA_TYPE;			        //Command (쓰기: ‘W’
            public string DEVICE_TYPE;		            //타입코드
            public string DEVICE_NO;			        //장치번호
            public string WRITE_DATA_LEN;		        //블록개수
            public string WRITE_DATA;			        //변경할 데이타 값
        }
        #endregion
        #endregion
        #region [Read_Data_Format]
        //BIT
        public static READ MAKE_READ_Bit_DATA(string szDeviceType, string szAddress, int nReadBit_Len)
        {
            try
            {
                // The count is formatted as upper-case hex with at least two digits: 5 gives "05",
                // 32 gives "20", and 300 gives "12C", which lengthens the frame.
                READ szDataFormat = new READ()
                {
                    DATA_TYPE = DATA_TYPE.READ_BIT,
                    DEVICE_TYPE = szDeviceType,
                    DEVICE_NO = szAddress,
                    READ_DATA_LEN = String.Format("{0:X2}", nReadBit_Len)

                };

                return szDataFormat;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        //WORD
        public static READ MAKE_READ_WORD_DATA(string szDeviceType, string szAddress, int nReadData_Len)
        {
            try
            {
                // Same layout as the bit record; only the command letter differs.
                READ szDataFormat = new READ()
                {
                    DATA_TYPE = DATA_TYPE.READ_WORD,
                    DEVICE_TYPE = szDeviceType,
                    DEVICE_NO = szAddress,
                    READ_DATA_LEN = String.Format("{0:X2}", nReadData_Len)

                };

                return szDataFormat;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
        #endregion

        #region [Write_Data_Format]
        /// <summary>
        /// Only the first nWriteData_Len entries of szWriteData are used; a shorter array throws,
        /// and a length of 0 gives empty data.
        /// </summary>
        public static WRITE MAKE_WRITE_WORD_DATA(string szDeviceType, string szAddress, string[] szWriteData, int nWriteData_Len)
        {
            try
            {
                WRITE szDataFormat = new WRITE();

                string data = "";
                for (int i = 0; i < nWriteData_Len; i++)
                {
                    data += szWriteData[i];
                }

                szDataFormat.DATA_TYPE = DATA_TYPE.WRITE_WORD;
                szDataFormat.DEVICE_TYPE = szDeviceType;
                szDataFormat.DEVICE_NO = szAddress;
                // Stored as zero-padded decimal, so 7 gives "07" and 12 gives "12", which is the
                // form that int.Parse in MAKE_WRITE needs.
                szDataFormat.WRITE_DATA_LEN = nWriteData_Len.ToString("00");
                szDataFormat.WRITE_DATA = data;


                return szDataFormat;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
        #endregion


    }
    #endregion
}
