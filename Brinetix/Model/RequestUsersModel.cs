/*
 * Holds a username and password pair as plain settable strings.
 */
namespace Brinetix.Model
{
    public class RequestUsersModel
    {
        public string username { get; set; }
        public string password { get; set; }

    }
}
