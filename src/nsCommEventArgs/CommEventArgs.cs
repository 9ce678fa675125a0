using System;

namespace nsCommEventArgs
{
    /// <summary>
    /// 시리얼, 소켓 통신 이벤트가 함께 쓰는 이벤트 인자.
    /// </summary>
    public class CommEventArgs : EventArgs
    {
    }
}
