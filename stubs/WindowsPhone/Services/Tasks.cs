// Stand-in for the phone's launchers (Microsoft.Phone.Tasks): Show() prints what the phone would open.
using System;

namespace Microsoft.Phone.Tasks
{
    internal static class TaskOutput
    {
        /// <summary>One line each: line breaks in the text are written as \n.</summary>
        public static string OneLine(string s) => (s ?? "").Replace("\r\n", "\\n").Replace("\n", "\\n").Replace("\r", "\\n");
    }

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

        public void Show() => Console.Out.WriteLine("[SmsComposeTask] to=" + TaskOutput.OneLine(To) + " body=" + TaskOutput.OneLine(Body));
    }

    /// <summary>Prints `[PhoneCallTask] NUMBER` (and ` DISPLAYNAME` when set).</summary>
    public sealed class PhoneCallTask
    {
        public string PhoneNumber { get; set; }
        public string DisplayName { get; set; }

        public void Show()
        {
            if (string.IsNullOrEmpty(PhoneNumber)) throw new InvalidOperationException("PhoneCallTask.PhoneNumber is not set.");
            Console.Out.WriteLine(("[PhoneCallTask] " + PhoneNumber + " " + TaskOutput.OneLine(DisplayName)).TrimEnd());
        }
    }
}
