/*
 * Builds, sends and parses ASCII request frames for a PLC on a serial link. Each frame carries a
 * station number, a command letter (R or W) and a command type: SS for separate blocks, SB for one
 * run of consecutive devices. Each Write_ and Read_ method gets per-device field sets from
 * Data_Format_Cnet, turns them into one frame string with a MAKE_ method, sends it through
 * WinSerial.Send and reads one reply with Read_PLC. A reply starting with ASCII NAK (0x15) makes
 * the same frame go out again, up to three attempts in all. After that, a Response_ parser pulls
 * out the four-character error code and Nak_Error turns it into display text. On other replies the
 * read methods split the data into per-value strings with Response_RSS or Response_RSB, and
 * failures are shown in a message box and returned as -1.
 */
using System;
using System.Text;
using nsWinSerial;
using nsClientLog;

namespace nsMaster_K_Cnet
{
    /// <summary>
    /// Groups the frame layouts, command codes and static send/receive helpers; the class has no
    /// instance fields, so every method is called through the type itself with the WinSerial port
    /// passed in.
    /// </summary>
    public class Cnet_Frame
    {
        /// <summary>
        /// Number of NAK replies tolerated per call: the counter reaches this value on the third
        /// NAK, so a frame is sent at most three times before the error is reported.
        /// </summary>
        private const int MAX_RETRY = 3;
        //전역변수 정의
        //1. PLC Frame 구조체
        #region Frame 구조 Type
        #region Read/Write Command Frame 구조 정의
        public struct PLC_FRAME_SS
        {
            /// <summary>
            /// Set by the make methods to the single ASCII ENQ character (byte 5); TAIL gets EOT
            /// (byte 4).
            /// </summary>
            public string HEADER;
            /// <summary>
            /// Two characters placed straight after ENQ; every caller in this class passes "00".
            /// </summary>
            public string DEVICE_ID;		//PlC STATION #
            public string COMMAND;			// Write : W(w), Read : R(r)
            public string COMMAND_TYPE;		//Word단위 Read/Write :SS, Continue Read/Write : SB  
            //		GM프로토콜의 리딩코드와는 다름

            public string BLOCK_QTY;		//SS시 1~6 Block, Continue()SB : 항상 0

            //Device Modify <-- Read/Write Block Count랑 동일

            public string DATA;					//21Byte (DATA_LEN ~ DATA|~62h B_CC)

            /*	unsigned	%px input byte Data(hi,low)

                    %mx Output byte Data(hi,low)

                    %xx Special byte Data(hi,low)

                    %ix Input bit Data(hi,low)

                    %qx Output bit Data(hi,low)

                    %wx Word Data(hi,low)

                    %tx Timer Data(hi,low)

                    %cx Counter Data(hi,low)

                    %rx Retentive Data(hi,low)

                    %fx Special Data(hi,low)

                    %dx Ascii Data(hi,low)

                    %dbx Double Byte(PLC인식 Byte가 Ascii Code포맷일 경우) 통신상 인식하는 Byte
                */

            public string TAIL; 
    
        }

        /// <summary>
        /// MAKE_RSB assembles its frame in this layout, in the order HEADER, DEVICE_ID, COMMAND,
        /// COMMAND_TYPE, DATA, DATA_QTY, TAIL; unlike PLC_FRAME_SS there is no block-count field.
        /// </summary>
        public struct PLC_FRAME_SB
        {
            public string HEADER;
            public string DEVICE_ID;
            public string COMMAND;
            public string COMMAND_TYPE;
            public string DATA;
            public string DATA_QTY;
            public string TAIL; 
        }
        #endregion Read/Write Command Frame 구조 정의

        #region COMMAND
        /// <summary>
        /// Command letters placed right after the station number; the make methods always use these
        /// upper-case forms.
        /// </summary>
        public struct COMMAND
        {
            public const string WRITE = "W";
            public const string READ = "R";
        } 
        #endregion COMMAND

        #region COMMAND_TYPE
        public struct COMMAND_TYPE
        {
            /// <summary>
            /// SS frames carry a two-digit block count and one field set per block; SB frames carry
            /// a single field set naming a start device together with a quantity.
            /// </summary>
            public const string EACH = "SS";
            public const string CONTINUE = "SB";
            public const string REGIST_MONITOR = "";
            public const string EXECUTE_MONITOR = "";
            public const string CPU_READ = "ST";
        } 
        #endregion COMMAND_TYPE

        #endregion Frame 구조 Type

        #region Command Ack/Nak 구조 정의
        /// <summary>
        /// An ACK reply begins with the same header fields as the request, so the Response_ parsers
        /// skip the first six characters (control character, two-character station, command letter,
        /// two-character type) and start reading at offset 6.
        /// </summary>
        public struct ACK_RESPONSE
        {
            public string HEADER;
            public string DEVICE_ID;
            public string COMMAND;				// Write : W(w), Read : R(r)
            public string COMMAND_TYPE;			//Word단위 Read/Write :SS, Continue Read/Write : SB  

            public string DATA;					//ETX~~x~~[61h ~ 63h](ETX ~ Block Data CheckSum) 	

            public string TAIL;
        }

        /// <summary>
        /// In a NAK reply the data begins with a four-character error code at offset 6, which the
        /// Response_ parsers return as element 0 and Nak_Error then looks up.
        /// </summary>
        public struct NAK_RESPONSE
        {
            public string HEADER;
            public string DEVICE_ID;
            public string COMMAND;				// Write : W(w), Read : R(r)
            public string COMMAND_TYPE;			//Word단위 Read/Write :SS, Continue Read/Write : SB  

            public string DATA;					//4Bytes : 0001(Error)_숫자_문자_(3~173Bytes)

