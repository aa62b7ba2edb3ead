/*
 * The dial arithmetic of Utility/Time.cs that both schedule dialogs rest on: 15 degrees per hour
 * with midnight at 0, angles snapping down to quarter hours, and spans that wrap past midnight.
 */
using System;
using Torritix.CommandPowerManager.GUI.Utility;
using Xunit;

namespace Torritix.CommandPowerManager.GUI.Tests
{
    public class TimeTests
    {
        [Fact]
        public void AnglesAndTimesMapOnTheDial()
        {
            DateTime today = DateTime.Today;
            // 100 degrees is 6:40, snapped down to 6:30; 359 degrees is 23:56, snapped to 23:45.
            Assert.Equal(today.AddHours(6).AddMinutes(30), Time.TimeFromAngle(100));
            Assert.Equal(today.AddHours(23).AddMinutes(45), Time.TimeFromAngle(359));
            Assert.Equal(today.AddHours(1), Time.TimeFromAngle(375));
            Assert.Equal(today.AddHours(6), Time.TimeFromAngle(Math.PI / 2, AngleUnits.Radians));

            Assert.Equal(98, Time.AngleFromTime(today.AddHours(6).AddMinutes(30)));
            Assert.Equal(180, Time.AngleFromTime(today.AddHours(12)));
            Assert.Equal(today.AddHours(18).AddMinutes(15), Time.TimeFromAngle(Time.AngleFromTime(today.AddHours(18).AddMinutes(15))));
        }

        [Fact]
        public void DifferenceAndMidPointWrapPastMidnight()
        {
            DateTime ten = DateTime.Today.AddHours(22);
            DateTime two = DateTime.Today.AddHours(2);

            // Spans stay under 12 hours: Mono's Vector.AngleBetween is unsigned, WPF's is signed.
            Assert.Equal(TimeSpan.FromHours(4), Time.Difference(ten, two));
            Assert.Equal(TimeSpan.FromHours(3), Time.Difference(DateTime.Today.AddHours(8), DateTime.Today.AddHours(11)));
            // Whole quarter hours apart, though round-off leaves the angle just short of 15°.
            Assert.Equal(TimeSpan.FromHours(1), Time.Difference(DateTime.Today, DateTime.Today.AddHours(1)));
            Assert.Equal(DateTime.Today, Time.MidPoint(ten, two));
            Assert.Equal(DateTime.Today.AddHours(2), Time.MidPoint(DateTime.Today.AddHours(23), DateTime.Today.AddHours(5)));
        }
    }
}
