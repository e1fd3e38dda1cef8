/*
 * Checks the shared helpers on small fixed inputs: time conversion through frames at a sampling
 * rate, the message manager's events, parsing of channel labels, the generic arithmetic reached by
 * reflection, value equality of collections and time intervals, and a color gradient that survives
 * binary serialization. Only the message test touches shared state, the singleton manager, and it
 * unsubscribes in a finally block so that a failed step cannot leave its handler attached.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using CybeNix.Common;
using CybeNix.Diagnostic;
using Xunit;

namespace CybeNix.Tests
{
    public class CommonTests
    {
        [Fact]
        public void Converters_TimeUnitsGoThroughFramesAtTheSamplingRate()
        {
            // 2 s at 10000 frames per second is 20000 frames, and 1.5 ms at the same rate is 1.5 *
            // 10000 / 1000 = 15 frames. The last argument of each Assert.Equal is the number of
            // decimal places compared.
            Assert.Equal(20000d, Common.Utilities.Converters.SecToFrames(2, 10000), 6);
            Assert.Equal(15d, Common.Utilities.Converters.MsToFrames(1.5, 10000), 6);
            // 30 s is 210000 frames at 7000 Hz, which is 210000 / 7000 / 60 = 0.5 minutes. 5000
            // frames at 20000 Hz are 0.25 s, or 250 ms.
            Assert.Equal(0.5d, Common.Utilities.Converters.ConvertTimeValue(30, TimeUnitMeasures.Seconds, TimeUnitMeasures.Minutes, 7000), 9);
            Assert.Equal(250d, Common.Utilities.Converters.ConvertTimeValue(5000, TimeUnitMeasures.Frames, TimeUnitMeasures.Milliseconds, 20000), 9);
        }

        [Fact]
        public void AppMessagesManager_RaisesEventsAndExceptionsToSubscribers()
        {
            var received = new List<AppMessage>();
            EventHandler<AppMessagesManager.MessageGeneratedEventArgs> handler = (s, e) => received.Add(e.AppMessage);
            // Instance is one manager for the whole process, so the handler must be removed again
            // once the two messages are raised.
            AppMessagesManager.Instance.MessageGenerated += handler;
            try
            {
                Logger.Log(LoggingEventType.Warning, "low voltage", "AcqBoard");
                AppMessagesManager.Instance.AddException(new InvalidOperationException("boom"));
            }
            finally
            {
                AppMessagesManager.Instance.MessageGenerated -= handler;
            }
            // A logged warning arrives as Warning with its text, and an added exception arrives as
            // Error with the exception's message as its description, in the order they were
            // raised.
            Assert.Equal(new[] { LoggingEventType.Warning, LoggingEventType.Error }, received.Select(m => m.loggingEventType).ToArray());
            Assert.Equal(new[] { "low voltage", "boom" }, received.Select(m => m.description).ToArray());
            // The levels compare by numeric value, with Debug below Information and Information
            // below Warning.
            Assert.True(LoggingEventType.Warning > LoggingEventType.Information && LoggingEventType.Debug < LoggingEventType.Information);
        }

        [Fact]
        public void ChCoord_FromString_ReadsRowAndColumnOfAnyLength()
        {
            // After "Ch " comes the row, an underscore and the column, each with any number of
            // digits, so "Ch 01_05" parses to the same coordinate as (1, 5).
            Assert.Equal(new ChCoord(1, 12), ChCoord.FromString("Ch 1_12"));
            Assert.Equal(new ChCoord(12, 5), ChCoord.FromString("Ch 12_5"));
            Assert.Equal(new ChCoord(1, 5), ChCoord.FromString("Ch 01_05"));
        }

        [Fact]
        public void GenericMath_OnNarrowTypes_GivesTheirType()
        {
            // The progress arithmetic's extensions, internal to CybeNixCommon.
            Type math = typeof(ChCoord).Assembly.GetType("GenericMathExtensions");
            // The type is looked up by its bare name with no namespace, and the method is closed
            // over the given type and invoked as static. The boxed result keeps that type, so
            // (byte)7 matches only a byte, not an int 7.
            Func<string, Type, object[], object> call = (name, type, args) => math.GetMethod(name).MakeGenericMethod(type).Invoke(null, args);
            Assert.Equal((byte)7, call("Add", typeof(byte), new object[] { (byte)3, (byte)4 }));
            Assert.Equal((short)-6, call("Multiply", typeof(short), new object[] { (short)3, (short)-2 }));
            Assert.Equal(0.75, call("Divide", typeof(double), new object[] { 1.5, 2.0 }));
        }

        [Fact]
        public void Collections_AreEqualByTheirElementsInOrder()
        {
            // new string builds two separate instances with the same text, so the first check
            // passes only if elements are compared by value. The second check shows that order
            // matters.
            string a = new string('a', 2), b = new string('a', 2);
            Assert.True(Common.Utilities.ManageLists.AreCollectionsEqual(new[] { a, "b" }, new[] { b, "b" }));
            Assert.False(Common.Utilities.ManageLists.AreCollectionsEqual(new[] { a, "b" }, new[] { "b", b }));
            Assert.True(Common.Utilities.ManageLists.AreCollectionsEqual(new[] { 1, 2 }, new[] { 1, 2 }));
        }

        [Fact]
        public void TimeIntervals_AreEqualByBoundsAndSortByBegin()
        {
            // After Sort, both intervals begin at 0, and (0, 5) must come first because element 0
            // is expected to have a Duration of 5.
            var intervals = new List<TimeInterval> { new TimeInterval(50, 60), new TimeInterval(0, 10), new TimeInterval(0, 5) };
            intervals.Sort();
            Assert.Equal(new[] { 0L, 0L, 50L }, intervals.Select(i => i.Begin));
            Assert.Equal(5L, intervals[0].Duration);
            // Contains and Except match separately built intervals that have the same bounds, so
            // Except leaves only (0, 5).
            Assert.Contains(new TimeInterval(50, 60), intervals);
            Assert.Equal(new[] { new TimeInterval(0, 5) }, intervals.Except(new[] { new TimeInterval(0, 10), new TimeInterval(50, 60) }));
        }

        [Fact]
        public void ColorGradient_ReadBackFromAFileStillMatchesItsScale()
        {
            var formatter = new BinaryFormatter();
            var stream = new MemoryStream();
            // The gradient is written to memory and read back with BinaryFormatter, and it must
            // still equal the static BlueWhiteRed through == and map back to its scale.
            formatter.Serialize(stream, ColorGradient.FromColorScale(ColorScales.BlueWhiteRed));
            stream.Position = 0;
            var loaded = (ColorGradient)formatter.Deserialize(stream);
            Assert.True(loaded == ColorGradient.BlueWhiteRed);
            Assert.Equal(ColorScales.BlueWhiteRed, loaded.ToColorScale());
            // Blue to Red with an extra Green in between matches no named scale, so it maps to
            // Custom.
            var custom = new ColorGradient(Color.Blue, Color.Red, new List<Color> { Color.Green });
            Assert.Equal(ColorScales.Custom, custom.ToColorScale());
        }
    }
}
