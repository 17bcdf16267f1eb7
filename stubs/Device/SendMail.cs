// Stand-in for SendMail (opens the device's mail client): nothing is opened; each mail is recorded as subject and body.
using System.Collections.Generic;

public static class SendMail
{
    public static readonly List<KeyValuePair<string, string>> Mails = new List<KeyValuePair<string, string>>();

    public static void EmailUs(string subject, string body) { Mails.Add(new KeyValuePair<string, string>(subject, body)); }
}
