using System;

namespace Tools.VelvoDex.IMP
{
    public class DateTools
    {
        public static float Years(DateTime DateStart, DateTime DateEnd)
        {
            float AmountOfDays = 0;
            float DaysInYear = 0;
            float FarctionYear = 0;

            DateTime DataStartYear, DateEndYear;

            for (int i = DateStart.Year; i <= DateEnd.Year; i++)
            {
                DataStartYear = new DateTime(i, 1, 1);
                DateEndYear = new DateTime(i, 12, 31);

                DaysInYear = (DateEndYear - DataStartYear).Days;

                if (i == DateStart.Year)
                    DataStartYear = DateStart;
                if (i == DateEnd.Year)
                    DateEndYear = DateEnd;

                AmountOfDays += (DateEndYear - DataStartYear).Days / DaysInYear;
            }
            return AmountOfDays;
        }
    }
}
