/*
 * Copies Unity error and exception log messages, plus explicit WriteToLog calls, into log.txt
 * under the current directory. Each entry gets a UTC timestamp and stack trace, and an end banner
 * is added on quit. The path and the sent table are static and are set in Awake, so the static
 * methods depend on one instance having woken first.
 */
using UnityEngine;
using System.IO;
using System;
using System.Collections.Generic;

public class ErrorLogger : MonoBehaviour
{
    public bool logError;
    public bool logException;
    static string path;
    /// <summary>
    /// Maps a stack trace to a time. RemoveOldSends drops entries whose time is earlier than the
    /// current unscaled time.
    /// </summary>
    static Dictionary<string, float> sent;

    void Awake()
    {
        path = Path.Combine(Environment.CurrentDirectory, "log.txt");
        sent = new Dictionary<string, float>();
    }

    void OnEnable()
    {
        // The threaded callback can fire from any thread, not only the main thread.
        Application.logMessageReceivedThreaded += HandleLog;
    }

    void OnDisable ()
    {
        Application.logMessageReceivedThreaded -= HandleLog;
    }

    void OnApplicationQuit()
    {
        LogEndOfExecution();
    }

    void Update()
    {
        // Inspector toggles that raise one test error or exception and then reset themselves.
        if (logError)
        {
            Debug.LogError("testing log error handling");
            logError = false;
        }

        if (logException)
        {
            Debug.LogException(new Exception("testing exception handling"));
            logException = false;
        }
    }

    void HandleLog(string logString, string stackTrace, LogType type)
    {
        if (type == LogType.Exception || type == LogType.Error)
        {
            LogEverywhereICan(logString, stackTrace);  
        }
    }

    public static void WriteToLog(string message)
    {
        LogEverywhereICan(message, StackTraceUtility.ExtractStackTrace());
        print(message);
    }

    static void LogEverywhereICan(string logString, string stackTrace)
    {
        LogToFileOnSystem(logString, stackTrace);
    }

    static bool CanISendToServer(string stackTrace)
    {
        RemoveOldSends();

        foreach (var element in sent)
        {
            if (element.Key == stackTrace)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Keys are collected first and removed afterwards because the dictionary cannot be changed
    /// while it is being enumerated.
    /// </summary>
    static void RemoveOldSends()
    {
        List<string> removers = new List<string>();
        foreach (var element in sent)
        {
            if (element.Value < Time.unscaledTime)
            {
                removers.Add(element.Key);
            }
        }

        for (int i = 0; i < removers.Count; i++)
        {
            sent.Remove(removers[i]);
        }
    }

    static void LogToFileOnSystem(string message, string stackTrace)
    {
        // A new file starts with a welcome header; later entries are appended.
        if (!File.Exists(path))
        {
            using (StreamWriter sw = File.CreateText(path))
            {
                sw.WriteLine("Welcome to the error log!");
                sw.WriteLine(string.Empty);
            }
        }

        using (StreamWriter sw = File.AppendText(path))
        {
            sw.WriteLine("UTC: " + System.DateTime.UtcNow);
            sw.WriteLine(message);
            sw.WriteLine(stackTrace);
            sw.WriteLine();
        }
    }

    void LogEndOfExecution()
    {
        using (StreamWriter sw = File.AppendText(path))
        {
            sw.WriteLine("////////////////");
            sw.WriteLine("END OF EXECUTION");
            sw.WriteLine("////////////////");
            sw.WriteLine(string.Empty);
        }
    }
}
