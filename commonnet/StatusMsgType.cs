/*
 * Defines an enumeration with two values, status and error.
 */
namespace commonnet
{
    public enum StatusMsgType
    {
        status,
        error
    }
}
