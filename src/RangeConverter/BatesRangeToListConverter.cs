/*
 * Expands lines of page ranges into one entry per page, flagging the first page of each range as a
 * document break. Each line is split on a configured separator character and both ends are parsed
 * as page numbers. A prefix missing on one side is borrowed from the other, and digit widths are
 * aligned before the pages are listed. Bad lines are written to the shared logger with their
 * 1-based line number and skipped. Subscribers to ProgressChanged hear about every thousandth
 * valid line, plus a final count.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using BatesPairs = System.Collections.Generic.List<RangeConverter.BatesBreakPair>;

// These "custom events" are used for the UI to track the progress of the conversion process. You can remove references to these to omit the feature if need be
using LTRProgressChangedEventHandler = RangeConverter.BatesListToRangeConverter.ProgressChangedEventHandler;
using RTLProgressChangedEventHandler = RangeConverter.BatesRangeToListConverter.ProgressChangedEventHandler;

namespace RangeConverter
{
    class BatesRangeToListConverter
    {
        private Logger _errorLogger;
        /// <summary>
        /// Character code of the range separator, turned into a char with Convert.ToChar when
        /// splitting; 45 would split on a hyphen.
        /// </summary>
        private int _separator;

        public BatesRangeToListConverter(Logger ErrorLogger, int Separator)
        {
            _errorLogger = ErrorLogger;
            _separator = Separator;
        }

        public delegate void ProgressChangedEventHandler(object sender, EventArgs e, int count, int errors);
        public event RTLProgressChangedEventHandler ProgressChanged;

        protected virtual void OnProgressChanged(EventArgs e, int count, int errors)
        {
            if (ProgressChanged != null)
                ProgressChanged(this, e, count, errors);
        }

        public BatesPairs ConvertRangeToList(IEnumerable<string> BatesRangeList)
        {
            // Entries are kept in input order, and a range of n pages adds n entries.
            BatesPairs outputReadyBatesNumbers = new BatesPairs();
            string[] batesRangeParts;
            // Number of input lines handled so far, valid or not; every path through the loop
            // raises it once, so currentListCount + 1 is the 1-based line number used in log
            // entries.
            int currentListCount = 0;
            int errorCount = 0;

            foreach(string batesRangeString in BatesRangeList)
            {
                batesRangeParts = batesRangeString.Split(new char[] { Convert.ToChar(_separator) });

                // More than one separator, as in A1-A2-A3, makes the line invalid.
                if (batesRangeParts.Length > 2 || batesRangeParts.Length < 1)
                {
                    _errorLogger.WriteToLog(_errorLogger.SurroundWithQuotes((currentListCount + 1).ToString()) + "," + _errorLogger.SurroundWithQuotes("Invalid Bates range"));
                    errorCount++;
                    currentListCount++;
                    continue;
                }

                if (String.IsNullOrWhiteSpace(batesRangeParts[0]))
                {
                    _errorLogger.WriteToLog(_errorLogger.SurroundWithQuotes((currentListCount + 1).ToString()) + "," + _errorLogger.SurroundWithQuotes("BegDoc value is empty"));
                    errorCount++;
                    currentListCount++;
                    continue;
                }

                // Remove trailing and leading spaces 
                string batesString = batesRangeParts[0].Trim();
                
                // Create the first number
                BatesNumber begBatesNumber;
                try
                {
                    begBatesNumber = new BatesNumber(batesString);
                }
                catch (Exception ex)
                {
                    _errorLogger.WriteToLog(_errorLogger.SurroundWithQuotes((currentListCount + 1).ToString()) + "," + _errorLogger.SurroundWithQuotes(ex.Message));
                    errorCount++;
                    currentListCount++;
                    continue;
                }

                // Check if we have an endDoc number. If not, the begDoc == endDoc
                if (batesRangeParts.Length == 1 || String.IsNullOrWhiteSpace(batesRangeParts[1]))
                {
                    // This bates number is only written out, no list range is built since end doc number is missing
                    BatesBreakPair bp;
                    bp.PageBates = batesString;
                    bp.DocBreak = true;
                    outputReadyBatesNumbers.Add(bp);

                    currentListCount++;
                    if (currentListCount % 1000 == 0)
                        OnProgressChanged(EventArgs.Empty, currentListCount, errorCount);
                    continue;
                }
                
                batesString = batesRangeParts[1].Trim();

                // Create the final number
                BatesNumber endBatesNumber;
                try
                {
                    endBatesNumber = new BatesNumber(batesString);
                }
                catch (Exception ex)
                {
                    _errorLogger.WriteToLog(_errorLogger.SurroundWithQuotes((currentListCount + 1).ToString()) + "," + _errorLogger.SurroundWithQuotes(ex.Message));
                    errorCount++;
                    currentListCount++;
                    continue;
                }
                
                // If the first part of a bates number is missing, copy it
                if (!String.IsNullOrEmpty(begBatesNumber.Prefix) && String.IsNullOrEmpty(endBatesNumber.Prefix))
                {
                    endBatesNumber.Prefix = begBatesNumber.Prefix;
                }
                if (!String.IsNullOrEmpty(endBatesNumber.Prefix) && String.IsNullOrEmpty(begBatesNumber.Prefix))
                {
                    begBatesNumber.Prefix = endBatesNumber.Prefix;
                }

                // Add all the zeroes in order to align the format
                if (begBatesNumber.NumberOfDigits != endBatesNumber.NumberOfDigits)
                {
                    var maxNumberOfDigits = Math.Max(begBatesNumber.NumberOfDigits, endBatesNumber.NumberOfDigits);
                    begBatesNumber.NumberOfDigits = maxNumberOfDigits;
                    endBatesNumber.NumberOfDigits = maxNumberOfDigits;
                }


                // Compare the begin and end numbers and exit if they are different
                if (begBatesNumber.Prefix != endBatesNumber.Prefix)
                {
                    _errorLogger.WriteToLog(_errorLogger.SurroundWithQuotes((currentListCount + 1).ToString()) + "," + _errorLogger.SurroundWithQuotes("BegDoc and EndDoc have different prefixes"));
                    errorCount++;
                    currentListCount++;
                    continue;
                }

                // Output the numbers to the final object.
                if (begBatesNumber.NumericValue <= endBatesNumber.NumericValue)
                {
                    int firstPage = begBatesNumber.NumericValue;
                    // begBatesNumber is advanced in place on each pass, so its text tracks i,
                    // while firstPage keeps the starting value so only the first entry is marked
                    // as a break; ABC001-ABC003 gives ABC001 (break), ABC002, ABC003.
                    for (int i = begBatesNumber.NumericValue; i <= endBatesNumber.NumericValue; i++)
                    {
                        BatesBreakPair bp;
                        bp.PageBates = begBatesNumber.ToString();
                        if (i == firstPage)
                            bp.DocBreak = true;
                        else
                            bp.DocBreak = false;

                        outputReadyBatesNumbers.Add(bp);

                        begBatesNumber.IncrementBates();
                    }
                }
                else
                {
                    _errorLogger.WriteToLog(_errorLogger.SurroundWithQuotes((currentListCount + 1).ToString()) + "," + _errorLogger.SurroundWithQuotes("BegDoc is larger than EndDoc"));
                    errorCount++;
                    currentListCount++;
                    continue;
                }


                currentListCount++;
                // Progress fires on a multiple of 1000 only when a valid line lands there; the
                // call after the loop reports the final totals.
                if (currentListCount % 1000 == 0)
                    OnProgressChanged(EventArgs.Empty, currentListCount, errorCount);
            } // closes the "foreach" loop

            OnProgressChanged(EventArgs.Empty, currentListCount, errorCount);
            return outputReadyBatesNumbers;
        }
    }
}