            /*	0001(Error)_숫자_문자_(3~173Bytes)

                            0001_06_% Master  서버 시스템모드 에러메세지	

                            0001_07_% Slave  서버 시스템모드 에러메세지	

                            0002_02_% Master  클라이언트 시스템모드 에러메세지	

                            0002_03_% Slave  클라이언트 시스템모드 에러메세지	

                            0010_05_% MEV326 - SEL426에 대한 암화/복호화 코드 (모두 47Byte)	

                            0011_05_% 데이타 에러_0011 - 숫자 데이타 에러(파라미터중 숫자타입값에 잘못된 값이 등록된 경우)	

                            0021_03_% 명령어 에러_0021 - (명령어가 Write, Read가 아닌 경우)	

                            0031_02_% 명령어 타입 에러_0031 - (명령어 타입이 SS, SB이외의 명령인 경우)	

                            1132_02_% 디바이스 메모리 에러_1132 - 잘못된 디바이스 메모리 형식(p,m,l,t,c,k,d,f,s이외문자)	

                            1232_02_% 데이타 크기 에러_1232 - (읽기 또는 쓰고자 하는 바이트 수가 정상적이지 않은 경우)	

                            1332_02_% 데이타 블럭 에러_1332 - (Bit 와 Byte가 섞여있는 경우)	

                            2432_02_% 데이타 타입 에러_2432 - 영역 지정( b, d 영역 지정시 사용 불가)	

                            7132_02_% 변수요구 포멧 에러_7132 - 변수요구 포멧에러(변수 명령어 앞에 % 가 없는 경우)	

                            2232_02_% 영역초과 에러_2232 - (Device 영역을 벗어난 명령사용)	

                            0190_35_% 모니터 실행 에러_0190 - (정상적인 모니터실행 명령이 아닌 경우)	

                            0290_08_% 모니터 등록 에러_0290 - (모니터 등록 개수를 초과)	

                            6001_02_% 문법 에러_6001 - (틀린 명령문 종류)	

                            6010_01_% 문법 에러_6010 - Over Run Error	

                            6020_01_% 문법 에러_6020 - Time Out Error	

                            6030_01_% 문법 에러_6030 - (Frame 의 순서가 맞지 않는 경우 ENQ, EOT, BC ) Check	

                            6040_01_% 문법 에러_6040 - 수신 Frame 의 개수가 256 Byte가 넘는 경우	

                            6050_01_% 문법 에러_6050 - 검증 Data가 맞지 않을 경우	

                            0100_xx_% 구성 참조 - 실제 Unit I/O	

                            0101_xx_% 구성 참조 - 구성된 Unit I/O	

                            0200_xx_% 구성 참조 - 실제 RAP I/O	

                            0201_xx_% 구성 참조 - 구성된 RAP I/O	

                            0300_xx_% 구성 참조 - 실제 Replay Unit I/O	

                            0301_xx_% 구성 참조 - 구성된 Replay Unit I/O	

                            0400_xx_% 구성 참조 - 실제 RAP M/C I/O	

                            0001_xx_% 구성 참조 - 구성된 RAP M/C I/O	


                /		통신, 설정, 구성 오류 코드 */

            public string TAIL;
        } 
        #endregion
        #region Error정보 구조 정의
        /// <summary>
        /// Filled by Nak_Error; the Write_ and Read_ methods show only Content to the user, while
        /// the other fields are left for callers of Nak_Error.
        /// </summary>
        public struct NAK_ERROR
        {
            public string Level;			//echo:0, PLC통신상 error : 1
            public string Code;
            public string ErrorType;
            public string Content;
            public string Help;
        }
        #endregion Error정보 구조 정의

        #region Command Frame Function
        #region Write Function
        /// <summary>
        /// Writes one word to each of several addresses in a single SS frame, pairing szAddress[i]
        /// with szValues[i]. nCount sizes the block array and is sent as the block count, while the
        /// fill loop runs over szAddress.Length, so the two are expected to match. Returns 0 when
        /// the reply does not start with NAK. Returns -1 after a send or receive failure, three
        /// NAKs or any exception, each shown in a message box first.
        /// </summary>
        public static int Write_Word_Data_Block(WinSerial plc, string szDeviceType, string[] szAddress, string[] szValues, int nCount, string szLog = "N")
        {
            try
            {
                string[] arrResponse = new string[0];
                NAK_ERROR structNak = new NAK_ERROR();
                string szSendStr = "";
                string szReadStr = "";
                int nRetryCount = 0;

                // Each pass rebuilds the frame from the same arguments and sends it again; the
                // loop repeats only while the reply's first character is NAK (0x15).
                do
                {
                    Data_Format_Cnet.WRITE[] dfw = new Data_Format_Cnet.WRITE[nCount];
                    for (int i = 0; i < szAddress.Length; i++)
                    {
                        dfw[i] = Data_Format_Cnet.MAKE_WRITE_WORD_DATA(szDeviceType, szAddress[i], szValues[i]);
                    }
                    // Example: nCount 2 gives ENQ, "00", "W", "SS", "02", then each block's device
                    // fields followed by its write data, then EOT.
                    szSendStr = MAKE_WSS("00", nCount, dfw);
                    // Logging is on only when szLog is exactly "Y" (a lower-case "y" does not
                    // count); both the outgoing frame and the reply go under the "Cnet" tag.
                    if(szLog == "Y") Log.LogWrite("Cnet", szSendStr);
                    // A negative result from Send or Read_PLC ends the call at once with -1;
                    // transport failures are not retried, only NAK replies are.
                    if (plc.Send(szSendStr) < 0)
                    {
                        nsUsrFunction.UsrFunction.MessageBoxErr("데이타 송신중 오류발생.", "Write_Word_Data_Block");
                        return -1;
                    }
                    if (plc.Read_PLC(ref szReadStr) < 0)
                    {
                        nsUsrFunction.UsrFunction.MessageBoxErr("데이타 수신중 오류발생.", "Write_Word_Data_Block");
                        return -1;
                    }
                    if(szLog == "Y") Log.LogWrite("Cnet", szReadStr);
                    // Indexing an empty reply throws IndexOutOfRangeException here; the catch
                    // below turns that into a message box and -1.
                    if (szReadStr[0] == 0x15)
                    {
                        // Retry 3회 시행..
                        nRetryCount++;
                        // Trace: the first NAK sets the counter to 1 and resends, the second sets
                        // 2 and resends, the third sets 3 and gives up.
                        if (nRetryCount >= MAX_RETRY)
                        {
                            // The reply starts with NAK, so Response_RSS takes its non-ACK branch
                            // and returns just the four-character error code found at offset 6.
                            arrResponse = Response_RSS(szReadStr);
                            structNak = Nak_Error(arrResponse[0]);
                            nsUsrFunction.UsrFunction.MessageBoxErr("PLC에서 NAK가 수신되었습니다." + "\r\n" + "오류내용 " + structNak.Content, "Write_Word_Data_Block");
                            return -1;
                        }
                    }
                } while (szReadStr[0] == 0x15);

                // Any reply whose first character is not NAK ends the loop and counts as success;
                // its content is not examined further.
                return 0;
            }
            catch (System.Exception e)
            {
                // Exceptions, including those rethrown by the MAKE_ and Response_ helpers, are
                // shown here and the method falls through to return -1.
                nsUsrFunction.UsrFunction.MessageBoxErr(e.Message, "Write_Word_Data_Block");
            }
            finally
            {
            }
            return -1;
        }

