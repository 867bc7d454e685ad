/*
 * Writes comma-separated, quoted log rows to a file that is created only on the first write, with
 * a header row chosen by the log type. Dispose flushes and closes the file when one was created.
 */
using System;
using System.Text;
using System.IO;

namespace RangeConverter
{
    class Logger : IDisposable
    {
        public enum LogType { ErrorLog = 0, StructErrorLog = 1, Unknown = -1 };

        private bool _outputCreated;
        private string _outputPath;
        private System.IO.StreamWriter _outputWriter;
        private LogType _logtype = LogType.Unknown;

        public Logger(string OutputPath, LogType RequestedLogType)
        {
            _outputPath = OutputPath;
            _logtype = RequestedLogType;
        }

        private void InitializeLog()
        {
            // Create the file.
            _outputWriter = new StreamWriter(_outputPath, false, Encoding.UTF8, 1048576);

            // Unknown gets no header row.
            switch (_logtype)
            {
                case LogType.ErrorLog:
                    _outputWriter.WriteLine(SurroundWithQuotes("Line") + "," + SurroundWithQuotes("Message"));
                    break;
                case LogType.StructErrorLog:
                    _outputWriter.WriteLine(SurroundWithQuotes("Line") + "," + SurroundWithQuotes("Line Text"));
                    break;
            }

            _outputCreated = true;   
        }

        public void WriteToLog(string TextToBeLogged)
        {
            if (!_outputCreated)
                InitializeLog();

            _outputWriter.WriteLine(TextToBeLogged);
                        
        }

        public string SurroundWithQuotes(string InputString)
        {
            // Character code 34 is the double quote, placed on both sides to form a CSV field.
            return System.Convert.ToChar(34).ToString() + InputString + System.Convert.ToChar(34).ToString();
        }

        public void Dispose()
        {
            // When nothing was logged there is no writer, so there is nothing to close and no file
            // exists.
            if (_outputCreated)
            {
                _outputWriter.Flush();
                _outputWriter.Close();
            }
        }
    }
}
