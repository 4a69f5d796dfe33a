// Stand-in for Plugin.Messaging (not served by any registry). Only the members the built code calls: an e-mail
// with attachments, which is written with its attachments to the phone's outbox folder and printed
// (PhoneStorage), where a phone would hand it to the mail app.
using System.Collections.Generic;
using StandIns;

namespace Plugin.Messaging
{
    public static class CrossMessaging
    {
        public static IMessaging Current { get; } = new OutboxMessaging();

        sealed class OutboxMessaging : IMessaging, IEmailTask
        {
            public IEmailTask EmailMessenger => this;

            public bool CanSendEmailAttachments => true;

            public void SendEmail(IEmailMessage email)
            {
                var message = (EmailMessage)email;
                var lines = new List<string> { "To: " + message.To, "Subject: " + message.Subject, "Body (html):", message.Body };
                var files = new List<string>();
                foreach (var (path, contentType) in message.Attachments)
                {
                    lines.Add("Attachment (" + contentType + "): " + path);
                    files.Add(path);
                }
                PhoneStorage.Deliver("email", lines, files);
            }
        }
    }

    public interface IMessaging
    {
        IEmailTask EmailMessenger { get; }
    }

    public interface IEmailTask
    {
        bool CanSendEmailAttachments { get; }

        void SendEmail(IEmailMessage email);
    }

    public interface IEmailMessage
    {
    }

    public class EmailMessageBuilder
    {
        readonly EmailMessage _message = new EmailMessage();

        public EmailMessageBuilder To(string to)
        {
            // A second To call replaces the first address here, unlike Plugin.Messaging, whose
            // builder adds each address to the recipient list.
            _message.To = to;
            return this;
        }

        public EmailMessageBuilder Subject(string subject)
        {
            _message.Subject = subject;
            return this;
        }

        public EmailMessageBuilder BodyAsHtml(string body)
        {
            _message.Body = body;
            return this;
        }

        public EmailMessageBuilder WithAttachment(string filePath, string contentType)
        {
            _message.Attachments.Add((filePath, contentType));
            return this;
        }

        public IEmailMessage Build()
        {
            return _message;
        }
    }

    sealed class EmailMessage : IEmailMessage
    {
        public string To;
        public string Subject;
        public string Body;
        public readonly List<(string Path, string ContentType)> Attachments = new List<(string, string)>();
    }
}
