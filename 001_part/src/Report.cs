/*
 * Turns Unity error and exception logs, and user-report events from the service, into a report
 * dialog. The dialog offers close and restart buttons, plus a confirm button for client errors.
 * The last client error text is kept in errMsg and sent to the service when button 2 is chosen;
 * button 1 reloads scene 0.
 */
using System;
using UnityEngine;
using Veltetor.CSAGA;

public class Report : MonoBehaviour
{
    string errMsg;
    void Start()
    {
        UnityEngine.Application.RegisterLogCallback(LogCallback);
        GameSystem.Service.OnReport += OnReport;
    }
    void OnReport(ReportType type)
    {
        // Only UserReport events open the box.
        if (type != ReportType.UserReport)
        {
            return;
        }

        MessageBox.Show("Common/ReportMessageBox",
            ConstData.GetSystemText(SystemTextID.GUI_REPORT_SERVER),
            SystemTextID.GUI_REPORT_CLOSE, SystemTextID.GUI_REPORT_RESTART).callback = OnMessageBoxClose;
    }
    void OnDestroy()
    {
        // Passing null clears the log callback, so this component is not called after it is
        // destroyed.
        UnityEngine.Application.RegisterLogCallback(null);
        if (GameSystem.IsAvailable)
        {
            GameSystem.Service.OnReport -= OnReport;
        }
    }
    void LogCallback(string condition, string stackTrace, LogType type)
    {
        if (type != LogType.Error && type != LogType.Exception)
        {
            return;
        }

        // The report holds the log type, platform, a client version string, the condition and the
        // stack trace.
        errMsg = string.Format("{0}\n[{1} {2}]\n{3}\n{4}",
            type, UnityEngine.Application.platform, "2.1.2", condition, stackTrace);
        MessageBox.Show("Common/ReportMessageBox",
            ConstData.GetSystemText(SystemTextID.GUI_REPORT_CLIENT),
            SystemTextID.GUI_REPORT_CLOSE, SystemTextID.GUI_REPORT_RESTART, SystemTextID.GUI_REPORT_COMFIRM).callback = OnMessageBoxClose;
    }

    void OnMessageBoxClose(int index)
    {
        switch (index)
        {
            case 0:
                break;
            case 1:
                UnityEngine.Application.LoadLevel(0);
                break;
            case 2:
                // The server box is created with two button texts and the client box with three,
                // so the report is sent from the client box only.
                if (GameSystem.IsAvailable)
                {
                    GameSystem.Service.Report(ReportType.UserReport, errMsg);
                }
                break;
        }
    }
}
