/*
 * Builds an employee's combined noise exposure over a date window by energy-averaging the LEx8h of
 * every noise parameter across the employee's workplaces and their dated checks. Each level is
 * weighted by the years it overlaps the window. T ends as the total of those years, and LEx8hValue
 * ends as the average level, or 0 when no years count. With IsStandard false, each level is first
 * adjusted for hearing protection and impulse; with true, the stored level is used as is.
 * DateTime.MinValue marks an open date throughout.
 */
using System;
using Tools.VelvoDex.IMP;
using DataLayer.VelvoDex.IMP;

namespace AlgorithmsLayer.VelvoDex.IMP
{
    /// <summary>
    /// Klasa definiująca atrybuty Ekspozycja na hałas oraz Stopień narażenia
    /// </summary>
    public class LEx8h
    {
        /// <summary>
        /// Ekspozycja na hałas
        /// </summary>
        public float LEx8hValue = 0;
        /// <summary>
        /// Stosunek stopnia narażenia na hałsa (w godzinach) do czasu całego zatrudnienia, suma czasu pracy w hałasie podczas stażu (w latach) podzielona przez czas całego stażu (w latach)
        /// </summary>
        public float T = 0;

        public LEx8h()
        {

        }

        public LEx8h(int IdEmployees, DateTime DateBegin, DateTime DateFinish, bool IsStandard)
        {
            float tb1h = 0;
            var EWP = EmployeesWorkPlaces.GetEmployeesWorkPlaces(IdEmployees, DateBegin, DateFinish);
            DateTime DateFrom;
            DateTime DateTo;
            float diff;

            foreach (var employeesWorkPlace in EWP)
                foreach (var workPlacesDate in employeesWorkPlace.WorkPlaces.WorkPlacesDates)
                    foreach (var workPlacesParam in workPlacesDate.WorkPlacesParams)
                        if (workPlacesParam.Factors.Keys == "FIZYCZNY-HAŁAS")
                        {
                            // The period starts at the later of the check start and the work
                            // start.
                            if (DateTime.Compare(workPlacesDate.CheckDateFrom, employeesWorkPlace.WorkDateFrom) < 0)
                                DateFrom = employeesWorkPlace.WorkDateFrom;
                            else
                                DateFrom = workPlacesDate.CheckDateFrom;

                            // This branch applies if the check runs past the job or either end is
                            // open. If both ends are set, the period ends at the work end; if both
                            // are open, it ends now; otherwise it ends at whichever end is set.
                            if (DateTime.Compare(workPlacesDate.CheckDateTo, employeesWorkPlace.WorkDateTo) > 0 || workPlacesDate.CheckDateTo == DateTime.MinValue || employeesWorkPlace.WorkDateTo == DateTime.MinValue)
                            {
                                if (employeesWorkPlace.WorkDateTo != DateTime.MinValue && workPlacesDate.CheckDateTo != DateTime.MinValue)
                                    DateTo = employeesWorkPlace.WorkDateTo;
                                else if (employeesWorkPlace.WorkDateTo == DateTime.MinValue && workPlacesDate.CheckDateTo == DateTime.MinValue)
                                    DateTo = DateTime.Now;
                                else if (employeesWorkPlace.WorkDateTo == DateTime.MinValue)
                                    DateTo = workPlacesDate.CheckDateTo;
                                else
                                    DateTo = employeesWorkPlace.WorkDateTo;
                            }
                            else
                                DateTo = workPlacesDate.CheckDateTo;

                            // The period is clipped to the window, and an open DateBegin or
                            // DateFinish leaves that side unbounded.
                            if (DateTime.Compare(DateFrom, DateBegin) < 0 && DateBegin != DateTime.MinValue)
                                DateFrom = DateBegin;

                            if (DateTime.Compare(DateTo, DateFinish) > 0 && DateFinish != DateTime.MinValue)
                                DateTo = DateFinish;

                            // A period that ends before it starts counts as zero years and adds
                            // nothing to either sum.
                            diff = Math.Max(0, DateTools.Years(DateFrom, DateTo));
                            LEx8hValue = workPlacesParam.LEx8h;

                            // Mixes 8 hours energetically: ProtectTime hours are attenuated by PNR
                            // and the remaining hours are not, and both are raised by Impulse. For
                            // example, ProtectTime 0 gives LEx8h + Impulse, and ProtectTime 8
                            // gives LEx8h + Impulse - PNR.
                            if (!IsStandard) //LEx8h przedstawić w postaci zobiektywizowanej
                                LEx8hValue = (float)(10 * Math.Log10(0.125 * ((8 - (workPlacesParam.UseProtect ? workPlacesParam.ProtectTime : 0)) * Math.Pow(10.0, 0.1 * (LEx8hValue + workPlacesParam.Impulse)) + (workPlacesParam.UseProtect ? workPlacesParam.ProtectTime : 0) * Math.Pow(10.0, 0.1 * (LEx8hValue + workPlacesParam.Impulse - workPlacesParam.PNR)))));

                            tb1h += (float)(diff * Math.Pow(10.0, 0.1 * LEx8hValue));
                            T += diff;
                        }

            // For example, one year at 80 dB and one year at 90 dB give 10*log10((1e8 + 1e9)/2),
            // about 87.4 dB.
            if (T > 0)
                LEx8hValue = (float)(10 * Math.Log10(1 / T * tb1h));
            else
                LEx8hValue = 0;

        }
    }
}
