/*
 * String names for network events: connected, closed, raw data and decoded message.
 */
namespace Framework

{
    public class NetEvent

    {

       public static readonly string Connected = "net_connected";

       public static readonly string Closed = "net_closed";

       public static readonly string Data = "net_data";

       public static readonly string Msg = "net_msg";

    }

}
