/*
 * Tests the Bates range-to-list and list-to-range converters end to end on a temporary folder.
 * Each helper opens a Logger on the same CSV path, runs one converter over the given lines,
 * records every ProgressChanged call and returns the results as strings. Tests then check the
 * output, whether the log file exists and what it holds, and the last progress entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace RangeConverter.Tests
{
    /// <summary>
    /// Drives the converters as MainWindow joins them: a real Logger writing its CSV error log,
    /// the converter built with it, and a handler on ProgressChanged.
    /// </summary>
    public class ConverterTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder and log
        /// file.
        /// </summary>
        private readonly string _folder = Directory.CreateTempSubdirectory("RangeConverterTests").FullName;
        /// <summary>
        /// Each entry is a pair: the count and errors values passed to one ProgressChanged call.
        /// </summary>
        private readonly List<int[]> _progress = new List<int[]>();

        private string LogPath => Path.Combine(_folder, "out.txt_Errors.csv");

        public void Dispose()
        {
            // The delete is recursive, so the log file written inside the folder goes with it.
            Directory.Delete(_folder, true);
        }

        private List<string> RangesToList(params string[] lines)
        {
            using (var logger = new Logger(LogPath, Logger.LogType.ErrorLog))
            {
                // Passes the comma's character code (44), not the character itself.
                var converter = new BatesRangeToListConverter(logger, Convert.ToInt32(','));
                converter.ProgressChanged += (sender, e, count, errors) => _progress.Add(new[] { count, errors });
                return converter.ConvertRangeToList(lines).Select(pair => pair.PageBates).ToList();
            }
        }

        private List<string> ListToRanges(params string[] lines)
        {
            using (var logger = new Logger(LogPath, Logger.LogType.ErrorLog))
            {
                var converter = new BatesListToRangeConverter(logger);
                converter.ProgressChanged += (sender, e, count, errors) => _progress.Add(new[] { count, errors });
                return converter.ConvertListToRanges(lines).Select(range => range.ToString()).ToList();
            }
        }

        [Fact]
        public void RangesToList_WritesEveryPageInOrder()
        {
            // The second line gives EndDoc as digits only, and the output still carries the DEF
            // prefix and four-digit width.
            var pages = RangesToList("ABC001,ABC003", "DEF0098,0101", "P0009");

            Assert.Equal(new[] { "ABC001", "ABC002", "ABC003", "DEF0098", "DEF0099", "DEF0100", "DEF0101", "P0009" }, pages);
            // No line failed, so no error log is written at all.
            Assert.False(File.Exists(LogPath));
            // Three lines were read with zero errors, so the last progress entry is {3, 0}.
            Assert.Equal(new[] { 3, 0 }, _progress.Last());
        }

        [Fact]
        public void ListToRanges_CollapsesConsecutiveNumbers_AndBreaksOnGapPrefixOrWidth()
        {
            var ranges = ListToRanges("ABC001", "ABC002", "ABC003", "ABC005", "ABC006", "XYZ007", "XYZ0008", "XYZ0009");

            // XYZ007 and XYZ0008 differ in digit width, so they cannot share a range, and a single
            // page prints as a range that starts and ends on it.
            Assert.Equal(new[] { "ABC001-ABC003", "ABC005-ABC006", "XYZ007-XYZ007", "XYZ0008-XYZ0009" }, ranges);
            Assert.False(File.Exists(LogPath));
        }

        [Fact]
        public void RangesToList_LogsBadLinesWithTheirLineNumber_AndSkipsThem()
        {
            var pages = RangesToList(",ABC003", " ,ABC003", "ABC001,ABC002,ABC003", "ABC001,XYZ003", "ABC005,ABC003", "ABC,ABD", "ABC007,ABC008");

            Assert.Equal(new[] { "ABC007", "ABC008" }, pages);
            Assert.Equal(new[]
            {
                "\"Line\",\"Message\"",
                "\"1\",\"BegDoc value is empty\"",
                "\"2\",\"BegDoc value is empty\"",
                "\"3\",\"Invalid Bates range\"",
                "\"4\",\"BegDoc and EndDoc have different prefixes\"",
                "\"5\",\"BegDoc is larger than EndDoc\"",
                "\"6\",\"Invalid Bates Number\"",
            }, File.ReadAllLines(LogPath));
            // Seven lines were read and six were logged as errors.
            Assert.Equal(new[] { 7, 6 }, _progress.Last());
        }

        [Fact]
        public void ListToRanges_LogsAnEmptyOrNonNumberLineAtItsLineNumber_AndKeepsTheOpenRange()
        {
            // The empty line and "BATES" sit between ABC005, ABC006 and ABC007 without ending
            // their range.
            var ranges = ListToRanges("ABC001", "ABC002", "ABC003", "ABC005", "", "ABC006", "BATES", "ABC007");

            Assert.Equal(new[] { "ABC001-ABC003", "ABC005-ABC007" }, ranges);
            Assert.Equal(new[] { "\"Line\",\"Message\"", "\"5\",\"Invalid Bates Number\"", "\"7\",\"Invalid Bates Number\"" }, File.ReadAllLines(LogPath));
            // Eight lines were read and two were logged as errors.
            Assert.Equal(new[] { 8, 2 }, _progress.Last());
        }
    }
}
