using ralvidor;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Mail;
using System.Threading.Tasks;

namespace branelor
{
    /// <summary>
    /// Contains a method, <see cref="SendMail(string, string, bool, bool, ICollection{string})"/>, that can be used
    /// to send e-mail messages via a hard-coded e-mail service, socketlabs.
    /// </summary>
    public class EmailUtils
    {
        #region Private Fields
        /// <summary>
        /// The SMTP hostname of the service that sends the e-mail.
        /// </summary>
        private const string smtpServer = "smtp.socketlabs.com";

        /// <summary>
        /// The smtp port for our SMTP server.
        /// </summary>
        private const int smtpServerPort = 2525;

        /// <summary>
        /// The Userame for our socketlabs account.
        /// </summary>
        private const string smtpUserName = "SMTP_USERNAME";

        /// <summary>
        /// The password for our socketlabs account.
        /// </summary>
        private const string smtpPassword = "SMTP_PASSWORD";

        /// <summary>
        /// enabling SSL encryption.
        /// </summary>
        private const bool enableSsl = true;

        /// <summary>
        /// Credentials for our hard-coded email accouont at socketlabs.
        /// </summary>
        private static NetworkCredential smtpCredentials;
        #endregion

        #region Methods
        /// <summary>
        /// Sends an e-mail to the hard-coded recipients, plus any additional recipients.
        /// </summary>
        /// <param name="subject"></param>
        /// <param name="body"></param>
        /// <param name="asynchronous">Indicates whether or not to perform method asynchrously, because the waiting time of
        /// communicating with a third-party email service can be uncertain, depending on Internet (ping) times.</param>
        /// <param name="isBodyHtml">Indicates whether the body is HTML.</param>
        /// <param name="additionalRecipientEmails">Additional recipient e-mail addresses.</param>
        public static void SendMail(string subject, string body, bool asynchronous, bool isBodyHtml, ICollection<string>
            additionalRecipientEmails = null)
        {
            // When this property is false, the method returns without sending, logging or
            // throwing.
            if (NetworkUtils.ConnectedToInternetByPingingGoogleDNS)
            {
                SmtpClient smtpClient = new SmtpClient(smtpServer, smtpServerPort);
                smtpClient.EnableSsl = enableSsl;
                smtpClient.Credentials = smtpCredentials;

                MailMessage emailMessage = new MailMessage();
                emailMessage.From = new MailAddress("ralvidor@sender.example", "RALVIDOR");
                emailMessage.To.Add(new MailAddress("admin@sender.example", "Alex Sample"));
                emailMessage.To.Add(new MailAddress("alex.sample@partner.example", "Alex Sample"));
                if (additionalRecipientEmails != null)
                {
                    foreach (string s in additionalRecipientEmails)
                    {
                        // MailAddress throws on a null or malformed address. This happens outside
                        // the try below, so that exception reaches the caller and nothing is sent.
                        emailMessage.To.Add(new MailAddress(s));
                    }
                }
                emailMessage.IsBodyHtml = isBodyHtml;
                emailMessage.Subject = subject;
                emailMessage.Body = body;

                // Send failures are caught and logged here, so in neither mode does the caller
                // ever learn that sending failed.
                Action action = new Action(() =>
                    {
                        try
                        {
                            smtpClient.Send(emailMessage);
                        }
                        catch (Exception ex)
                        {
                            Log.Error(ex);
                        }
                        finally
                        {
                            emailMessage.Dispose();
                            smtpClient.Dispose();
                        }

                    });
                if (asynchronous)
                {
                    // The task is not awaited, so the method returns before the send finishes, and
                    // any failure appears only in the log.
                    Task.Run(action);
                }
                else
                {
                    action();
                }
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// The credentials are built once from the constants, before the first SendMail call uses
        /// them.
        /// </summary>
        static EmailUtils()
        {
            smtpCredentials = new NetworkCredential(smtpUserName, smtpPassword);
        }
        #endregion
    }
}
