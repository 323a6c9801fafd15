/*
 * Computes the age-related hearing threshold for one frequency, sex, age and centile from that
 * frequency's coefficient set, and leaves zero for ages up to 18.
 */
using System.Collections.Generic;
using Tools.VelvoDex.IMP;
using DataLayer.VelvoDex.IMP;

namespace AlgorithmsLayer.VelvoDex.IMP
{
    /// <summary>
    /// Klasa definiująca atrybut wieku HTLA
    /// </summary>
    public class HTLA
    {
        /// <summary>
        /// Wiek HTLA
        /// </summary>
        public float HTLAValue;
        public int kHz;

        public HTLA()
        {

        }

        public HTLA(float Centyl, FactorskHz FactorskHz, Sex Sex, float Age)
        {
            // The coefficients are read by reflection from properties named a, bu and bl followed
            // by the Sex enum name. A missing property makes GetProperty return null, and this
            // line then throws.
            float a = (float)typeof(FactorskHz).GetProperty("a" + Sex).GetValue(FactorskHz, null);
            float bu = (float)typeof(FactorskHz).GetProperty("bu" + Sex).GetValue(FactorskHz, null);
            float bl = (float)typeof(FactorskHz).GetProperty("bl" + Sex).GetValue(FactorskHz, null);

            //czlon korekcyjny w stosunku do wieku dojrzałego (HTLAMin)
            float HTLAminus = a * (Age - 18) * (Age - 18);
            // For example, Age 28 gives a correction of a*100, while ages up to 18 get no
            // correction.
            if (Age <= 18)
                HTLAminus = 0;


            //obszar górny i dolny rozkładu HTLA
            float SigmaHTLAUpValue = bu + HTLAminus * 0.445f;
            // The spread widens with the age correction: the lower side by 0.356 times it and the
            // upper side by 0.445 times it. Centiles above 0.5 up to 0.95 add k times the upper
            // spread, exactly 0.5 gives the correction alone, and all others subtract k times the
            // lower spread.
            float SigmaHTLADownValue = bl + HTLAminus * 0.356f;

            //(obszar centralny)
            if (0.5 < Centyl && Centyl <= 0.95)
                HTLAValue = HTLAminus + FactorsQ.Find(Centyl).k * SigmaHTLAUpValue;
            else if (Centyl == 0.5)
                HTLAValue = HTLAminus;
            else
                HTLAValue = HTLAminus - FactorsQ.Find(Centyl).k * SigmaHTLADownValue;

            //dla wieku ponizej 18 lat nie obliczami HTLA
            if (Age <= 18)
                HTLAValue = 0;

            kHz = FactorskHz.kHz;
        }

        /// <summary>
        /// When nothing matches, this returns an HTLA with value 0 and kHz 0 instead of null.
        /// </summary>
        public static HTLA Find(float kHz, List<HTLA> HTLACollection)
        {
            var obj = HTLACollection.Find(match => match.kHz == kHz);
            if (obj == null)
                return new HTLA();
            else
                return obj;
        }

    }
}
