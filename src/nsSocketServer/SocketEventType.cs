/*
 * Declares the handler signature for server trace events carrying CommEventArgs.
 */
namespace nsSocketServer
{
    public delegate void TraceEventHandler(object sender,nsCommEventArgs.CommEventArgs e);    
}
