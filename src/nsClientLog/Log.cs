/*
 * Appends one timestamped line per message to a file chosen by name and day.
 */
using System;
using System.IO;

namespace nsClientLog
{
    /// <summary>
    /// 송수신 Frame 로그. 실행 폴더의 Log/&lt;이름&gt;_&lt;yyyyMMdd&gt;.log 에 한 줄씩 추가한다.
    /// </summary>
    public class Log
    {
        #region LogWrite
        public static void LogWrite(string szName, string szMsg)
        {
            string szDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");
            // CreateDirectory does nothing when the folder already exists, so every call can run
            // it.
            Directory.CreateDirectory(szDir);

            // A single clock read serves both the file name and the stamp, so a line written at
            // midnight lands in the file its stamp names.
            DateTime dtNow = DateTime.Now;
            string szFile = Path.Combine(szDir, szName + "_" + dtNow.ToString("yyyyMMdd") + ".log");
            File.AppendAllText(szFile, dtNow.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + szMsg + Environment.NewLine);
        }
        #endregion
    }
}
