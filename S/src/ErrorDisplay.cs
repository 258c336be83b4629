/*
 * Collects Unity log messages through Application.logMessageReceived while the component is
 * enabled. In builds, when log is set, it draws them in a colored scroll view: errors red, asserts
 * orange, exceptions yellow and plain logs white. Other types, such as warnings, are ignored.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ErrorDisplay : MonoBehaviour
{
    private string error_logs;
    private string assert_logs;
    private string exception_logs;
    private string log_logs;
    public static int logMaxLine = 1000;
    public bool log;

    private Vector2 m_scroll;
    void OnEnable()
    {
        Application.logMessageReceived += HandleLog;
    }
    void OnDisable()
    {
        Application.logMessageReceived -= HandleLog;
    }

    List<string> logList = new List<string>();

    public void ClearAll()
    {
        log_logs = exception_logs = assert_logs = error_logs = string.Empty;
        logList.Clear();
    }

    void HandleLog(string logString, string stackTrace, LogType type)
    {
        if (type == LogType.Error)
        {
            // Error, exception and assert text grows without limit, taking each message with its
            // stack trace.
            error_logs += logString + "( " + stackTrace + " )\n";
        }
        else if (type == LogType.Exception)
        {
            exception_logs += logString + "( " + stackTrace + " )\n";
        }
        else if (type == LogType.Assert)
        {
            assert_logs += logString + "( " + stackTrace + " )\n";
        }
        else if (type == LogType.Log)
        {
            log_logs = string.Empty;
            logList.Add(logString);
            // Drops the oldest line once the count reaches logMaxLine, so at most 999 lines are
            // kept at the default; the whole text is rebuilt for every message.
            if (logList.Count >= logMaxLine)
            {
                logList.RemoveAt(0);
            }
            foreach (var item in logList)
            {
                log_logs += item + "\n";
            }
        }


    }

    /// <summary>
    /// Event that enables to user to see all LOGs during runtime.
    /// </summary>
    internal void OnGUI()
    {
        // Nothing is drawn in the editor, or when log is off.
        if (Game.isEditor || !log)
        {
            return;
        }

        m_scroll = GUILayout.BeginScrollView(m_scroll);
        GUI.contentColor = Color.red;
        GUILayout.Label(error_logs);

        GUI.contentColor = new Color(1, 0.8f, 0, 1);
        GUILayout.Label(assert_logs);

        GUI.contentColor = Color.yellow;
        GUILayout.Label(exception_logs);

        GUI.contentColor = Color.white;
        GUILayout.Label(log_logs);

        GUILayout.EndScrollView();
    }
}
