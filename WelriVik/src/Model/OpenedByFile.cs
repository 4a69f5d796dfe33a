namespace WelriVik.Model
{
    /// <summary>
    /// A file that another app handed to this one: MainActivity saves it to its folder and the next
    /// main menu reports a failed save.
    /// </summary>
    public class OpenedByFile
    {
        public string FileName { get; set; }
        public bool SaveSucess { get; set; }
        public byte[] FileBytes { get; set; }
    }
}
