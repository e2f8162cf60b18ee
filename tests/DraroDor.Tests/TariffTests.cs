/*
 * Drives the Taximeter through whole rides without its real timer. Each test builds a meter from a
 * tariff string and feeds it positions and a fixed 36 km/h speed through static hooks. It then
 * calls the meter's private tick method once per simulated second and checks the fares in
 * ViewData. Tick moves the shared position north before each tick, so the step given sets the
 * distance a tick adds. Orders with an id write a backup file, which Backup clears before a test
 * and the test deletes after. The last tests check tariff text parsing and writing, and time
 * ranges.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using Mitevo.Drabetro.Tariffs2;
using Mitevo.Drabetro.Tariffs2.Parameters;
using Mitevo.Drabetro.Tariffs2.Taximeter;
using SyteZa.DORLELIO.Common;
using Xunit;

namespace DraroDor.Tests
{
    public class TariffTests
    {
        // Km per degree of latitude on GeoTools' sphere: one tick of 0.01 km is 36 km/h.
        const double KmPerDegree = 6371 * Math.PI / 180;
        /// <summary>
        /// Minimal fare 100 covering 5 minutes and 2 km, then 20 per km and 5 per minute, waiting
        /// at 3 per minute after 2 free minutes, and the total rounded to 10; the first test's
        /// figures bear out this reading.
        /// </summary>
        const string T = "MinimalCost|100|None|5;2|Minutes;TravelDistance/MainCost|20|Km/MainCost|5|Min/Waiting|3|Min|2|Minutes/RoundCost|10|None";
        /// <summary>
        /// Looked up by name, so renaming the private method leaves this null and makes every Tick
        /// fail.
        /// </summary>
        static readonly MethodInfo TimerTick = typeof(Taximeter).GetMethod("TimerTick", BindingFlags.NonPublic | BindingFlags.Instance);
        /// <summary>
        /// Read by the GetPosition hook; xUnit makes a new instance per test, so every test starts
        /// at this point.
        /// </summary>
        LatLong pos = new LatLong(55.75, 37.62);

        // The meter as PresenterTaximetr.OnTaximeterTariffReceived builds it (no order: Modeling), with its
        // 1 s timer stopped so that the test drives the ticks.
        Taximeter Meter(string tariff, int orderId = -1, bool rent = false)
        {
            // The hooks are static, so each Meter call points them at the current test's position.
            Taximeter.GetPosition = () => pos;
            Taximeter.GetSpeed = () => 36;
            var meter = new Taximeter(RawTariffParameter.GetTariffParameters(tariff), orderId == -1 ? WorkMode.Modeling : WorkMode.Normal, orderId, rent, -1);
            ((Timer)typeof(Taximeter).GetField("m_timer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(meter)).Dispose();
            return meter;
        }

        void Tick(Taximeter meter, int ticks, double km = 0.01)
        {
            for (int i = 0; i < ticks; i++)
            {
                // A step of 0 keeps the car standing, which the waiting tests use.
                pos = new LatLong(pos.Latitude + km / KmPerDegree, pos.Longitude);
                // Null fills the callback's single state argument.
                TimerTick.Invoke(meter, new object[] { null });
            }
        }

        static string Backup(int orderId)
        {
            // Deleting a file left from an earlier run keeps the meter from restoring an old ride.
            var file = Path.Combine(Path.GetDirectoryName(typeof(Taximeter).Assembly.Location), "Data", "Taximeter", orderId + ".tmr");
            if (File.Exists(file)) File.Delete(file);
            return file;
        }

        [Fact]
        public void TravelFareCountsWaitingMinimalFareKmAndMinutesThenRounds()
        {
            var meter = Meter(T);
            meter.WaitingForCustomer();
            Tick(meter, 300, 0);
            Assert.Equal(9.05, (double)meter.ViewData.TotalCost, 2);
            Assert.Equal(5, (double)meter.ViewData.MinutesWaiting, 2);
            meter.CustomerOnBoard();
            // Boarding adds the minimal fare of 100 at once.
            Assert.Equal(109.05, (double)meter.ViewData.TotalCost, 2);
            Tick(meter, 600);
            // 6 km and 10 minutes exceed the included 2 km and 5 minutes by 4 km and 5 minutes: 80
            // + 25 added to 109.05.
            Assert.Equal(214.05, (double)meter.ViewData.TotalCost, 2);
            Assert.Equal(6, (double)meter.ViewData.TotalDistanceTraveled, 2);
            Assert.Equal(10, (double)meter.ViewData.MinutesInWay, 2);
            meter.StopTaximeter();
            // Stopping rounds 214.05 to the step of 10.
            Assert.Equal(210m, meter.ViewData.TotalCost);

            meter = Meter(T + "/RateAllowance|1.5|Rate");
            meter.WaitingForCustomer();
            Tick(meter, 300, 0);
            meter.CustomerOnBoard();
            // The allowance multiplies the running total: 109.05 × 1.5.
            Assert.Equal(163.575, (double)meter.ViewData.TotalCost, 3);
            Tick(meter, 600);
            meter.StopTaximeter();
            // 214.05 × 1.5 = 321.075, rounded to 320.
            Assert.Equal(320m, meter.ViewData.TotalCost);
        }

        [Fact]
        public void KmAndMinutesAreChargedWithoutMinimalFareAndDistanceRangesSplitTheRide()
        {
            var meter = Meter("MainCost|20|Km/MainCost|5|Min");
            meter.CustomerOnBoard();
            Tick(meter, 600);
            // The first tick of a fresh meter adds no distance, so 5.99 km at 20 plus 10 minutes
            // at 5 give 169.80.
            Assert.Equal(169.80, (double)meter.ViewData.TotalCost, 2);

            meter = Meter("MainCost|50|OneTimeCost/MainCost|20|Km|0-3|DistanceRange/MainCost|10|Km|3-1000|DistanceRange");
            meter.CustomerOnBoard();
            Tick(meter, 600, 0.011);
            // 50 once, then 273 ticks (3.003 km) at 20 and 326 ticks (3.586 km) at 10.
            Assert.Equal(145.92, (double)meter.ViewData.TotalCost, 2);
        }

        [Fact]
        public void RentChargesAnHourBlockPastTheIncludedHours()
        {
            var meter = Meter("MinimalCostRent|500|None|2|Hours/MainCost|300|Hour/RoundCost|15|Hour", rent: true);
            meter.CustomerOnBoard();
            Tick(meter, 180 * 60, 0);
            // 180 minutes leave one hour past the two included: 500 + 300.
            Assert.Equal(800m, meter.ViewData.TotalCost);
            Tick(meter, 20 * 60, 0);
            // At 200 minutes the second extra hour is 20 minutes old, past the 15 of the rounding
            // line, so another 300 is charged.
            Assert.Equal(1100m, meter.ViewData.TotalCost);

            // Without a rounding line the block is charged after 30 minutes.
            meter = Meter("MinimalCostRent|500|None|2|Hours/MainCost|300|Hour", rent: true);
            meter.CustomerOnBoard();
            Tick(meter, 149 * 60, 0);
            // 149 minutes are 29 past the included hours, not yet a block.
            Assert.Equal(500m, meter.ViewData.TotalCost);
            Tick(meter, 2 * 60, 0);
            Assert.Equal(800m, meter.ViewData.TotalCost);
        }

        [Fact]
        public void DrivingToThePickupIsChargedAtItsOwnRate()
        {
            var backup = Backup(42);
            // The False ClientInCar line prices the drive before boarding; an order id puts the
            // meter in Normal mode, which writes the backup cleared above.
            var meter = Meter("MainCost|10|Km|False|ClientInCar/MainCost|20|Km", 42);
            Tick(meter, 100);
            // 99 steps of 0.01 km at 10.
            Assert.Equal(9.90, (double)meter.ViewData.TotalCost, 2);
            meter.CustomerOnBoard();
            Tick(meter, 100);
            // A further 1 km at 20.
            Assert.Equal(29.90, (double)meter.ViewData.TotalCost, 2);
            File.Delete(backup);
        }

        [Fact]
        public void ATariffWithoutGeoPointsAsksForNoTransferPointAfterOneWithAnInPoint()
        {
            bool asked = false;
            // The static hook records whether the meter asked for a transfer point.
            GeoPointHelper.SelectTransferGeoPoint = () => { asked = true; return null; };
            Meter("MainCost|30|Km|1-In|GeoPoint").CustomerOnBoard();
            Assert.True(asked);
            asked = false;
            // This meter has no GeoPoint lines and must not ask, although the hook is still set
            // from the first one.
            Meter(T).CustomerOnBoard();
            Assert.False(asked);
        }

        [Fact]
        public void BackupIsRestoredAfterARestart()
        {
            var backup = Backup(9042);
            var meter = Meter("MainCost|20|Km", 9042);
            meter.CustomerOnBoard();
            Tick(meter, 101);
            // 101 ticks cover 1 km, charged at 20 and written to the backup.
            Assert.True(File.Exists(backup));

            meter = Meter("MainCost|20|Km", 9042);
            // A new meter for the same order reads the backup and starts from 20.
            Assert.Equal(20.00, (double)meter.ViewData.TotalCost, 2);
            Tick(meter, 100);
            // Here all 100 ticks add distance, 1 km more at 20.
            Assert.Equal(40.00, (double)meter.ViewData.TotalCost, 2);
            File.Delete(backup);
        }

        [Fact]
        public void GeozoneRateAppliesInsideTheDistrict()
        {
            // District 5 reaches 4.505 km north of the start.
            double north = 55.75 + 4.505 / KmPerDegree;
            // The district store is static and keeps this district for later meters.
            DistrictHelper.UpdateDistricts(new Dictionary<int, District>
            {
                { 5, new District { Id = 5, Name = "Центр", PointsList = new List<LatLong> { new LatLong(55.74, 37.61), new LatLong(north, 37.61), new LatLong(north, 37.63), new LatLong(55.74, 37.63) } } }
            });
            var meter = Meter("MainCost|20|Km/MainCost|30|Km|5-In|Geozone");
            meter.CustomerOnBoard();
            Tick(meter, 450);
            // 4.49 km inside the district at 30.
            Assert.Equal(134.70, (double)meter.ViewData.TotalCost, 2);
            Tick(meter, 150);
            // The remaining 1.49 km cross the northern edge and add 30 in all.
            Assert.Equal(164.70, (double)meter.ViewData.TotalCost, 2);
        }

        [Fact]
        public void TariffTextIsParsedAndWrittenBack()
        {
            const string text = "MinimalCost|100,00|None|5;2|Minutes;TravelDistance/MainCost|20,50|Km||/Waiting|3,00|Min|2|Minutes/RoundCost|10,00|None||"
                + "/RateAllowance|1,50|Rate|12-Out|Geozone/MainCost|7,00|Hour||/MainCost|50,00|OneTimeCost||";
            // The parser takes the dot given here as well as the commas of the other values; the
            // writer emits every amount with two decimals and a comma, so the result matches text.
            var parameters = RawTariffParameter.GetTariffParameters(text.Replace("20,50", "20.5"));
            // A per-km MainCost is read as a distance service.
            Assert.Equal(ServiceType.TravelDistance, parameters[1].ServiceType);
            Assert.Equal(ServiceType.RateAllowance, parameters[4].ServiceType);
            Assert.Equal(text, RawTariffParameter.GetStringRecordTariff(parameters));

            // A record with conditions but no names is read without them.
            var single = Assert.Single(RawTariffParameter.GetTariffParameters("MainCost|20|Km|5"));
            Assert.Equal(ServiceType.TravelDistance, single.ServiceType);
            Assert.Empty(single.DictionaryParameters);
        }

        [Fact]
        public void TimeRangeWrapsPastMidnightAndEqualBoundsTakeTheWholeDay()
        {
            // Each range is parsed from a one-record tariff and tested at a whole hour of today.
            Func<string, int, bool> inRange = (range, hour) => TimeRangeParameter.Parse(
                RawTariffParameter.GetTariffParameters("MainCost|20|Km|" + range + "|TimeRange")[0]).IsInRange(DateTime.Today.AddHours(hour));
            Assert.True(inRange("22:00-06:00", 23));
            Assert.True(inRange("22:00-06:00", 3));
            // The end hour is excluded.
            Assert.False(inRange("22:00-06:00", 6));
            // Equal start and end cover the whole day.
            Assert.True(inRange("00:00-00:00", 0));
            Assert.True(inRange("00:00-00:00", 12));
        }
    }
}
