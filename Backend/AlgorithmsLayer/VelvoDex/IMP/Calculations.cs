using System;
using System.Collections.Generic;
using System.Collections;
using Tools.VelvoDex.IMP;
using DataLayer.VelvoDex.IMP;

namespace AlgorithmsLayer.VelvoDex.IMP
{
    /// <summary>
    /// Klasa definiująca funkcje pomocnicze i atrybuty obliczeń
    /// </summary>
    public class Calculations
    {
        /// <summary>
        /// LEx8h w poprzednim badaniu
        /// </summary>
        public LEx8h LEx8hPrevious;
        /// <summary>
        /// LEx8h standardowe w poprzednim badaniu
        /// </summary>
        public LEx8h LEx8hPreviousStandard;
        /// <summary>
        /// LEx8h w bieżącym badaniu
        /// </summary>
        public LEx8h LEx8h;
        /// <summary>
        /// LEx8h standardowe w bieżącym badaniu
        /// </summary>
        public LEx8h LEx8hStandard;
        /// <summary>
        /// Kolekcja wyliczonych grup pomiarów
        /// </summary>
        public Dictionary<float, Centyl> CentylsCollection = new Dictionary<float, Centyl>();
        /// <summary>
        /// Kolekcja obliczonych ryzyk wylecznia słuchu w bieżącym badaniu
        /// </summary>
        public Dictionary<float, Risk> RiskCollection = new Dictionary<float, Risk>();
        /// <summary>
        /// Kolekcja obliczonych ryzyk wylecznia słuchu dla ekspozycji standardowej
        /// </summary>
        public Dictionary<float, Risk> RiskStandardCollection = new Dictionary<float, Risk>();
        /// <summary>
        /// Kolekcja obliczonych prawdopodobieństw wylecznia słuchu w bieżącym badaniu
        /// </summary>
        public Dictionary<float, Risk> ProbabilityCollection = new Dictionary<float, Risk>();
        /// <summary>
        /// Kolekcja obliczonych prawdopodobieństw wylecznia słuchu dla ekspozycji standardowej
        /// </summary>
        public Dictionary<float, Risk> ProbabilityStandardCollection = new Dictionary<float, Risk>();

        public Calculations()
        {

        }

        /// <summary>
        /// Builds four exposures. The current ones span DateBegin..DateFinish and the previous ones
        /// span DatePrevious..DateFinish. Each span comes in a measured form (false) and a standard
        /// form (true). It then builds one Centyl per entry of CentylsList and one probability and
        /// risk per frequency.
        /// </summary>
        public Calculations(ArrayList CentylsList, ArrayList kHzList, int IdEmployees, DateTime DateBegin, 
        DateTime DateFinish, DateTime DatePrevious, Sex Sex, float Age, float WorkTime, bool IsChemical, bool IsSmoking, bool IsUpperPressure)
        {
            LEx8h = new LEx8h(IdEmployees, DateBegin, DateFinish, false);
            LEx8hStandard = new LEx8h(IdEmployees, DateBegin, DateFinish, true);
            LEx8hPrevious = new LEx8h(IdEmployees, DatePrevious, DateFinish, false);
            LEx8hPreviousStandard = new LEx8h(IdEmployees, DatePrevious, DateFinish, true);

            //Obliczanie NIPTS oraz PTS - wstepny blok dla wszystkich CentylIndic (11), i wszystkich n
            Centyl c;
            // Unboxing in the loops requires CentylsList to hold float values and kHzList to hold
            // int values. Any other boxed type throws InvalidCastException.
            foreach (float f in CentylsList)
            {
                c = new Centyl(f, kHzList);
                // The exposures are assigned before the Create calls, so they are already set when
                // HTLA, NIPTS and PTS are built in that order.
                c.LEx8h = LEx8h;
                c.LEx8hStandard = LEx8hStandard;
                c.CreateHTLA(Sex, Age);
                c.CreateNIPTS(WorkTime);
                c.CreatePTS(IsChemical, IsSmoking, IsUpperPressure);
                // A duplicate centile in CentylsList makes Add throw ArgumentException.
                CentylsCollection.Add(f, c);
            }

            Risk Probability;
            Risk ProbabilityStandard;
            Risk Risk;
            Risk RiskStandard;

            //Obliczanie prawdopodobieństw i ryzyk
            foreach (int i in kHzList)
            {
                // These lookups need exactly 0.9f, 0.5f and 0.1f in CentylsList, otherwise they
                // throw KeyNotFoundException. Other centiles are computed but not read here.
                var Ca90 = CentylsCollection[0.9f];
                var Ca50 = CentylsCollection[0.5f];
                var Ca10 = CentylsCollection[0.1f];

                // The same 35 is passed as Tf to every Risk, so the PTS-based and HTLA-based
                // results share one threshold and can be subtracted.
                Probability = new Risk(Ca90.PTSCollection[i].PTSValue, Ca50.PTSCollection[i].PTSValue, Ca10.PTSCollection[i].PTSValue, 35);
                // A repeated frequency in kHzList makes Add throw ArgumentException.
                ProbabilityCollection.Add(i, Probability);

                ProbabilityStandard = new Risk(Ca90.PTSStandardCollection[i].PTSValue, Ca50.PTSStandardCollection[i].PTSValue, Ca10.PTSStandardCollection[i].PTSValue, 35);
                ProbabilityStandardCollection.Add(i, ProbabilityStandard);


                Risk = new Risk(Ca90.HTLACollection[i].HTLAValue, Ca50.HTLACollection[i].HTLAValue, Ca10.HTLACollection[i].HTLAValue, 35);
                // Risk is the PTS-based percentage minus the HTLA-based one, e.g. 40 - 15 = 25. It
                // is an int and goes negative when the HTLA value is the higher one.
                Risk.RiskValue = Probability.RiskValue - Risk.RiskValue;
                RiskCollection.Add(i, Risk);

                RiskStandard = new Risk(Ca90.HTLAStandardCollection[i].HTLAValue, Ca50.HTLAStandardCollection[i].HTLAValue, Ca10.HTLAStandardCollection[i].HTLAValue, 35);
                RiskStandard.RiskValue = ProbabilityStandard.RiskValue - RiskStandard.RiskValue;
                RiskStandardCollection.Add(i, RiskStandard);
            }

        }



    }
}
