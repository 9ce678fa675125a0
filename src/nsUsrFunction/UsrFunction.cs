using System.Windows.Forms;

namespace nsUsrFunction
{
    /// <summary>
    /// 공용 사용자 함수.
    /// </summary>
    public class UsrFunction
    {
        #region MessageBoxErr
        /// <summary>
        /// 오류 메세지를 에러 아이콘과 확인 버튼이 있는 메세지 박스로 보여준다.
        /// </summary>
        /// <param name="szMsg">오류 내용</param>
        /// <param name="szTitle">제목 (호출한 함수명)</param>
        public static void MessageBoxErr(string szMsg, string szTitle)
        {
            MessageBox.Show(szMsg, szTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        #endregion
    }
}