        /// <summary>
        /// Writes nCount consecutive words starting at szAddress with one SB frame.
        /// Data_Format_Cnet.MAKE_WRITE_WORD_DATA_CONTINUE packs all values into one field set, and
        /// MAKE_WSB places the write count and data after the start device. The NAK retry loop and
        /// return codes match Write_Word_Data_Block: 0 on any non-NAK reply, -1 otherwise.
        /// </summary>
        public static int Write_Word_Data_Continue(WinSerial plc, string szDeviceType, string szAddress, string[] szValues, int nCount, string szLog="N")
        {
            try
            {
                string[] arrResponse = new string[0];
                NAK_ERROR structNak = new NAK_ERROR();
                string szSendStr = "";
                string szReadStr = "";
                int nRetryCount = 0;

                do
                {
                    Data_Format_Cnet.WRITE[] dfw = new Data_Format_Cnet.WRITE[1];
                    // Only dfw[0] is built and sent, since an SB frame holds exactly one field
                    // set.
                    dfw[0] = Data_Format_Cnet.MAKE_WRITE_WORD_DATA_CONTINUE(szDeviceType, szAddress, szValues, nCount);
                    szSendStr = MAKE_WSB("00", dfw[0]);
                    if (szLog == "Y") Log.LogWrite("Cnet", szSendStr);
                    if (plc.Send(szSendStr) < 0)
                    {
                        nsUsrFunction.UsrFunction.MessageBoxErr("데이타 송신중 오류발생.", "Write_Word_Data_Continue");
                        return -1;
                    }
                    if (plc.Read_PLC(ref szReadStr) < 0)
                    {
                        nsUsrFunction.UsrFunction.MessageBoxErr("데이타 수신중 오류발생.", "Write_Word_Data_Continue");
                        return -1;
                    }
                    if(szLog == "Y") Log.LogWrite("Cnet", szReadStr);
                    if (szReadStr[0] == 0x15)
                    {
                        // Retry 3회 시행..
                        nRetryCount++;
                        if (nRetryCount >= MAX_RETRY)
                        {
                            // Same error extraction as the block write: on a NAK reply
                            // Response_RSS returns the four characters at offset 6 as element 0.
                            arrResponse = Response_RSS(szReadStr);
                            structNak = Nak_Error(arrResponse[0]);
                            nsUsrFunction.UsrFunction.MessageBoxErr("PLC에서 NAK가 수신되었습니다." + "\r\n" + "오류내용 " + structNak.Content, "Write_Word_Data_Continue");
                            return -1;
                        }
                    }
                } while (szReadStr[0] == 0x15);

                return 0;
            }
            catch (System.Exception e)
            {
                nsUsrFunction.UsrFunction.MessageBoxErr(e.Message, "Write_Word_Data_Continue");
            }
            finally
            {
            }
            return -1;
        }

        /// <summary>
        /// Writes a single bit: one field set from MAKE_WRITE_BIT_DATA is sent as an SS frame whose
        /// block count is "01". Retry and return rules are the same as for the word writes.
        /// </summary>
        public static int Write_Bit_Data(WinSerial plc, string szDeviceType, string szAddress, string szValues, string szLog="N")
        {
            try
            {
                string[] arrResponse = new string[0];
                NAK_ERROR structNak = new NAK_ERROR();
                string szSendStr = "";
                string szReadStr = "";
                int nRetryCount = 0;

                do
                {
                    Data_Format_Cnet.WRITE[] dfw = new Data_Format_Cnet.WRITE[1];
                    dfw[0] = Data_Format_Cnet.MAKE_WRITE_BIT_DATA(szDeviceType, szAddress, szValues);
                    szSendStr = MAKE_WSS("00", 1, dfw);
                    if (szLog == "Y") Log.LogWrite("Cnet", szSendStr);
                    if (plc.Send(szSendStr) < 0)
                    {
                        nsUsrFunction.UsrFunction.MessageBoxErr("데이타 송신중 오류발생.", "Write_Bit_Data");
                        return -1;
                    }
                    if (plc.Read_PLC(ref szReadStr) < 0)
                    {
                        nsUsrFunction.UsrFunction.MessageBoxErr("데이타 수신중 오류발생.", "Write_Bit_Data");
                        return -1;
                    }
                    if(szLog == "Y") Log.LogWrite("Cnet", szReadStr);
                    if (szReadStr[0] == 0x15)
                    {
                        // Retry 3회 시행..
                        nRetryCount++;
                        if (nRetryCount >= MAX_RETRY)
                        {
                            // For a NAK reply Response_RSB also takes its non-ACK branch, so the 4
                            // passed as nReadQty does not affect the result; element 0 is the
                            // error code.
                            arrResponse = Response_RSB(szReadStr, 4);
                            structNak = Nak_Error(arrResponse[0]);
                            nsUsrFunction.UsrFunction.MessageBoxErr("PLC에서 NAK가 수신되었습니다." + "\r\n" + "오류내용 " + structNak.Content, "Write_Bit_Data");
                            return -1;
                        }
                    }
                } while (szReadStr[0] == 0x15);

                return 0;
            }
            catch (System.Exception e)
            {
                nsUsrFunction.UsrFunction.MessageBoxErr(e.Message, "Write_Bit_Data");
            }
            finally
            {
            }
            return -1;
        } 
        #endregion Write Function

