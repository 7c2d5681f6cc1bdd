/*
 * Popup severity levels; Api uses Error for connection faults and Warning for server messages.
 */
namespace Brinetix.Class
{
    public enum AlertType
    {
        Info = 0,
        Warning = 1,
        Error = 2,
        Success = 3,
    }
}
