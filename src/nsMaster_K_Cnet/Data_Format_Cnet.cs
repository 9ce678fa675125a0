/*
 * Builds Cnet request frames for a CPU module as READ and WRITE structs, with one string field per
 * part of the frame. Each static factory sets the "%" start marker, a device letter from
 * DEVICE_TYPE, a BIT or WORD letter from DATA_TYPE, the address and, for continuous or write
 * frames, a count or data. It then sets DEVICE_LEN from the summed lengths of the parts. The
 * factories share no state and can be called in any order.
 */
using System;

namespace nsMaster_K_Cnet
{
    public class Data_Format_Cnet
    {
        public const string START = "%";

        /// <summary>
        /// Parts of a read frame; every factory sets all six fields, and READ_DATA_QTY stays empty
        /// except in continuous word reads.
        /// </summary>
        public struct READ
        {
            public string DEVICE_LEN;
            public string START;
            public string DEVICE_TYPE;
            public string DATA_TYPE;
            public string DEVICE_NO;
            public string READ_DATA_QTY;
        }

        /// <summary>
        /// Cnet 통신 데이터 포맷.
        /// CPU 모듈에 대해 Cnet으로 요구할 데이터 포맷을 만들기 위한 구조체.
        /// 통신 매뉴얼 참조.
        /// </summary>
        public struct WRITE
        {
            public string DEVICE_LEN;
            public string START;
            public string DEVICE_TYPE;
            public string DATA_TYPE;
            public string DEVICE_NO;
            public string WRITE_DATA_COUNT;  // WORD 타입을 WRITE시 개수. 
            public string WRITE_DATA;  // BIT, WORD 타입을 WRITE시 연달아 써짐.
        }

        /// <summary>
        /// Letters for device areas; timer relay and timer current value share "T", and counter
        /// contact and counter current value share "C", so the letter alone does not separate them.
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

        public struct DATA_TYPE
        {
            public const string BIT = "X";
            public const string WORD = "W";
        }

