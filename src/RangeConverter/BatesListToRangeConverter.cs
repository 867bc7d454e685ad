using System;
using System.Collections.Generic;
using System.Linq;

// These "custom events" are used for the UI to track the progress of the conversion process. You can remove references to these to omit the feature if need be
using LTRProgressChangedEventHandler = RangeConverter.BatesListToRangeConverter.ProgressChangedEventHandler;
using RTLProgressChangedEventHandler = RangeConverter.BatesRangeToListConverter.ProgressChangedEventHandler;

namespace RangeConverter
{
    /// <summary>
    /// Collapses an ordered list of page numbers into ranges, starting a new range whenever a line
    /// is not the successor of the last valid one.
    /// </summary>
    class BatesListToRangeConverter
    {
        private Logger _errorLogger;

        public delegate void ProgressChangedEventHandler(object sender, EventArgs e, int count, int errors);
        public event LTRProgressChangedEventHandler ProgressChanged;

        protected virtual void OnProgressChanged(EventArgs e, int count, int errors)
        {
            if (ProgressChanged != null)
                ProgressChanged(this, e, count, errors);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="ErrorLogger"></param>
        public BatesListToRangeConverter(Logger ErrorLogger)
        {
            _errorLogger = ErrorLogger;
        }

        public List<BatesRange> ConvertListToRanges(IEnumerable<string> BatesNoList)
        {
            // Counts ranges started, including the first; only incremented, never reported.
            int rangeCount = 1;
            int errorCount = 0;
            BatesNumber bates; 
            BatesNumber lastValidBates;
            BatesNumber begBatesOfCurrentRange;
            List<BatesRange> outputRanges = new List<BatesRange>();

            bates = null;
            lastValidBates = null;
            begBatesOfCurrentRange = null;

            // Get the first valid BatesNumber
            bates = new BatesNumber(BatesNoList.First());
            lastValidBates = bates;
            begBatesOfCurrentRange = bates;

            // Counts the lines read, so the second input line is at 1; errors are logged with the
            // 1-based input line, lineNumber + 1.
            int lineNumber = 1;
            foreach (var batesNoString in BatesNoList.Skip(1))
            {
                
                try
                {
                    bates = new BatesNumber(batesNoString);

                    // Successor means same prefix, same digit width and value plus one, e.g.
                    // ABC0009 then ABC0010 keeps the range, ABC0010 then AB0011 breaks it.
                    if (!bates.Equals(lastValidBates.NextNumber))
                    {
                        outputRanges.Add(new BatesRange(begBatesOfCurrentRange, lastValidBates));
                        begBatesOfCurrentRange = bates;                        
                        rangeCount++;
                    }

                    // A line that fails to parse is skipped without closing the current range, so
                    // the next valid number is still compared with the last valid one.
                    lastValidBates = bates;                    
                }
                catch (Exception ex)
                {
                    errorCount++;
                    _errorLogger.WriteToLog(_errorLogger.SurroundWithQuotes((lineNumber + 1).ToString()) + "," + _errorLogger.SurroundWithQuotes(ex.Message));
                }
                finally
                {
                    lineNumber++;
                    // Progress is raised every 1000 lines so the UI is not flooded with events.
                    if (lineNumber % 1000 == 0)
                        OnProgressChanged(EventArgs.Empty, lineNumber, errorCount);
                }
            }
            

            // The open range is closed after the loop; a single-line input yields one range whose
            // start and end are the same number.
            outputRanges.Add(new BatesRange(begBatesOfCurrentRange, lastValidBates));
            OnProgressChanged(EventArgs.Empty, lineNumber, errorCount);
            return outputRanges;
        } // function ConvertListToRanges ends here
    } // class BatesListToRangeConverter ends here
}
