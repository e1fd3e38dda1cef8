/*
 * A lazily created singleton that appends trace lines to a file under the common app data path,
 * but only while enabled and only for module names registered through EnableCategory. LogMessage
 * and every message raised by AppMessagesManager go through TraceEvent, which finds a calling
 * method a fixed number of stack frames up and writes time, thread hash, method, file and line.
 * WriteStackTrace writes several frames in one block. Both writers hold the same lock and open,
 * append and close the file on each call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Diagnostics;
using System.Reflection;
using CybeNix;
using CybeNix.Diagnostic;

class DebugTraceLogger
{
    private static DebugTraceLogger instance;
    private string _file;   // diagnostic file
    private bool _enable;   // flag whether to turn on diagnostics

    private Dictionary<string, bool> _moduleNames;   // names of modules under diagnostics

    public static DebugTraceLogger Instance
    {
        get
        {
            if (instance == null)
                instance = new DebugTraceLogger();
            return instance;
        }
    }

    public bool IsEnabled
    {
        set
        {
            Instance._enable = value;
        }
    }
    /// <summary>
    /// Shared by TraceEvent and WriteStackTrace so that writes from different threads do not
    /// interleave in the file.
    /// </summary>
    private object _lock = new object();

    private DebugTraceLogger()
    {
        // init diagnostic file
        _file = BWApp.CommonAppDataPath + @"\CybeNix_Debug.trace";
        // Each new instance starts with an empty trace file; File.Delete does nothing when the
        // file is absent.
        File.Delete(_file);

        // Добавление переменных для работы с модулями.
        _moduleNames = new Dictionary<string, bool>();
        // From here on every AppMessagesManager message reaches Instance_MessageGenerated for as
        // long as the subscription lasts.
        AppMessagesManager.Instance.MessageGenerated += Instance_MessageGenerated;
    }

    /// <summary>
    /// Регистрирует имя модуля для отладки
    /// </summary>
    /// <param name="moduleName"></param>
    public void EnableCategory(String moduleName)
    {
        // Indexer assignment, so registering a name twice is harmless; only key presence is
        // checked, the bool is never read.
        _moduleNames[moduleName] = true;
    }

    /// <summary>
    /// Запись в файл события
    /// </summary>
    /// <param name="moduleName">Имя модуля, оно же сообщение</param>
    /// <param name="objects">Аргументы</param>
    public void LogMessage(String moduleName, params string[] objects)
    {
        // Depth 2 skips TraceEvent and LogMessage, so the method, file and line written belong to
        // LogMessage's caller; the module name doubles as the message text.
        TraceEvent(moduleName, 2, moduleName, objects);
        return;
    }


    private void Instance_MessageGenerated(object sender, AppMessagesManager.MessageGeneratedEventArgs e)
    {
        String s = e.AppMessage.loggingEventType.ToString() + ": " + e.AppMessage.description;
        // Logged under category "event", so these lines appear only after EnableCategory("event");
        // depth 6 is counted up from TraceEvent.
        TraceEvent("event", 6, e.AppMessage.loggingEventType.ToString() + " event", s);
    }
   
    /// <summary>
    /// Записывает в файл трассировку стека
    /// </summary>
    /// <param name="moduleName"></param>
    /// <param name="number"></param>
    public void WriteStackTrace(String moduleName,int number)
    {
        lock (_lock)
        {
            // Runs at most once: both branches break, so the loop only guards on _enable and the
            // registered category.
            while (_enable)
            {
                if (_moduleNames.ContainsKey(moduleName))
                {
                    String s = "";
                    DateTime time = DateTime.Now;
                    StreamWriter fs = File.AppendText(_file);
                    fs.WriteLine("{0}:{1,3:000} [{2,2:00}] - Stack traces",
                                    time, time.Millisecond, Thread.CurrentThread.GetHashCode());

                    // Starts at frame 1, the caller of WriteStackTrace, and walks number frames
                    // upward; frame i gets i dashes, so deeper callers are indented further.
                    for (int i = 1; i <= number; i++)
                    {
                        StackFrame sf = new StackFrame(i, true);
                        if (sf.GetMethod() != null)
                            s = sf.GetMethod().ToString();

                        // get line of file
                        int lineNumber = sf.GetFileLineNumber();
                        String fileName = sf.GetFileName();
                        String fileNameWoPath = Path.GetFileName(fileName);
                        String whole = fileNameWoPath + ", " + lineNumber;

                        // write line/fileName
                        fs.Write("{0,-50} ", whole);

                        // write structure
                        for (int j = 0; j < i; j++)
                            fs.Write("-");

                        fs.Write(" {0,-20}\r\n", s);
                    }

                    fs.WriteLine("");
                    fs.Close();
                    break;
                }
                break;
            }
        }
    }

    #region Локал функция

    /// <summary>
    /// TraceEvent записывает на диск строку с аргументами
    /// </summary>
    /// <param name="moduleName"></param>
    /// <param name="number"></param>
    /// <param name="messange"></param>
    /// <param name="objects"></param>
    private void TraceEvent(String moduleName, int number, String messange, params string[] objects)
    {
        lock (_lock)
        {
            while (_enable)
            {
                if (_moduleNames.ContainsKey(moduleName))
                {
                    String s = "";
                    StackFrame sf = new StackFrame(number, true);
                    if (sf.GetMethod() != null)
                    {
                        s = sf.GetMethod().ToString();
                        //Исправление названия метода
                        int firstBrackets = s.IndexOf('(');
                        // Keeps the text before the first parenthesis and drops the parameter
                        // types: "Void Save(Int32)" becomes "Void Save()".
                        char[] tempCharArray = new char[firstBrackets];
                        s.CopyTo(0, tempCharArray, 0, firstBrackets);
                        s = new string(tempCharArray);
                        s = s + "()";
                    }

                    // Without debug symbols the file name is null and the line number is 0.
                    int lineNumber = sf.GetFileLineNumber();
                    String fileName = sf.GetFileName();
                    String fileNameWoPath = Path.GetFileName(fileName);

                    DateTime time = DateTime.Now;
                    StreamWriter fs = File.AppendText(_file);

                    // Timestamp, milliseconds padded to three digits, then the current thread's
                    // hash code.
                    fs.Write("{0}:{1,3:000} [{2,2:00}] - ", time, time.Millisecond, Thread.CurrentThread.GetHashCode());
                    fs.Write("{0,-20} {1,-40} in {2,-30} (line {3,3}): ", messange, s, fileNameWoPath, lineNumber);
                    // Arguments are joined with commas, with no separator after the last one.
                    for (int i = 0; i < objects.Length; ++i)
                    {
                        fs.Write("{0}", objects[i]);
                        if (i < objects.Length - 1)
                            fs.Write(", ");
                    }

                    fs.WriteLine();
                    // Closing on every call flushes the line, so it is on disk when TraceEvent
                    // returns.
                    fs.Close();
                    break;
                }
                break;
            }
        }
    }
    #endregion
}
