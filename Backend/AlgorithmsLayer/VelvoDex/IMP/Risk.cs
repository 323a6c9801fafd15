using System;

using DataLayer.VelvoDex.IMP;

namespace AlgorithmsLayer.VelvoDex.IMP
{
    /// <summary>
    /// Klasa definiująca atrybut Prawdopodobieństwa Wylecznia Słuchu oraz atrybut Ryzyka Wylecznia Słuchu
    /// </summary>
    public class Risk
    {
        /// <summary>
        /// Prawdopodobieństwa Wylecznia Słuchu
        /// </summary>
        public int RiskValue;

        public Risk()
        {

        }

        /// <summary>
        /// Delta uses the spread on whichever side of the median Tf lies. Equal centile values give
        /// Delta 0 and an infinite or NaN ErrU.
        /// </summary>
        public Risk(float H0_1, float H0_5, float H0_9, int Tf)
        {
            float Delta = 0;
            float ErrUExp = H0_5;
            float ErrU = 0;
            if (Tf >= ErrUExp)
                Delta = (H0_1 - H0_5) / 1.282f;
            else
                Delta = (H0_5 - H0_9) / 1.282f;

            ErrU = (Tf - ErrUExp) / Delta;
            // Stored as a whole percentage.
            RiskValue = (int)Math.Round((FactorsPrf.Find(ErrU).prf * 100), 0);
        }
    }
}
