using System;
using System.Text;
using UnityEngine;

/// <summary>
/// Collects the app's log messages; Upload hands them on and reports the outcome as a message.
/// </summary>
public class LogCollector
{
    private static readonly LogCollector instance = new LogCollector();

    private readonly StringBuilder log = new StringBuilder();

    private LogCollector()
    {
        Application.logMessageReceived += (condition, stackTrace, type) => log.AppendLine(type + ": " + condition);
    }

    public static LogCollector Instance
    {
        get { return instance; }
    }

    public void Upload(Action<string> onComplete)
    {
        string path = System.IO.Path.Combine(Application.persistentDataPath, "log.txt");
        System.IO.File.WriteAllText(path, log.ToString());
        onComplete("Logs saved: " + path);
    }
}
