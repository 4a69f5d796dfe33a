/*
 * Holds a write's status and any error reply from the drive.
 */
namespace WelriVik
{
    public class WriteResult
    {
        public WriteStatusEnum StatusEnum;
        public OptiBusErrorMessageReply ErrorMessage;
    }
}
