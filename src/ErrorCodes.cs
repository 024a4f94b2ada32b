/*
 * Defines three shared error codes as XShort values 0, 1 and 2, for use across the client.
 */
using Fennec.Client.XDO;

namespace Fennec.Client 
{
    public static class ErrorCodes 
    {
       public static readonly XShort INTERNAL_SERVER_ERROR = new XShort(0);
       public static readonly XShort BAD_ZONE = new XShort(1);
       public static readonly XShort UNKNOWN_REQUEST = new XShort(2);
    }
}