        #region Read Function
        /// <summary>
        /// Reads one word from each of the first nCount entries of szAddress in one SS frame and
        /// copies the parsed values into szResponse. szResponse must already have room for every
        /// block in the reply; a shorter array throws inside the copy, which the catch reports as
        /// -1. On success it returns the number of blocks the reply declared.
        /// </summary>
        public static int Read_Word_Data_Block(WinSerial plc, string szDeviceType, string[] szAddress, ref string[] szResponse, int nCount, string szLog = "N")
        {
            try
            {
                string[] arrResponse = new string[0];
                NAK_ERROR structNak = new NAK_ERROR();
                string szSendStr = "";
                string szReadStr = "";
                int nRetryCount = 0;
                Data_Format_Cnet.READ[] dfr;
                do
                {
                    dfr = new Data_Format_Cnet.READ[nCount];
                    for (int i = 0; i < nCount; i++)
                    {
                        // szAddress needs at least nCount entries; a shorter array throws here and
                        // the call returns -1.
                        dfr[i] = Data_Format_Cnet.MAKE_READ_WORD_DATA(szDeviceType, szAddress[i]);
                    }
                    szSendStr = MAKE_RSS("00", nCount, dfr);
                    if (szLog == "Y") Log.LogWrite("Cnet", szSendStr);
                    if (plc.Send(szSendStr) < 0)
                    {
                        nsUsrFunction.UsrFunction.MessageBoxErr("데이타 송신중 오류발생.", "Read_Word_Data_Block");
                        return -1;
                    }
                    if (plc.Read_PLC(ref szReadStr) < 0)
                    {
                        nsUsrFunction.UsrFunction.MessageBoxErr("데이타 수신중 오류발생.", "Read_Word_Data_Block");
                        return -1;
                    }
                    if (szLog == "Y") Log.LogWrite("Cnet", szReadStr);
                    if (szReadStr[0] == 0x15)
                    {
                        // Retry 3회 시행..
                        nRetryCount++;
                        if (nRetryCount >= MAX_RETRY)
                        {
                            arrResponse = Response_RSB(szReadStr, 4);
                            structNak = Nak_Error(arrResponse[0]);
                            nsUsrFunction.UsrFunction.MessageBoxErr("PLC에서 NAK가 수신되었습니다." + "\r\n" + "오류내용 " + structNak.Content, "Read_Word_Data_Block");
                            return -1;
                        }
                    }
                } while (szReadStr[0] == 0x15);

                // Only an ACK reply yields data; any other non-NAK first character reaches the
                // other branch of Response_RSS, so szResponse[0] receives the four characters at
                // offset 6 and the method returns 1.
                arrResponse = Response_RSS(szReadStr);
                // Example: reply data "02" "02" "00FF" "02" "1A2B" gives szResponse[0] = "00FF",
                // szResponse[1] = "1A2B" and a return value of 2.
                for (int i = 0; i < arrResponse.Length; i++)
                {
                    szResponse[i] = arrResponse[i];
                }
                return arrResponse.Length;
            }
            catch (System.Exception e)
            {
                nsUsrFunction.UsrFunction.MessageBoxErr(e.Message, "Read_Word_Data_Block");
            }
            finally
            {
            }
            return -1;
        }

        /// <summary>
        /// Reads nCount consecutive words starting at szAddress with one SB frame built by
        /// MAKE_READ_WORD_DATA_CONTINUE and MAKE_RSB. After the NAK retry loop an ACK reply is
        /// split into nCount equal-width values, so the call then returns nCount and szResponse
        /// needs at least nCount slots.
        /// </summary>
        public static int Read_Word_Data_Continue(WinSerial plc, string szDeviceType, string szAddress, int nCount, ref string[] szResponse, string szLog="N")
        {
            try
            {
                string[] arrResponse = new string[0];
                NAK_ERROR structNak = new NAK_ERROR();
                string szSendStr = "";
                string szReadStr = "";
                int nRetryCount = 0;
                Data_Format_Cnet.READ dfr = new Data_Format_Cnet.READ();
                do
                {
                    // The read quantity travels inside the field set as READ_DATA_QTY, which
                    // MAKE_RSB appends after the device number.
                    dfr = Data_Format_Cnet.MAKE_READ_WORD_DATA_CONTINUE(szDeviceType, szAddress, nCount);
                    szSendStr = MAKE_RSB("00", dfr);
                    if (szLog == "Y") Log.LogWrite("Cnet", szSendStr);
                    if (plc.Send(szSendStr) < 0)
                    {
                        nsUsrFunction.UsrFunction.MessageBoxErr("데이타 송신중 오류발생.", "Read_Word_Data_Block");
                        return -1;
                    }
                    if (plc.Read_PLC(ref szReadStr) < 0)
                    {
                        nsUsrFunction.UsrFunction.MessageBoxErr("데이타 수신중 오류발생.", "Read_Word_Data_Block");
                        return -1;
                    }
                    if (szLog == "Y") Log.LogWrite("Cnet", szReadStr);
                    if (szReadStr[0] == 0x15)
                    {
                        // Retry 3회 시행..
                        nRetryCount++;
                        if (nRetryCount >= MAX_RETRY)
                        {
                            // As in Write_Bit_Data, a NAK reply makes Response_RSB return only the
                            // error code, whatever nReadQty is.
                            arrResponse = Response_RSB(szReadStr, 4);
                            structNak = Nak_Error(arrResponse[0]);
                            nsUsrFunction.UsrFunction.MessageBoxErr("PLC에서 NAK가 수신되었습니다." + "\r\n" + "오류내용 " + structNak.Content, "Read_Word_Data_Block");
                            return -1;
                        }
                    }
                } while (szReadStr[0] == 0x15);

                // A continuous reply is parsed with the continuous parser, so each of the nCount
                // words comes back as its own element.
                arrResponse = Response_RSB(szReadStr, nCount);
                for (int i = 0; i < arrResponse.Length; i++)
                {
                    szResponse[i] = arrResponse[i];
                }
                return arrResponse.Length;
            }
            catch (System.Exception e)
            {
                nsUsrFunction.UsrFunction.MessageBoxErr(e.Message, "Read_Word_Data_Block");
            }
            finally
            {
            }
            return -1;
        }

