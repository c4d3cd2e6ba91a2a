// Stand-in for the maker's library obmeno.Util, which is not available here: the log.
using System;
using System.IO;

namespace obmeno.Util
{
  public static class Logger
  {
    private static readonly string LogFile = Path.Combine(Path.GetTempPath(), "obmeno.log");

    /// <summary>
    /// Appends the line, with its time, to the log file.
    /// </summary>
    public static void writeToLogFile(string line)
    {
      File.AppendAllText(LogFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + line + Environment.NewLine);
    }
  }
}