        /// <summary>
        /// DEVICE_LEN is the sum of all five part lengths written as two decimal digits; for device
        /// "M" and address "0100" it is 1+1+1+4+0 = 7, giving "07".
        /// </summary>
        public static READ MAKE_READ_BIT_DATA(string szDeviceType, string szAddress)
        {
            try
            {
                READ read;
                read = new READ();
                read.DEVICE_LEN = "";
                read.START = START;
                read.DEVICE_TYPE = szDeviceType;
                read.DATA_TYPE = DATA_TYPE.BIT;
                read.DEVICE_NO = szAddress;
                read.READ_DATA_QTY = "";

                read.DEVICE_LEN = (read.START.Length + read.DEVICE_TYPE.Length
                + read.DATA_TYPE.Length + read.DEVICE_NO.Length + read.READ_DATA_QTY.Length).ToString("00");

                return read;
            }
            catch (Exception ex)
            {
                // Any failure, such as a null device type or address reaching .Length, is rethrown
                // as a plain Exception carrying only the message, so the original exception type
                // and stack trace are not passed on.
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Same as the bit read but with the WORD letter "W"; the length is still the decimal sum
        /// of all five parts.
        /// </summary>
        public static READ MAKE_READ_WORD_DATA(string szDeviceType, string szAddress)
        {
            try
            {
                READ read;
                read = new READ();
                read.DEVICE_LEN = "";
                read.START = START;
                read.DEVICE_TYPE = szDeviceType;
                read.DATA_TYPE = DATA_TYPE.WORD;
                read.DEVICE_NO = szAddress;
                read.READ_DATA_QTY = "";

                read.DEVICE_LEN = (read.START.Length + read.DEVICE_TYPE.Length
                + read.DATA_TYPE.Length + read.DEVICE_NO.Length + read.READ_DATA_QTY.Length).ToString("00");

                return read;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
        /// <summary>
        /// 연달아 읽어야 할 시            
        /// </summary>
        /// <param name="szDeviceType"></param>
        /// <param name="szAddress"></param>
        /// <param name="nCount"></param>
        /// <returns></returns>
        public static READ MAKE_READ_WORD_DATA_CONTINUE(string szDeviceType, string szAddress,int nCount)
        {
            try
            {
                READ read;
                read = new READ();
                read.DEVICE_LEN = "";
                read.START = START;
                read.DEVICE_TYPE = szDeviceType;
                read.DATA_TYPE = DATA_TYPE.WORD;
                read.DEVICE_NO = szAddress;
                // The quantity is the count in at least two uppercase hex digits, so 10 becomes
                // "0A" and counts above 255 take three or more digits.
                read.READ_DATA_QTY = string.Format("{0:X2}",nCount);

                // Unlike the single reads, the quantity is left out of the length and the length
                // is written in hex, so a total of 12 becomes "0C" rather than "12"; with "D" and
                // "0100" it is 7, giving "07".
                int nLen = read.START.Length + read.DEVICE_TYPE.Length
                  + read.DATA_TYPE.Length + read.DEVICE_NO.Length;

                read.DEVICE_LEN = string.Format("{0:X2}", nLen);

                return read;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// WRITE_DATA_COUNT stays empty and the written data is not counted in the length, which is
        /// formatted in hex as in the continuous read.
        /// </summary>
        public static WRITE MAKE_WRITE_BIT_DATA(string szDeviceType, string szAddress, string szWriteData)
        {
            try
            {
                WRITE write;
                write = new WRITE();
                write.DEVICE_LEN = "";
                write.START = START;
                write.DEVICE_TYPE = szDeviceType;
                write.DATA_TYPE = DATA_TYPE.BIT;
                write.DEVICE_NO = szAddress;
                write.WRITE_DATA_COUNT = "";
                write.WRITE_DATA = szWriteData;

                int nLen = write.START.Length + write.DEVICE_TYPE.Length
                   + write.DATA_TYPE.Length + write.DEVICE_NO.Length;

                write.DEVICE_LEN = string.Format("{0:X2}", nLen);
                return write;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        public static WRITE MAKE_WRITE_WORD_DATA(string szDeviceType, string szAddress, string szWriteData)
        {
            try
            {
                WRITE write;
                write = new WRITE();
                write.DEVICE_LEN = "";
                write.START = START;
                write.DEVICE_TYPE = szDeviceType;
                write.DATA_TYPE = DATA_TYPE.WORD;
                write.DEVICE_NO = szAddress;
                write.WRITE_DATA_COUNT = "";
                write.WRITE_DATA = szWriteData;
                // The length here is decimal and excludes the data, so for "D" and "0100" it is
                // "07", while a total of 12 would give "12".
                write.DEVICE_LEN = (write.START.Length + write.DEVICE_TYPE.Length
                   + write.DATA_TYPE.Length + write.DEVICE_NO.Length).ToString("00");
                return write;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// 쓸 갯수를 가변시키자.
        /// </summary>
        /// <param name="szDeviceType"></param>
        /// <param name="szAddress"></param>
        /// <param name="szWriteData"></param>
        /// <param name="nCount"></param>
        /// <returns></returns>
        public static WRITE MAKE_WRITE_WORD_DATA_CONTINUE(string szDeviceType, string szAddress, string[] szWriteData, int nCount)
        {
            try
            {
                WRITE write;
                write = new WRITE();
                write.DEVICE_LEN = "";
                write.START = START;
                write.DEVICE_TYPE = szDeviceType;
                write.DATA_TYPE = DATA_TYPE.WORD;
                write.DEVICE_NO = szAddress;
                // Count here is two hex digits, like the continuous read count.
                write.WRITE_DATA_COUNT = string.Format("{0:X2}", nCount);

                // WRITE_DATA starts null and string concatenation treats null as empty, so the
                // words are joined in order; with nCount 0 the field stays null, and an nCount
                // above the array length throws IndexOutOfRangeException, which the catch rewraps.
                for (int i = 0; i < nCount; ++i)
                {
                    write.WRITE_DATA = write.WRITE_DATA + szWriteData[i];
                }

                // The length ignores both the count and the data and is decimal, matching the
                // single word write rather than the hex count above it.
                write.DEVICE_LEN = (write.START.Length + write.DEVICE_TYPE.Length
                  + write.DATA_TYPE.Length + write.DEVICE_NO.Length).ToString("00");
                return write;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
    }
}
