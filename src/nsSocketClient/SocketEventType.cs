/*
 * Declares the handler signature for client communication events carrying CommEventArgs.
 */
using nsCommEventArgs;
namespace nsSocketClient
{
    public delegate void MyCommunicationEventHandler(object sender,CommEventArgs e);
    
}
