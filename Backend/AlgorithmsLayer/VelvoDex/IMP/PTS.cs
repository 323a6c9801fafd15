/*
 * Combines the age threshold and the noise shift for one frequency and centile into a single
 * threshold shift. For non-standard exposure with positive T, it then adds optional quadratic
 * corrections for chemical exposure, smoking and upper pressure.
 */
using System;

using Tools.VelvoDex.IMP;
using DataLayer.VelvoDex.IMP;

namespace AlgorithmsLayer.VelvoDex.IMP
{
    /// <summary>
    /// Klasa definiująca atrybut Pogorszenia Progu Słyszalności
    /// </summary>
    public class PTS
    {
        public int kHz;
        /// <summary>
        /// Pogorszenie Progu Słyszalności
        /// </summary>
        public float PTSValue = 0;

        public PTS()
        {

        }

        public PTS(float HTLAValue, float NIPTSValue, float LEx8hValue, float T, FactorskHz FactorskHz, float Centyl, bool IsStandard, bool IsChemical, bool IsSmoking, bool IsUpperPressure)
        {
            kHz = FactorskHz.kHz;
            // The sum is reduced by the product over 120; for example, HTLA 20 and NIPTS 30 give
            // 50 - 5 = 45.
            PTSValue = HTLAValue + NIPTSValue - HTLAValue * NIPTSValue / 120;

            // T must be positive for the Log10 below.
            if (!IsStandard && T > 0)
            {
                // For example, T of 10 makes tb4 equal to 10 times the level. Both tb4 and prob
                // are then clamped to the frequency's limits.
                float tb4 = (float)(LEx8hValue * 10 * Math.Log10(T));
                // A centile of 0.9 gives 10 here, so 100 - prob in the polynomials recovers 90.
                float prob = (1 - Centyl) * 100;
                float chemical = 0;
                float smoking = 0;
                float upperPressure = 0;

                if (tb4 < FactorskHz.LimMin) tb4 = FactorskHz.LimMin;
                if (tb4 > FactorskHz.LimMax) tb4 = FactorskHz.LimMax;
                if (prob < FactorskHz.qMin) prob = FactorskHz.qMin;
                if (prob > FactorskHz.qMax) prob = FactorskHz.qMax;

                // Each enabled factor is a quadratic in tb4 and 100 - prob with its own six
                // coefficients, and disabled factors stay 0 in the sum below.
                if (IsChemical)
                    chemical = (float)(FactorskHz.ChemicalConst + FactorskHz.ChemicalA * tb4 + FactorskHz.ChemicalB * (100 - prob) + FactorskHz.ChemicalC * Math.Pow(tb4, 2) + FactorskHz.ChemicalD * (100 - prob) * tb4 + FactorskHz.ChemicalE * Math.Pow(100 - prob, 2));

                if (IsSmoking)
                    smoking = (float)(FactorskHz.SmokingConst + FactorskHz.SmokingA * tb4 + FactorskHz.SmokingB * (100 - prob) + FactorskHz.SmokingC * Math.Pow(tb4, 2) + FactorskHz.SmokingD * (100 - prob) * tb4 + FactorskHz.SmokingE * Math.Pow(100 - prob, 2));

                if (IsUpperPressure)
                    upperPressure = (float)(FactorskHz.UpperPressureConst + FactorskHz.UpperPressureA * tb4 + FactorskHz.UpperPressureB * (100 - prob) + FactorskHz.UpperPressureC * Math.Pow(tb4, 2) + FactorskHz.UpperPressureD * (100 - prob) * tb4 + FactorskHz.UpperPressureE * Math.Pow(100 - prob, 2));

                PTSValue = PTSValue + chemical + smoking + upperPressure;

            }
        }
    }
}
