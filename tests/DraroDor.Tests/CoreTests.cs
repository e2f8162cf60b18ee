/*
 * Unit tests for the shared core: the binary remote-command format, the text object formatter,
 * XML-backed settings, the file log and the polygon geometry helpers. Each test builds its input,
 * runs one round trip or computation, and checks the result. The settings and log tests write
 * under fresh random folders in the temp directory, so separate runs do not see each other's
 * files.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using Mitevo.Common.Diagnostics;
using Mitevo.Common.Geometry;
using Mitevo.Common.TinyBinaryFormatter;
using SyteZa.ClientServer.Formatting;
using SyteZa.Configuration;
using SyteZa.DORLELIO.Common;
using SyteZa.DORLELIO.Server.Drivers;
using SyteZa.MiteVo.Enums;
using Xunit;

namespace DraroDor.Tests
{
    public class CoreTests
    {
        [Fact]
        public void RemoteCommandCarriesEachParameterKindThroughRemoteCommandHelper()
        {
            var date = new DateTime(2026, 12, 14, 13, 5, 7, 250);
            // Twelve parameters, one of each kind the format is expected to carry: a non-ASCII
            // string, int, decimal, bool, DateTime with milliseconds, a long beyond int range, an
            // enum, a LatLong, int, byte and string arrays (the last holding a null and an empty
            // string), and a null value.
            var bytes = RemoteCommandHelper.GetBinaryCommand(RemoteCommands.UpdateGpsData, "42",
                new RemoteParameter("login", "Иван"), new RemoteParameter("driverId", 7), new RemoteParameter("cost", 12.5m),
                new RemoteParameter("online", true), new RemoteParameter("gpsDate", date), new RemoteParameter("millisecond", 123456789012L),
                new RemoteParameter("clientType", ClientType.Mobile), new RemoteParameter("position", new LatLong(54.7, 20.5)),
                new RemoteParameter("ids", new[] { 1, 2, 3 }), new RemoteParameter("command", new byte[] { 0, 255, 7 }),
                new RemoteParameter("names", new[] { "a", null, "" }), new RemoteParameter("none", null));

            // Parsing the bytes back gives the command under the enum member's name. Each value is
            // read back by its parameter name, in the type it was sent as.
            var got = RemoteCommandHelper.GetCommand(bytes);

            Assert.Equal("42", got.CommandId);
            Assert.Equal("UpdateGpsData", got.Command);
            Assert.Equal(12, got.CountParameters);
            Assert.Equal("Иван", got.GetParameter<string>("login"));
            Assert.Equal(7, got.GetParameter<int>("driverId"));
            Assert.Equal(12.5m, got.GetParameter<decimal>("cost"));
            Assert.True(got.GetParameter<bool>("online"));
            Assert.Equal(date, got.GetParameter<DateTime>("gpsDate"));
            Assert.Equal(123456789012L, got.GetParameter<long>("millisecond"));
            Assert.Equal(ClientType.Mobile, got.GetParameter<ClientType>("clientType"));
            // The decoded LatLong is a different instance from the expected one, so this passes
            // only if LatLong compares by value.
            Assert.Equal(new LatLong(54.7, 20.5), got.GetParameter<LatLong>("position"));
            Assert.Equal(new[] { 1, 2, 3 }, got.GetParameter<int[]>("ids"));
            Assert.Equal(new byte[] { 0, 255, 7 }, got.GetParameter<byte[]>("command"));
            Assert.Equal(new[] { "a", null, "" }, got.GetParameter<string[]>("names"));
            // A null parameter still counts toward CountParameters and reads back as null.
            Assert.Null(got.GetParameter<object>("none"));

            // A result message is built from the command id, a LatLong array holding a null
            // element, and a null third argument. Decoding it marks it IsResult.
            var reply = RemoteCommandHelper.GetCommand(RemoteCommandHelper.GetBinaryCommandResult("42", new[] { new LatLong(1.5, 2), null }, null));
            Assert.True(reply.IsResult);
            // The result arrives as a BinaryArray, which TinyFormatter turns back into the array
            // with its null element kept.
            var result = TinyFormatter.Deserialize<LatLong[]>((BinaryArray)reply.Result);
            Assert.Equal(new LatLong(1.5, 2), result[0]);
            Assert.Null(result[1]);
        }

        /// <summary>
        /// Its state lives only in private fields that have getters and no setters, so a round trip
        /// must restore private fields declared on a base class.
        /// </summary>
        public class GeoBase { private int m_id; private string m_name; public GeoBase() { } public GeoBase(int id, string name) { m_id = id; m_name = name; } public int Id { get { return m_id; } } public string Name { get { return m_name; } } }

        /// <summary>
        /// Adds a public decimal field and a [NonSerialized] field. The test expects Cost to
        /// survive a round trip and Cache to come back as 0.
        /// </summary>
        public class GeoMarkLike : GeoBase { public decimal Cost; [NonSerialized] public int Cache; public GeoMarkLike() { } public GeoMarkLike(int id, string name) : base(id, name) { } }

        [Fact]
        public void ObjectFormatterRoundTripsDictionaryAndPrivateBaseFields()
        {
            // Values holding a semicolon, parentheses and an empty string must come back
            // unchanged, along with their keys.
            var dictionary = new Dictionary<int, string> { { 1, "a;b" }, { 2, "" }, { 3, "(x)" } };
            var back = ObjectFormatter.Default.Unformat<Dictionary<int, string>>(ObjectFormatter.Default.Format(dictionary));
            Assert.Equal(dictionary, back);

            // Cache is set to 9 so that its loss shows after the round trip. The name with
            // brackets must survive unchanged.
            var mark = new GeoMarkLike(5, "Stand [1]") { Cost = 10.25m, Cache = 9 };
            var text = ObjectFormatter.Default.Format(new[] { mark });
            var marks = ObjectFormatter.Default.Unformat<GeoMarkLike[]>(text);
            Assert.Equal(5, marks[0].Id);
            Assert.Equal("Stand [1]", marks[0].Name);
            Assert.Equal(10.25m, marks[0].Cost);
            Assert.Equal(0, marks[0].Cache);
        }

        [Fact]
        public void SettingsManagerFallsBackToDefaultAndKeepsSavedValue()
        {
            // The path lies inside a folder that does not exist yet, so the first manager finds no
            // saved file and reads only defaults.
            var file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "Settings.xml");
            // Defaults are name/value pairs in a two-column array. Every value is a string that
            // the typed getters parse.
            var defaults = new[,] { { "PrinterBaudRate", "9600" }, { "GPSAutoConnect", bool.FalseString }, { "Scale", "0.0" }, { "UILanguage", "ru" } };
            var culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // ru-RU writes decimals with a comma, and the double 0.5 must still read back as
                // 0.5 under it.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("ru-RU");
                var settings = new SettingsManager(file, defaults);
                // Nothing is saved yet, so the default string "9600" is parsed.
                Assert.Equal(9600, settings.GetInt("PrinterBaudRate"));
                settings.SetValue("PrinterBaudRate", "19200");
                settings.SetValue("GPSAutoConnect", true);
                settings.SetValue("Scale", 0.5);

                // A second manager on the same file sees what the first one set, so SetValue is
                // expected to persist without a separate save call.
                var reread = new SettingsManager(file, defaults);
                Assert.Equal(19200, reread.GetInt("PrinterBaudRate"));
                Assert.True(reread.GetBool("GPSAutoConnect"));
                Assert.Equal(0.5, reread.GetDouble("Scale"));
                // UILanguage was never set, so it still comes from the defaults.
                Assert.Equal("ru", reread.GetString("UILanguage"));
            }
            finally
            {
                // Restored even when an assertion fails, so later tests on this thread keep their
                // culture.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void FileLogAppendsLinesAndNeverThrows()
        {
            var dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // The log is given a folder that does not exist. The test expects it to create the
            // folder and write one file there, which GetFiles(dir)[0] picks up.
            var log = new FileLog(dir);
            log.AppendLog(LogMessageType.Information, ApplicationLog.NormalPriority, "connected", null);
            log.AppendLog(LogMessageType.Error, ApplicationLog.HighPriority, "lost", "socket closed");
            var lines = File.ReadAllLines(Directory.GetFiles(dir)[0]);
            Assert.Equal(2, lines.Length);
            Assert.Contains("connected", lines[0]);
            Assert.Contains("Error", lines[1]);
            // The detail is appended after the message, separated by a tab.
            Assert.EndsWith("lost\tsocket closed", lines[1]);

            // A file named "file" now stands where the log would need a folder. Appending to it
            // must not throw, and the test passes by reaching its end.
            File.WriteAllText(dir + "/file", "");
            new FileLog(dir + "/file").AppendLog(LogMessageType.Error, 0, "x", null);
        }

        [Fact]
        public void CentroidOfPolygonCountsTheClosingEdge()
        {
            double x, y;
            // The square from (1,1) to (3,3) has its centroid at (2,2). The edge from (1,3) back
            // to (1,1) is not listed, so the helper must close the ring itself for the result to
            // come out right.
            GeometryHelper.CentroidOfPolygon(new[] { new PointDbl(1, 1), new PointDbl(3, 1), new PointDbl(3, 3), new PointDbl(1, 3) }, out x, out y);
            // Compared to 9 decimal places, allowing for floating-point rounding.
            Assert.Equal(2, x, 9);
            Assert.Equal(2, y, 9);
        }

        [Fact]
        public void PolygonChecksKeepAxisParallelEdgesAndTheClosingEdge()
        {
            // A bow tie whose top and bottom are horizontal crosses itself; a square does not.
            Assert.False(GeometryHelper.IsPolygonSimple(new double[] { 0, 2, 0, 2 }, new double[] { 0, 0, 2, 2 }));
            // Coordinates come as separate x and y arrays. The bow tie's vertices are (0,0),
            // (2,0), (0,2), (2,2), and its two diagonals cross at (1,1). The square (0,0), (2,0),
            // (2,2), (0,2) has no crossing.
            Assert.True(GeometryHelper.IsPolygonSimple(new double[] { 0, 2, 2, 0 }, new double[] { 0, 0, 2, 2 }));
            var square = new[] { new PointDbl(0, 0), new PointDbl(2, 0), new PointDbl(2, 2), new PointDbl(0, 2) };
            // The segment from (−1,1) to (1,1) crosses only the side x = 0. That side is both
            // vertical and the closing edge from (0,2) back to (0,0), so the check is true only if
            // both kinds of edge are tested.
            Assert.True(GeometryHelper.IsSegmentCrossingPolygon(square, new PointDbl(-1, 1), new PointDbl(1, 1)));
        }
    }
}
