using System;

namespace nsWinSerial
{
    /// <summary>
    /// 통신 성공 이벤트 핸들러 설정
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void MyCommEventHandler(object sender, nsCommEventArgs.CommEventArgs e);

    /// <summary>
    /// System.EventArgs e 가져오기 위한 함수 추가
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void MyWatchEventHandler(object sender, System.EventArgs e);
}
