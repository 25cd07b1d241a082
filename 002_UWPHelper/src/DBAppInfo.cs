/*
 * Pairs an apname string with an isinstalled flag, both settable.
 */
namespace UWPHelper
{
    public class DBAppInfo
    {
        public string apname { get; set; }
        public bool isinstalled { get; set; }
    }
}
