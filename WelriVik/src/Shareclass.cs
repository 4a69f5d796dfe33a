/*
 * Forwards share requests with a subject, message and file paths to the platform IShare from
 * DependencyService.
 */
using WelriVik;
using Xamarin.Forms;

namespace WelriVik
{
    public class Shareclass : IShare
    {
        private readonly IShare Sharer = DependencyService.Get<IShare>();
        public void Share(string subject, string message, string[] filePaths)
        {
            Sharer.Share(subject, message, filePaths);
        }
    }
}
