// Stand-in for the phone's launchers (Microsoft.Phone.Tasks): Show() prints what the phone would open.
using System;
using WindowsPhone.Host;

namespace Microsoft.Phone.Tasks
{
    /// <summary>Prints `[WebBrowserTask] URI`.</summary>
    public sealed class WebBrowserTask
    {
        public Uri Uri { get; set; }

        public void Show()
        {
            if (Uri == null) throw new InvalidOperationException("WebBrowserTask.Uri is not set.");
            Console.Out.WriteLine("[WebBrowserTask] " + Uri.OriginalString);
        }
    }

    /// <summary>Prints `[SmsComposeTask] to=TO body=BODY`.</summary>
    public sealed class SmsComposeTask
    {
        public string To { get; set; }
        public string Body { get; set; }

        public void Show() => Console.Out.WriteLine("[SmsComposeTask] to=" + PhoneHost.OneLine(To) + " body=" + PhoneHost.OneLine(Body));
    }

    /// <summary>Prints `[PhoneCallTask] NUMBER`.</summary>
    public sealed class PhoneCallTask
    {
        public string PhoneNumber { get; set; }

        public void Show()
        {
            if (string.IsNullOrEmpty(PhoneNumber)) throw new InvalidOperationException("PhoneCallTask.PhoneNumber is not set.");
            // The phone asks the user to confirm the call before dialling; this stub only prints
            // the number and never waits for an answer.
            Console.Out.WriteLine(("[PhoneCallTask] " + PhoneNumber).TrimEnd());
        }
    }
}
