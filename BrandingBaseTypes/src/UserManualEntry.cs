/*
 * Describes one user manual entry as three strings: icon, product name and URL.
 */
namespace BrandingBaseTypes
{
    public class UserManualEntry
    {
        public string Icon { get; set; }
        public string ProductName { get; set; }
        public string Url { get; set; }
    }
}
