// The start: does the Android head's part on the stand-in phone, then shows the app on a text
// screen. BRINETIX_API_URL points the app at the backend, BRINETIX_SMTP_HOST and
// BRINETIX_SMTP_PORT at the mail server (see README.md).
using System;
using Brinetix.Class;
using Brinetix.Pages;
using Droid;

var api = Environment.GetEnvironmentVariable("BRINETIX_API_URL");
if (!string.IsNullOrEmpty(api))
    Api.URL = api;
var smtpHost = Environment.GetEnvironmentVariable("BRINETIX_SMTP_HOST");
if (!string.IsNullOrEmpty(smtpHost))
    ForgotPassw.SmtpHost = smtpHost;
var smtpPort = Environment.GetEnvironmentVariable("BRINETIX_SMTP_PORT");
if (!string.IsNullOrEmpty(smtpPort))
    ForgotPassw.SmtpPort = int.Parse(smtpPort);

Phone.Start();
Screen.WaitIdle();
Console.Write(Screen.Render());
while (Screen.Command(Console.ReadLine(), Console.Out))
{
}