        /// <summary>
        /// Reads one bit through a one-block SS frame and hands back the first block's characters
        /// in szResponse. Returns 1 once a reply is parsed, or -1 on a send or receive failure,
        /// three NAKs or any exception.
        /// </summary>
        public static int Read_Bit_Data(WinSerial plc, string szDeviceType, string szAddress, ref string szResponse, string szLog="N")
        {
            try
            {
                string[] arrResponse = new string[0];
                NAK_ERROR structNak = new NAK_ERROR();
                string szSendStr = "";
                string szReadStr = "";
                int nRetryCount = 0;
                do
                {
                    Data_Format_Cnet.READ[] dfr = new Data_Format_Cnet.READ[1];
                    dfr[0] = Data_Format_Cnet.MAKE_READ_BIT_DATA(szDeviceType, szAddress);
                    // Block count 1 is sent as "01", matching the single field set in dfr.
                    szSendStr = MAKE_RSS("00", 1, dfr);
                    if (szLog == "Y") Log.LogWrite("Cnet", szSendStr);
                    if (plc.Send(szSendStr) < 0)
                    {
                        nsUsrFunction.UsrFunction.MessageBoxErr("데이타 송신중 오류발생.", "Read_Bit_Data");
                        return -1;
                    }
                    if (plc.Read_PLC(ref szReadStr) < 0)
                    {
                        nsUsrFunction.UsrFunction.MessageBoxErr("데이타 수신중 오류발생.", "Read_Bit_Data");
                        return -1;
                    }
                    if (szLog == "Y") Log.LogWrite("Cnet", szReadStr);
                    if (szReadStr[0] == 0x15)
                    {
                        // Retry 3회 시행..
                        nRetryCount++;
                        if (nRetryCount >= MAX_RETRY)
                        {
                            arrResponse = Response_RSB(szReadStr, 4);
                            structNak = Nak_Error(arrResponse[0]);
                            nsUsrFunction.UsrFunction.MessageBoxErr("PLC에서 NAK가 수신되었습니다." + "\r\n" + "오류내용 " + structNak.Content, "Read_Bit_Data");
                            return -1;
                        }
                    }
                } while (szReadStr[0] == 0x15);
                // Only element 0 is passed back; for an ACK reply it is the first block's data,
                // for any other non-NAK reply it is the four characters at offset 6.
                arrResponse = Response_RSS(szReadStr);
                szResponse = arrResponse[0];
                return 1;
            }
            catch (System.Exception e)
            {
                nsUsrFunction.UsrFunction.MessageBoxErr(e.Message, "Read_Bit_Data");
            }
            finally
            {
            }
            return -1;
        }
        #endregion Read Function
        #endregion Command Frame Function

