/*
 * Maps times of day to and from positions on a 24-hour clock dial, at 15 degrees per hour with 0
 * degrees at midnight. Converting an angle to a time rounds down to a quarter hour, while
 * converting a time to an angle rounds to a whole degree. Difference and MidPoint go through these
 * conversions, so their results wrap past midnight.
 */
using System;
using System.Windows;

namespace Torritix.CommandPowerManager.GUI.Utility
{
    public static class Time
    {
        // 12:00 am is considered equal to 12:00 pm, for scheduler compatibility
        public static DateTime TimeFromAngle(double angle, AngleUnits unit = AngleUnits.Degrees)
        {
            //Earlier in veclocity we were dealing with angle in degree, but here in sunset sunrise we are getting the angle in radians, so we explicitly converting it to degree
            if (unit == AngleUnits.Radians)
            {
                angle = (angle * 180) / Math.PI;
            }
            // Only the part past full turns is used, so 370° and 10° give the same time. A
            // negative angle keeps its sign here and gives a negative hour.
            var angleMod = angle % 360;

            var hour = (int)(angleMod / 15);
            // Minutes snap down to 0, 15, 30 or 45. Example: 100° gives hour 6 and a remainder of
            // 10; 10×16/60 = 2.67 truncates to 2, giving 30 minutes, so the result is 06:30.
            var min = ((int)(angleMod % 15 * 16.0 / 60)) * 15;

            var time = DateTime.Today;
            time = time.AddHours(hour);
            return time.AddMinutes(min);
        }

        public static TimeSpan TimeSpanFromAngle(double angle, AngleUnits unit = AngleUnits.Degrees)
        {
            //Earlier in veclocity we were dealing with angle in degree, but here in sunset sunrise we are getting the angle in radians, so we explicitly converting it to degree
            if (unit == AngleUnits.Radians)
            {
                angle = (angle * 180) / Math.PI;
            }
            var angleMod = angle % 360;

            var hour = (int)(angleMod / 15);
            var min = ((int)(angleMod % 15 * 16.0 / 60)) * 15;

            return new TimeSpan(hour, min, 0);
        }

        public static double AngleFromTime(DateTime time, AngleUnits unit = AngleUnits.Degrees)
        {
            // Each degree is 4 minutes, and seconds are ignored. Example: 06:30 gives 90 +
            // Math.Round(7.5) = 98, since Math.Round rounds halves to even.
            var angle = time.Hour * 15 + Math.Round(time.Minute / 4.0);
            if (unit == AngleUnits.Radians)
            {
                angle = (angle * Math.PI) / 180;
            }
            return angle;
        }

        public static double AngleFromTimeSpan(TimeSpan time, AngleUnits unit = AngleUnits.Degrees)
        {
            var angle = time.Hours * 15 + Math.Round(time.Minutes / 4.0);
            if (unit == AngleUnits.Radians)
            {
                angle = (angle * Math.PI) / 180;
            }
            return angle;
        }

        public static readonly int Equal = 0;
        public static readonly int GreaterThan = 1;
        public static readonly int LessThan = -1;

        public static TimeSpan Difference(DateTime time1, DateTime time2)
        {
            var theta1 = AngleFromTime(time1, AngleUnits.Radians);
            var theta2 = AngleFromTime(time2, AngleUnits.Radians);

            // Sine and cosine put 0° straight up on the dial. The signed angle runs from time2 to
            // time1 and is positive when time1 comes earlier, so after wrapping it is the forward
            // span from time1 to time2. Example: 22:00 to 02:00 gives about 60°, the 4-hour span.
            var vector = new Vector(Math.Sin(theta1), Math.Cos(theta1));
            var angle = Vector.AngleBetween(new Vector(Math.Sin(theta2), Math.Cos(theta2)), vector);

            if (angle < 0)
                angle = angle + 360;

            // The whole-degree angles and the trig round-off can leave the span just short of a
            // quarter hour, so it is snapped to the nearest quarter hour (3.75°) before truncating.
            var newTime = TimeFromAngle(Math.Round(angle / 3.75) * 3.75);

            return new TimeSpan(newTime.Hour, newTime.Minute, 0);
        }

        public static DateTime MidPoint(DateTime time1, DateTime time2)
        {
            // Half the forward span is stepped back from time2, so the result keeps time2's date.
            // Example: a 4-hour span is 60°; half is 30°, or 2 hours, so counting back from 02:00
            // gives 00:00.
            var diffAngle = AngleFromTimeSpan(Difference(time1, time2)) / 2;
            var midPoint = TimeSpanFromAngle(diffAngle);
            return time2.Subtract(midPoint);
        }
    }
}
