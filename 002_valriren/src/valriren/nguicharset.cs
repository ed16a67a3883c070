/*
 * Holds one public string field, NGUISTR, and no behaviour.
 */
namespace valriren
{
    public class nguicharset
    {
        public string NGUISTR;
    }
}
