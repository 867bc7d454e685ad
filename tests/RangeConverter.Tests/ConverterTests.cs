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
        private readonly string _folder = Directory.CreateTempSubdirectory("RangeConverterTests").FullName;
        private readonly List<int[]> _progress = new List<int[]>();

        private string LogPath => Path.Combine(_folder, "out.txt_Errors.csv");

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        private List<string> RangesToList(params string[] lines)
        {
            using (var logger = new Logger(LogPath, Logger.LogType.ErrorLog))
            {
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
            var pages = RangesToList("ABC001,ABC003", "DEF0098,0101", "P0009");

            Assert.Equal(new[] { "ABC001", "ABC002", "ABC003", "DEF0098", "DEF0099", "DEF0100", "DEF0101", "P0009" }, pages);
            Assert.False(File.Exists(LogPath));
            Assert.Equal(new[] { 3, 0 }, _progress.Last());
        }

        [Fact]
        public void ListToRanges_CollapsesConsecutiveNumbers_AndBreaksOnGapPrefixOrWidth()
        {
            var ranges = ListToRanges("ABC001", "ABC002", "ABC003", "ABC005", "ABC006", "XYZ007", "XYZ0008", "XYZ0009");

            Assert.Equal(new[] { "ABC001-ABC003", "ABC005-ABC006", "XYZ007-XYZ007", "XYZ0008-XYZ0009" }, ranges);
            Assert.False(File.Exists(LogPath));
        }

        [Fact]
        public void RangesToList_LogsBadLinesWithTheirLineNumber_AndSkipsThem()
        {
            var pages = RangesToList(",ABC003", "ABC001,ABC002,ABC003", "ABC001,XYZ003", "ABC005,ABC003", "ABC007,ABC008");

            Assert.Equal(new[] { "ABC007", "ABC008" }, pages);
            Assert.Equal(new[]
            {
                "\"Line\",\"Message\"",
                "\"1\",\"BegDoc value is empty\"",
                "\"2\",\"Invalid Bates range\"",
                "\"3\",\"BegDoc and EndDoc have different prefixes\"",
                "\"4\",\"BegDoc is larger than EndDoc\"",
            }, File.ReadAllLines(LogPath));
            Assert.Equal(new[] { 5, 4 }, _progress.Last());
        }

        [Fact]
        public void ListToRanges_LogsAnEmptyLineAtItsLineNumber_AndKeepsTheOpenRange()
        {
            var ranges = ListToRanges("ABC001", "ABC002", "ABC003", "ABC005", "", "ABC006", "ABC007");

            Assert.Equal(new[] { "ABC001-ABC003", "ABC005-ABC007" }, ranges);
            Assert.Equal(new[] { "\"Line\",\"Message\"", "\"5\",\"Invalid Bates Number\"" }, File.ReadAllLines(LogPath));
            Assert.Equal(new[] { 7, 1 }, _progress.Last());
        }
    }
}
