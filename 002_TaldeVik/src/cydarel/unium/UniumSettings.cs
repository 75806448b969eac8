/*
 * The debug web server's settings (Resources "UniumSettings"): the address it listens on and its
 * port.
 */
using UnityEngine;

namespace cydarel.unium
{
    public class UniumSettings : ScriptableObject
    {
        public string Address = "127.0.0.1";
        public int Port = 8342;
    }
}
