/*
 * Optional debug log. While isWriteLog is true, WriteLog stamps each non-empty message and appends
 * it to a shared list. The first such call starts one background task that writes queued lines to
 * a file under LocalApplicationData, flushing after each line. The task loops forever and waits
 * 100 ms whenever the list is empty. Any exception ends it silently; because m_Task stays set, the
 * task is never restarted and later messages only pile up in the list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace MultimediaAddin.ContractHandlers.Dolby.DolbyAudio
{
    public class LogHelper
    {
        public static bool isWriteLog = false;
        public static Task m_Task = null;

        private static List<string> m_Data = new List<string>();

        public static void WriteLog(string strLogContent)
        {
            if (isWriteLog)
            {
                if (!string.IsNullOrEmpty(strLogContent))
                {
                    // The stamp holds only hours, minutes, seconds and milliseconds, with no date.
                    m_Data.Add(DateTime.Now.ToString("HH:mm:ss_fff") + "\t" + strLogContent);
                }
                if (m_Task == null)
                {
                    m_Task = Task.Run(async () =>
                    {
                        try
                        {
                            string logDir = Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\Evritra\\Vantage\\AddinData\\MultimediaAddin";

                            if (!Directory.Exists(logDir))
                            {
                                Directory.CreateDirectory(logDir);
                            }

                            StreamWriter _stream = new StreamWriter(logDir + "\\DolbyDebugLog.txt", true);
                            while (true)
                            {
                                if (m_Data.Count > 0)
                                {
                                    string result = m_Data[0];
                                    _stream.WriteLine(result);
                                    _stream.Flush();
                                    // The line is removed only after it has been written and
                                    // flushed, so the list's head is always the next line to
                                    // write.
                                    m_Data.RemoveAt(0);
                                }
                                else
                                {
                                    await Task.Delay(100);
                                }
                            }
                        }
                        catch
                        {
                        }
                    });
                }
            }
        }
    }
}
