using System;

using DataLayer.VelvoDex.IMP;
using Tools.VelvoDex.IMP;

namespace AlgorithmsLayer.VelvoDex.IMP
{
    /// <summary>
    /// Klasa definiująca funkcje pomocnicze oraz atrybut Trwałego Przesunięcia Progu Słyszalności
    /// </summary>
    public class NIPTS
    {
        /// <summary>
        /// Trwałe przesunięcie Progu Słyszalności
        /// </summary>
        public float NIPTSValue;
        public int kHz;

        public NIPTS()
        {

        }

        /// <summary>
        /// With zero work time the shift is 0 whatever the exposure.
        /// </summary>
        public NIPTS(float LEx8h, float WorkTime, FactorskHz FactorskHz, float Centyl)
        {
            float NIPTSUpper = 0;
            float NIPTSLower = 0;
            float NIPTSMS = 0;

            if (WorkTime == 0)
                NIPTSValue = 0;
            else
            {
                // Raising the level to L0 makes (LEx8h - L0)^2 zero. Without it, levels below L0
                // would square to a positive value and give a false shift.
                if (LEx8h < FactorskHz.L0) //brak NIPTS jesli ekspozycja jest mniejsza od granicy jego pierwszego wystapienia
                    LEx8h = FactorskHz.L0;

                if (WorkTime >= 10) //obliczenie 'y' w zalezności od dlugosci pracy
                    NIPTSMS = (float)((FactorskHz.u + FactorskHz.v * Math.Log10(WorkTime / 1)) * Math.Pow(LEx8h - FactorskHz.L0, 2));
                else
                {
                    // Below 10 years the 10-year median is scaled by log10(t+1)/log10(11). The
                    // factor is 1 at t = 10 and about 0.289 at t = 1.
                    NIPTSMS = (float)((FactorskHz.u + FactorskHz.v * Math.Log10(10)) * Math.Pow(LEx8h - FactorskHz.L0, 2));
                    NIPTSMS = (float)(Math.Log10(WorkTime + 1) / Math.Log10(11) * NIPTSMS);
                }

                //ponizej 10 lat rozrzut jak dla 10 lat, skalowany tak jak mediana
                if (Centyl > 0.5) //Zakładamy, ze mogą być wszystkie 3 Centyle
                {
                    // The spread uses at least 10 years and the same scale factor capped at 1.
                    // Centile 0.5 and below take the lower branch.
                    NIPTSUpper = (float)((FactorskHz.Xu + FactorskHz.Yu * Math.Log10(Math.Max(WorkTime, 10) / 1)) * Math.Pow(LEx8h - FactorskHz.L0, 2) * Math.Min(1, Math.Log10(WorkTime + 1) / Math.Log10(11)));
                    NIPTSValue = NIPTSMS + FactorsQ.Find(Centyl).k * NIPTSUpper;
                }
                else
                {
                    NIPTSLower = (float)((FactorskHz.Xl + FactorskHz.Yl * Math.Log10(Math.Max(WorkTime, 10) / 1)) * Math.Pow(LEx8h - FactorskHz.L0, 2) * Math.Min(1, Math.Log10(WorkTime + 1) / Math.Log10(11)));
                    NIPTSValue = NIPTSMS - FactorsQ.Find(Centyl).k * NIPTSLower;
                }
            }

            kHz = FactorskHz.kHz;
        }

    }
}