        #region Make Function
        #region MAKE_RSS
        /// <summary>
        /// Read Single Data Frame
        /// </summary>
        /// <param name="szDeviceID">PLC 국번</param>
        /// <param name="nBlockQty">블록 수</param>
        /// <param name="szDFR">읽기 데이타 포맷</param>
        /// <returns></returns>
        public static string MAKE_RSS(string szDeviceID, int nBlockQty, Data_Format_Cnet.READ[] szDFR)
        {
            // Assembles ENQ, station, "R", "SS", the two-digit block count, each block's five
            // fields in order, then EOT. Example: station "00", nBlockQty 1 and one block give
            // ENQ, "00RSS01", that block's fields, EOT.
            try
            {
                PLC_FRAME_SS structFrame = new PLC_FRAME_SS();
                // ENQ (byte 5) opens and EOT (byte 4) closes every request frame; Encoding.ASCII
                // turns each byte into a one-character string.
                byte[] szH = { 5 }, szT = { 4 };
                structFrame.HEADER = Encoding.ASCII.GetString(szH, 0, 1);
                structFrame.DEVICE_ID = szDeviceID;
                structFrame.COMMAND = COMMAND.READ;
                structFrame.COMMAND_TYPE = COMMAND_TYPE.EACH;
                // ToString("00") pads to at least two digits: 3 becomes "03" and 12 stays "12",
                // while 100 or more would give three characters.
                structFrame.BLOCK_QTY = nBlockQty.ToString("00");
                string szData = "";
                // Fields are joined with no separators, so their widths come entirely from the
                // strings Data_Format_Cnet produced.
                foreach (Data_Format_Cnet.READ dfr in szDFR)
                {
                    szData += dfr.DEVICE_LEN;
                    szData += dfr.START;
                    szData += dfr.DEVICE_TYPE;
                    szData += dfr.DATA_TYPE;
                    szData += dfr.DEVICE_NO;
                }
                structFrame.DATA = szData;
                structFrame.TAIL = Encoding.ASCII.GetString(szT, 0, 1);

                string szRet = structFrame.HEADER;
                szRet += structFrame.DEVICE_ID;
                szRet += structFrame.COMMAND;
                szRet += structFrame.COMMAND_TYPE;
                // A block count of 0 leaves the count field out of the frame entirely rather than
                // sending "00".
                if (nBlockQty != 0) szRet += structFrame.BLOCK_QTY;
                szRet += structFrame.DATA;
                szRet += structFrame.TAIL;

                return szRet;
            }
            catch (Exception e)
            {
                // Any failure is rethrown as a plain Exception carrying only the message; the
                // Write_ and Read_ methods catch it and show that text.
                throw new Exception(e.Message);
            }
        } 
        #endregion
        #region MAKE_RSB
        /// <summary>
        /// Read Continue Data Frame
        /// </summary>
        /// <param name="szDeviceID">PLC 국번</param>
        /// <param name="szDFR">읽기 데이타 포맷</param>
        /// <returns></returns>
        public static string MAKE_RSB(string szDeviceID, Data_Format_Cnet.READ szDFR)
        {
            // Assembles ENQ, station, "R", "SB", one field set ending with READ_DATA_QTY, then
            // EOT; there is no block count.
            try
            {
                PLC_FRAME_SB structFrame = new PLC_FRAME_SB();
                byte[] szH = { 5 }, szT = { 4 };
                structFrame.HEADER = Encoding.ASCII.GetString(szH, 0, 1);
                structFrame.DEVICE_ID = szDeviceID;
                structFrame.COMMAND = COMMAND.READ;
                structFrame.COMMAND_TYPE = COMMAND_TYPE.CONTINUE;
                string szData = "";
                szData += szDFR.DEVICE_LEN;
                szData += szDFR.START;
                szData += szDFR.DEVICE_TYPE;
                szData += szDFR.DATA_TYPE;
                szData += szDFR.DEVICE_NO;
                szData += szDFR.READ_DATA_QTY;
                structFrame.DATA = szData;
                structFrame.TAIL = Encoding.ASCII.GetString(szT, 0, 1);

                string szRet = structFrame.HEADER;
                szRet += structFrame.DEVICE_ID;
                szRet += structFrame.COMMAND;
                szRet += structFrame.COMMAND_TYPE;
                szRet += structFrame.DATA;
                szRet += structFrame.DATA_QTY;	// Single이 아닌경우에만
                szRet += structFrame.TAIL;

                return szRet;
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        } 
        #endregion
        #region MAKE_WSS
        /// <summary>
        /// Same layout as MAKE_RSS with "W" as the command and each block's WRITE_DATA appended
        /// after its device number. Example: two blocks give ENQ, "00WSS02", block 1 fields and
        /// data, block 2 fields and data, EOT; nBlockQty 0 drops the count field.
        /// </summary>
        public static string MAKE_WSS(string szDeviceID, int nBlockQty, Data_Format_Cnet.WRITE[] szDFW)
        {
            try
            {
                PLC_FRAME_SS structFrame = new PLC_FRAME_SS();
                byte[] szH = { 5 }, szT = { 4 };
                structFrame.HEADER = Encoding.ASCII.GetString(szH, 0, 1);
                structFrame.DEVICE_ID = szDeviceID;
                structFrame.COMMAND = COMMAND.WRITE;
                structFrame.COMMAND_TYPE = COMMAND_TYPE.EACH;
                structFrame.BLOCK_QTY = nBlockQty.ToString("00");
                string szData = "";
                foreach (Data_Format_Cnet.WRITE dfw in szDFW)
                {
                    szData += dfw.DEVICE_LEN;
                    szData += dfw.START;
                    szData += dfw.DEVICE_TYPE;
                    szData += dfw.DATA_TYPE;
                    szData += dfw.DEVICE_NO;
                    szData += dfw.WRITE_DATA;
                }
                structFrame.DATA = szData;
                structFrame.TAIL = Encoding.ASCII.GetString(szT, 0, 1);

                string szRet = structFrame.HEADER;
                szRet += structFrame.DEVICE_ID;
                szRet += structFrame.COMMAND;
                szRet += structFrame.COMMAND_TYPE;
                if (nBlockQty != 0) szRet += structFrame.BLOCK_QTY;
                szRet += structFrame.DATA;
                szRet += structFrame.TAIL;

                return szRet;
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        } 
        #endregion
        #region MAKE_WSB
        /// <summary>
        /// Builds an SB write frame: ENQ, station, "W", "SB", one field set with WRITE_DATA_COUNT
        /// placed before WRITE_DATA, then EOT. It fills a PLC_FRAME_SS but never appends BLOCK_QTY,
        /// so no count field appears.
        /// </summary>
        public static string MAKE_WSB(string szDeviceID, Data_Format_Cnet.WRITE strDFW)
        {
            try
            {
                PLC_FRAME_SS structFrame = new PLC_FRAME_SS();
                byte[] szH = { 5 }, szT = { 4 };
                structFrame.HEADER = Encoding.ASCII.GetString(szH, 0, 1);
                structFrame.DEVICE_ID = szDeviceID;
                structFrame.COMMAND = COMMAND.WRITE;
                structFrame.COMMAND_TYPE = COMMAND_TYPE.CONTINUE;
                string szData = "";
                szData += strDFW.DEVICE_LEN;
                szData += strDFW.START;
                szData += strDFW.DEVICE_TYPE;
                szData += strDFW.DATA_TYPE;
                szData += strDFW.DEVICE_NO;
                // The count must precede the data so the values that follow can be divided among
                // consecutive devices.
                szData += strDFW.WRITE_DATA_COUNT;
                szData += strDFW.WRITE_DATA;
                structFrame.DATA = szData;
                structFrame.TAIL = Encoding.ASCII.GetString(szT, 0, 1);

                string szRet = structFrame.HEADER;
                szRet += structFrame.DEVICE_ID;
                szRet += structFrame.COMMAND;
                szRet += structFrame.COMMAND_TYPE;
                szRet += structFrame.DATA;
                szRet += structFrame.TAIL;

                return szRet;
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        } 
        #endregion
        #endregion Make Function

        #region Response Function
        /// <summary>
        /// Splits an SS reply into one string per block. For ACK (0x06) it reads a two-digit
        /// decimal block count at offset 6, then for each block a two-digit decimal byte length
        /// followed by twice that many characters. Any other first character returns one element
        /// holding the four characters at offset 6, which in a NAK reply is the error code.
        /// </summary>
        public static string[] Response_RSS(string szReadStr)
        {
            try
            {
                string[] szRet = new string[1];
                if (szReadStr[0] == 0x06)
                {
                    int nIndex = 6;
                    if (szReadStr[0] == 3)  // echo
                    {
                        szRet = new string[1];
                        szRet[0] = "";
                    }
                    // Example: data "02" "01" "AB" "02" "1234" gives count 2, then lengths 1 and
                    // 2, so the result is {"AB", "1234"}.
                    int nCount = Int32.Parse(szReadStr.Substring(nIndex, 2));
                    nIndex += 2;
                    szRet = new string[nCount];
                    for (int i = 0; i < nCount; i++)
                    {
                        int nLen = Int32.Parse(szReadStr.Substring(nIndex, 2));
                        nIndex += 2;
                        // Each byte occupies two characters, so a length of 2 consumes four
                        // characters and moves nIndex on by four.
                        szRet[i] = szReadStr.Substring(nIndex, nLen * 2);
                        nIndex += nLen * 2;
                    }
                }
                else
                {
                    szRet = new string[1];
                    // A reply shorter than ten characters makes Substring throw
                    // ArgumentOutOfRangeException, which is rethrown with its message only.
                    szRet[0] = szReadStr.Substring(6, 4);
                }
                return szRet;
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Splits an SB reply into nReadQty slices of equal width. The total length field is read
        /// as hexadecimal, unlike the decimal lengths in Response_RSS, and divided by nReadQty with
        /// integer division. A nReadQty of 0 throws DivideByZeroException, which is rethrown as a
        /// plain Exception.
        /// </summary>
        public static string[] Response_RSB(string szReadStr, int nReadQty)
        {
            try
            {
                string[] szRet = new string[1];
                // 0x06 is ASCII ACK. The reply has one count field and one hex length field, the
                // bytes of all nReadQty values, then the values, each nLen * 2 characters wide.
                if (szReadStr[0] == 0x06)
                {
                    int nIndex = 6;
                    // The two-digit count is read only to step past it; the number of slices comes
                    // from nReadQty.
                    int nCount = Int32.Parse(szReadStr.Substring(nIndex, 2));
                    nIndex += 2;
                    // Example: nReadQty 3 with length field "06" gives 6 / 3 = 2 bytes, three
                    // slices of four characters; "0C" with nReadQty 4 gives 12 / 4 = 3 bytes, six
                    // characters each.
                    int nLen = Convert.ToInt32(szReadStr.Substring(nIndex, 2), 16) / nReadQty;
                    nIndex += 2;
                    szRet = new string[nReadQty];
                    for (int i = 0; i < nReadQty; i++)
                    {
                        // Slices are taken back to back from offset 10, so the reply must hold at
                        // least nReadQty * nLen * 2 characters after the length field or Substring
                        // throws.
                        szRet[i] = szReadStr.Substring(nIndex, nLen * 2);
                        nIndex += nLen * 2;
                    }
                }
                else
                {
                    szRet = new string[1];
                    // Non-ACK replies, NAK included, give a single element with the four-character
                    // code at offset 6.
                    szRet[0] = szReadStr.Substring(6, 4);
                }
                return szRet;
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Interprets a write reply: ACK yields one empty string, and any other first character
        /// yields the four characters at offset 6 as the error code.
        /// </summary>
        public static string[] Response_WSS_WSB(string szReadStr, int nReadQty)
        {
            try
            {
                string[] szRet = new string[1];
                if (szReadStr[0] == 0x06)
                {
                    // For ACK nothing after the first character is examined.
                    szRet[0] = "";
                }
                else
                {
                    szRet = new string[1];
                    szRet[0] = szReadStr.Substring(6, 4);
                }
                return szRet;
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }
        #endregion Response Function

        #region Nak_Error
        /// <summary>
        /// Nak_Error Function ==> Nak Error코드에 대한 Level을 인지한 메세지와 Help 코드 설정
        /// </summary>
        public static NAK_ERROR Nak_Error(string szCode)
        {
            // Looks up a four-character NAK code and fills a NAK_ERROR with level, code and Korean
            // display texts. The codes listed before 6001 get Level "1"; the 6xxx syntax codes and
            // any unknown code get Level "0". A null or unlisted code lands in the default case,
            // so the method returns a filled value for every input.
            try
            {
                NAK_ERROR structRet = new NAK_ERROR();
                #region Switch문
                switch (szCode)
                {
                    case "0001":
                        {
                            structRet.Level = "1";
                            structRet.Code = szCode;
                            structRet.ErrorType = "PLC 시스템 에러";
                            structRet.Content = "PLC와의 인터페이스가 불가능";
                            structRet.Help = "전원 ON/OFF";
                            break;
                        }
                    case "0011":
                        {
                            structRet.Level = "1";
                            structRet.Code = szCode;
                            structRet.ErrorType = "데이터 에러";
                            structRet.Content = "ASCII데이타 값을 숫자로 변환 할 때 발생되는 에러";
                            structRet.Help = "변수이름 및 데이터에 대 소문자 ('%','_','.'), 숫자 이외의 문자가 사용되었는지 체크하고 수정 후 다시 실행";
                            break;
                        }
                    case "0021":
                        {
                            structRet.Level = "1";
                            structRet.Code = szCode;
                            structRet.ErrorType = "명령어 에러";
                            structRet.Content = "잘못된 디바이스 메모리 지정 W(w), R(r),X(x),Y(y),S(s)이외의 명령사용";
                            structRet.Help = "명령어 검사";
                            break;
                        }
                    case "0031":
                        {
                            structRet.Level = "1";
                            structRet.Code = szCode;
                            structRet.ErrorType = "명령어 타입 에러";
                            structRet.Content = "잘못된 명령어 타입 wSS. wSB와 같이 'SS','SB'이외의 문자 사용";
                            structRet.Help = "명령어 타입 검사";
                            break;
                        }
                    case "1132":
                        {
                            structRet.Level = "1";
                            structRet.Code = szCode;
                            structRet.ErrorType = "디바이스 메모리 에러";
                            structRet.Content = "잘못된 메모리 디바이스 지정 p(P), m(M), l(L), k(K). t(T), c(C), f(F), s(S), d(D)이외의 영역지정";
                            structRet.Help = "디바이스 타입 검사";
                            break;
                        }
                    case "1232":
                        {
                            structRet.Level = "1";
                            structRet.Code = szCode;
                            structRet.ErrorType = "데이타 크기 에러";
                            structRet.Content = "실행 데이터 개수의 크기가 0이거나 120Byte을 초과";
                            structRet.Help = "데이타 길이 수정 (데이터 수는 반드시 1~(60)120개 까지)";
                            break;
                        }
                    case "2432":
                        {
                            structRet.Level = "1";
                            structRet.Code = szCode;
                            structRet.ErrorType = "데이타 타입 에러";
                            structRet.Content = "b(B), d(D)를 사용사는 경우 예1) %db 또는 %dd와 같은 명령상용";
                            structRet.Help = "데이터 타입 검사후 다시실행";
                            break;
                        }
                    case "7132":
                        {
                            structRet.Level = "1";
                            structRet.Code = szCode;
                            structRet.ErrorType = "변수요구 포멧 에러";
                            structRet.Content = "%가 빠진 경우";
                            structRet.Help = "포맷 검사 수정 후 다시실행";
                            break;
                        }
                    case "2232":
                        {
                            structRet.Level = "1";
                            structRet.Code = szCode;
                            structRet.ErrorType = "영역 초과 에러";
                            structRet.Content = "각 영역 (P,M,L,K,T,C,F,S,D)의 지정 영역을 초과하는 경우";
                            structRet.Help = "지정한 영역으로 수정 후 다시실행";
                            break;
                        }
                    case "0190":
                        {
                            structRet.Level = "1";
                            structRet.Code = szCode;
                            structRet.ErrorType = "모니터 실행 에러";
                            structRet.Content = "등록번호의 범위 초과";
                            structRet.Help = "모니터 등록번호가 9를 넘지 않도록 조정후 재실행";
                            break;
                        }
                    case "0290":
                        {
                            structRet.Level = "1";
                            structRet.Code = szCode;
                            structRet.ErrorType = "모니터 등록 에러";
                            structRet.Content = "등록번호의 범위 초과";
                            structRet.Help = "모니터 등록번호가 9를 넘지 않도록 조정후 재실행";
                            break;
                        }
                    case "6001":
                        {
                            // From this case on, the syntax-error codes use Level "0" instead of
                            // "1".
                            structRet.Level = "0";
                            structRet.Code = szCode;
                            structRet.ErrorType = "문법 에러_6001";
                            structRet.Content = "영역크기 에러 예1) %DX, %SX명령사용(S,D영역은 Word로만 Access가능) 예2) %px0과 같이 어드레스가 1자리만 되어 있는경우 예3)F영역에 데이터 Write를 수행할때(F 영역은  Read Only)";
                            structRet.Help = "사용설명서 숙지";
                            break;
                        }
                    case "6010":
                        {
                            structRet.Level = "0";
                            structRet.Code = szCode;
                            structRet.ErrorType = "문법 에러_6010";
                            structRet.Content = "OVER-RUN. 프레임 에러";
                            structRet.Help = "시스템이 정지 상태인지 확인(전원을 끄고 다시 실행)";
                            break;
                        }
                    case "6020":
                        {
                            structRet.Level = "0";
                            structRet.Code = szCode;
                            structRet.ErrorType = "문법 에러_6020";
                            structRet.Content = "TIME_OUT 에러";
                            structRet.Help = "RS-232 통신 포트등의 설정이 맞는지 확인(전원을 끄고 다시 실행)";
                            break;
                        }
                    case "6030":
                        {
                            structRet.Level = "0";
                            structRet.Code = szCode;
                            structRet.ErrorType = "문법 에러_6030";
                            structRet.Content = "프리임 문법 에러";
                            structRet.Help = "각 전송 프레임에 ENQ, EOT가 있는지 확인";
                            break;
                        }
                    case "6040":
                        {
                            structRet.Level = "0";
                            structRet.Code = szCode;
                            structRet.ErrorType = "문법 에러_6040";
                            structRet.Content = "한 프레임의 텍스트가 256바이트를 넘는 경우";
                            structRet.Help = "전송 프레임이 256 바이트가 넘지 않도록 조종";
                            break;
                        }
                    case "6050":
                        {
                            structRet.Level = "0";
                            structRet.Code = szCode;
                            structRet.ErrorType = "문법 에러_6050";
                            structRet.Content = "BCC 에러";
                            structRet.Help = "BCC가 맞는지 혹인";
                            break;
                        }
                    // Reached for any code not listed above, including the configuration codes
                    // described in NAK_RESPONSE; Code still echoes the input so the raw value is
                    // not lost.
                    default:
                        {
                            structRet.Level = "0";
                            structRet.Code = szCode;
                            structRet.ErrorType = "No Define";
                            structRet.Content = "메뉴얼에 없는 오류";
                            structRet.Help = "메뉴얼에 없는 오류입니다.";
                            break;
                        }
                }
                #endregion
                return structRet;
            }
            catch (Exception e)
            {
                // Rethrown with the message only, matching the other helpers.
                throw new Exception(e.Message);
            }
        }
        #endregion
    }
}
