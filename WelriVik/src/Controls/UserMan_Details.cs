using BrandingBaseTypes;

namespace WelriVik
{
    /// <summary>
    /// One row of the support page: a product of the branding's user-manual list; a tap opens Url.
    /// </summary>
    public class UserMan_Details : Master_ListView_Item
    {
        public UserMan_Details(UserManualEntry entry) : base(true)
        {
            Primary_Text = entry.ProductName;
            IconSource_1 = entry.Icon;
            Url = entry.Url;
        }

        public string Url { get; }
    }
}
