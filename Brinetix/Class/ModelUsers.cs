/*
 * User record that is sent to the service as JSON, and its property names become the serialized
 * keys, so renaming one changes the posted request.
 */
using System;

namespace Brinetix.Class
{
    public class ModelUsers
    {
        public int id { get; set; }
        public string username { get; set; }
        public string password { get; set; }
        public string email { get; set; }
        public string phone { get; set; }
        public string ipadress { get; set; }
        public string name { get; set; }
        public string surname { get; set; }
        public DateTime birthday { get; set; }

    }
}
