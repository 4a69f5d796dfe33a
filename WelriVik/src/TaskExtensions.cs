namespace WelriVik
{
    /// <summary>
    /// Extensions to the task framework.
    /// </summary>
    public static class TaskExtensions
    {
        /// <summary>
        /// Discards the task unawaited; its exceptions go unobserved here.
        /// </summary>
        public static void DoNotAwait(this System.Threading.Tasks.Task task)
        {
        }
    }

}
