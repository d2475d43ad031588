/*
 * Holds version details as plain settable properties with no logic, so any values, null strings
 * included, pass through.
 */
namespace MyBus.Models
{
    /// <summary>
    /// 版本信息
    /// </summary>
    public class VerInformation
    {
        public string appName { get; set; }
        public string aspxName { get; set; }
        public string verName { get; set; }
        public string verCode { get; set; }
        public int mustUpdate { get; set; }
        public string size { get; set; }
    }
}
