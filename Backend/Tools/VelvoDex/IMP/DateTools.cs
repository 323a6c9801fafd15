/*
 * Sums, for each calendar year touched, the days covered divided by that year's Jan 1 to Dec 31
 * span, giving fractional years.
 */
using System;

namespace Tools.VelvoDex.IMP
{
    public class DateTools
    {
        public static float Years(DateTime DateStart, DateTime DateEnd)
        {
            float AmountOfYears = 0;
            float DaysInYear = 0;

            DateTime DateStartYear, DateEndYear;

            // An end year before the start year returns 0.
            for (int i = DateStart.Year; i <= DateEnd.Year; i++)
            {
                DateStartYear = new DateTime(i, 1, 1);
                DateEndYear = new DateTime(i, 12, 31);

                // Yields 364, or 365 in leap years; 2021-01-01 to 2021-12-31 gives 364/364 = 1.
                DaysInYear = (DateEndYear - DateStartYear).Days;

                if (i == DateStart.Year)
                    DateStartYear = DateStart;
                if (i == DateEnd.Year)
                    DateEndYear = DateEnd;

                AmountOfYears += (DateEndYear - DateStartYear).Days / DaysInYear;
            }
            return AmountOfYears;
        }
    }
}
