/*
 * Holds, for one centile value, the per-frequency HTLA, NIPTS and PTS results, each in a measured
 * and a standard variant, keyed by the frequency ints in ArrayListkHz. LEx8h and LEx8hStandard
 * must be assigned first. CreateHTLA and CreateNIPTS must run before CreatePTS, because CreatePTS
 * reads both of their dictionaries by frequency key. Each Create method fills its dictionaries
 * with Dictionary.Add, so a second call or a repeated frequency in the list throws.
 */
using System.Collections;
using System.Collections.Generic;
using Tools.VelvoDex.IMP;
using DataLayer.VelvoDex.IMP;

namespace AlgorithmsLayer.VelvoDex.IMP
{
    /// <summary>
    /// Klasa definiująca funkcje pomocnicze oraz atrybuty symulacji NIPTS
    /// </summary>
    public class Centyl
    {
        public float CentylValue;

        /// <summary>
        /// Ekspozycja na hałas
        /// </summary>
        public LEx8h LEx8h;
        /// <summary>
        /// Ekspozycja na hałas standard
        /// </summary>
        public LEx8h LEx8hStandard;

        /// <summary>
        /// Every Create method iterates this as int, so each element must be a boxed int or the
        /// foreach cast throws.
        /// </summary>
        public ArrayList ArrayListkHz;

        public Dictionary<int, HTLA> HTLACollection = new Dictionary<int, HTLA>();
        public Dictionary<int, HTLA> HTLAStandardCollection = new Dictionary<int, HTLA>();

        public Dictionary<int, NIPTS> NIPTSCollection = new Dictionary<int, NIPTS>();
        public Dictionary<int, NIPTS> NIPTSStandardCollection = new Dictionary<int, NIPTS>();

        public Dictionary<int, PTS> PTSCollection = new Dictionary<int, PTS>();
        public Dictionary<int, PTS> PTSStandardCollection = new Dictionary<int, PTS>();

        public Centyl()
        {
        }

        public Centyl(float CentylValue, ArrayList ArrayListkHz)
        {
            this.CentylValue = CentylValue;
            this.ArrayListkHz = ArrayListkHz;
        }

        public void CreateNIPTS(float WorkTime)
        {
            foreach (int kHz in ArrayListkHz) //funkcja na Hz n z mcoll
            {
                // This dereferences both LEx8h and LEx8hStandard, so both must be set before the
                // call or it throws NullReferenceException.
                NIPTSCollection.Add(kHz, new NIPTS(this.LEx8h.LEx8hValue, WorkTime, FactorskHz.Find(kHz), this.CentylValue));
                NIPTSStandardCollection.Add(kHz, new NIPTS(LEx8hStandard.LEx8hValue, WorkTime, FactorskHz.Find(kHz), this.CentylValue));
            }
        }

        public void CreateHTLA(Sex Sex, float Age)
        {
            foreach (int kHz in ArrayListkHz) //funkcja na Hz n z mcoll
            {
                HTLACollection.Add(kHz, new HTLA(this.CentylValue, FactorskHz.Find(kHz), Sex, Age));
                HTLAStandardCollection.Add(kHz, new HTLA(this.CentylValue, FactorskHz.Find(kHz), Sex, Age));
            }
        }

        public void CreatePTS(bool IsChemical, bool IsSmoking, bool IsUpperPressure)
        {
            foreach (int kHz in ArrayListkHz) //funkcja na Hz n z mcoll
            {
                // The indexers throw KeyNotFoundException for any frequency that CreateHTLA or
                // CreateNIPTS did not add.
                PTSCollection.Add(kHz, new PTS(HTLACollection[kHz].HTLAValue, NIPTSCollection[kHz].NIPTSValue, this.LEx8h.LEx8hValue, this.LEx8h.T, FactorskHz.Find(kHz), this.CentylValue, false, IsChemical, IsSmoking, IsUpperPressure));
                PTSStandardCollection.Add(kHz, new PTS(HTLAStandardCollection[kHz].HTLAValue, NIPTSStandardCollection[kHz].NIPTSValue, LEx8hStandard.LEx8hValue, LEx8hStandard.T, FactorskHz.Find(kHz), CentylValue, false, IsChemical, IsSmoking, IsUpperPressure));
            }
        }

        public static Centyl Find(float CentylValue, List<Centyl> CentylCollection)
        {
            // The match uses exact float equality. With no match, an empty Centyl with no results
            // is returned instead of null.
            var obj = CentylCollection.Find(match => match.CentylValue == CentylValue);
            if (obj == null)
                return new Centyl();
            else
                return obj;
        }

    }
}
