/*
 * Opens a mail link whose body lists each stored crash report's time and text. If there are none,
 * it shows a three-second alert instead.
 */
using UnityEngine;

public class CrashReportButton : MonoBehaviour
{
    private static System.Action rr;

    public void ReportCrashesViaEmail()
    {
        CrashReport[] reports = CrashReport.reports;

        // If there are no reports then go out early and avoid opening the email client
        if (reports.Length <= 0)
        {
            Singleton<ApplicationModel>.Instance.ShowTimedAlert(3.0f, "There are no crash reports to send...", "Close", () =>
            {
            }, null, null);
            return;
        }

        string messageBody = "ALL REPORTS:";

        foreach (CrashReport report in reports)
        {
            messageBody += "\n" + "CRASH AT " + report.time.ToString() + ":\n" + report.text + "\n";
        }
        // EscapeURL encodes spaces as '+', which a mailto body would keep as a literal plus, so
        // they are replaced with %20.
        string bodyEncoded = WWW.EscapeURL(messageBody).Replace("+", "%20");

        Application.OpenURL("mailto:devteam@crashreports.example" + "?subject=" + "Crash-Reports" + "&body=" + bodyEncoded);
    }
}
