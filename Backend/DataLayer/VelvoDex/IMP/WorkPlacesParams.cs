/*
 * Maps WorkPlacesParams rows, each holding the measured values for one workplace date period
 * (IdWorkPlacesDates) and one factor (IdFactors), along with an IdProtections. The Factors and
 * Protections objects load on first access and stay cached. Chemical runs a query against the date
 * period on every read. Save writes through the BaseIMP insert or update.
 * GetWorkPlacesParamsFromPlaces lists params, optionally narrowed to one workplace through
 * WorkPlacesDates and to one factor by its Keys.
 */
using System;
using System.Data;
using Tools.VelvoDex;
using DbLayer.VelvoDex;
using System.Collections.Generic;

namespace DataLayer.VelvoDex.IMP
{
    [Serializable]
    public class WorkPlacesParams : BaseIMP, ITable
    {

        #region Private Properties

        private int _IdWorkPlacesParams;
        private int _IdWorkPlacesDates;
        private int _IdProtections;
        private float _LEx8h;
        private float _LAmax;
        private float _LCpeak;
        private float _LAeq;
        private float _LCeq;
        private float _Time;
        private int _Impulse;
        private bool _UseProtect;
        private float _ProtectTime;
        private float _PNR;
        private string _CheckPerson;
        private string _Name;
        private string _CheckResult;
        private bool _Chemical;
        private string _CheckMethod;
        private string _Description;
        private string _NDN_NDS;
        private string _Interpretation;
        private int _IdFactors;
        /// <summary>
        /// Cached related objects, filled on first access of Factors and Protections.
        /// </summary>
        private Factors _Factors;
        private Protections _Protections;

        /// <summary>
        /// Pole określające składnik chemiczny
        /// </summary>
        public bool Chemical
        {
            // Uses only IdWorkPlacesDates: loads that date period on every read and returns true
            // when GetWorkPlacesParams("CHEMICZNY") on it returns an object, whether that is this
            // row or another one.
            get
            {
                WorkPlacesDates WorkPlacesDate = new WorkPlacesDates(this.IdWorkPlacesDates);
                if (WorkPlacesDate.GetWorkPlacesParams("CHEMICZNY") != null)
                    return true;

                return false;
            }
        }

        #endregion

        #region Public Properties

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public string CheckMethod
        {
            get { return _CheckMethod; }
            set { _CheckMethod = value; }
        }

        public string CheckPerson
        {
            get { return _CheckPerson; }
            set { _CheckPerson = value; }
        }

        public string CheckResult
        {
            get { return _CheckResult; }
            set { _CheckResult = value; }
        }

        public string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }

        public string NDN_NDS
        {
            get { return _NDN_NDS; }
            set { _NDN_NDS = value; }
        }

        public string Interpretation
        {
            get { return _Interpretation; }
            set { _Interpretation = value; }
        }


        public int IdProtections
        {
            get { return _IdProtections; }
            set { _IdProtections = value; }
        }

        public int IdFactors
        {
            get { return _IdFactors; }
            set
            {
                _IdFactors = value;
            }
        }

        public Factors Factors
        {
            get
            {
                // Loaded once; a later change to IdFactors does not replace the cached object.
                if (_Factors == null) _Factors = new Factors(this.IdFactors);

                return _Factors;
            }
        }

        public Protections Protections
        {
            get
            {
                // Loaded once; a later change to IdProtections does not replace the cached object.
                if (_Protections == null) _Protections = new Protections(this.IdProtections);

                return _Protections;
            }
        }



        /// <summary>
        /// Konstruktor klasy
        /// </summary>
        public WorkPlacesParams()
        {
        }

        /// <summary>
        /// Konstruktor klasy
        /// </summary>
        /// <param name="IdWorkPlacesParams"></param>
        public WorkPlacesParams(int IdWorkPlacesParams)
        {
            // When no row matches, every field keeps its default value.
            Query = "SELECT * FROM WorkPlacesParams WHERE IdWorkPlacesParams=@IdWorkPlacesParams";
            QueryValues.Add("IdWorkPlacesParams", IdWorkPlacesParams);

            DataSet DS = SQLDST();

            if (DS.Tables[0].Rows.Count > 0)
            {
                FillObject(DS.Tables[0].Rows[0]);
            }
        }

        /// <summary>
        /// Konstruktor klasy
        /// </summary>
        /// <param name="DataRow">DataRow z którego dopasowane zostaną dane do klasy</param>
        public WorkPlacesParams(DataRow DataRow)
        {
            FillObject(DataRow);
        }

        /// <summary>
        /// pole identyfikator rekordu
        /// </summary>
        public int IdWorkPlacesParams
        {
            get { return _IdWorkPlacesParams; }
            set { _IdWorkPlacesParams = value; }
        }


        public int IdWorkPlacesDates
        {
            get { return _IdWorkPlacesDates; }
            set { _IdWorkPlacesDates = value; }
        }

        public float LEx8h
        {
            get { return _LEx8h; }
            set { _LEx8h = value; }
        }



        /// <summary>
        /// Reads and writes the same field as LEx8h, so the two properties always show one value.
        /// </summary>
        public float LEx8hCorrect
        {
            get
            {
                return _LEx8h;
            }

            set
            {
                _LEx8h = value;
            }
        }


        public float LAmax
        {
            get { return _LAmax; }
            set { _LAmax = value; }
        }

        public float LCpeak
        {
            get { return _LCpeak; }
            set { _LCpeak = value; }
        }

        public float LAeq
        {
            get { return _LAeq; }
            set { _LAeq = value; }
        }

        public float LCeq
        {
            get { return _LCeq; }
            set { _LCeq = value; }
        }

        public int Impulse
        {
            get { return _Impulse; }
            set { _Impulse = value; }
        }

        public float Time
        {
            get { return _Time; }
            set { _Time = value; }
        }

        public bool UseProtect
        {
            get { return _UseProtect; }
            set { _UseProtect = value; }
        }

        public float ProtectTime
        {
            get { return _ProtectTime; }
            set { _ProtectTime = value; }
        }

        public float PNR
        {
            get { return _PNR; }
            set { _PNR = value; }
        }




        #endregion

        #region Public Methods

        public int Save()
        {

            // Calls the BaseIMP Insert or Update. This method hides BaseIMP.Save, so
            // SaveCollection is not run, and the id returned is the one Insert wrote into
            // IdWorkPlacesParams by reflection.
            if (IsNew) Insert();
            else Update();

            return IdWorkPlacesParams;
        }


        /// <summary>
        /// Metoda pobiera kolekcję parametrów stanowisk, filtrując
        /// parametry po stanowisku i szkodliwości
        /// </summary>
        /// <param name="IdWorkPlaces"></param>
        /// <param name="FactorsKey"></param>
        /// <returns></returns>
        public static List<WorkPlacesParams> GetWorkPlacesParamsFromPlaces(int IdWorkPlaces, string FactorsKey)
        {
            List<WorkPlacesParams> WorkPlacesParams = new List<WorkPlacesParams>();

            DbSQL DBC = new DbSQL();

            // Starts with IdWorkPlacesParams>0 so each optional filter can be appended with AND;
            // rows with an id of 0 or below are never returned.
            DBC.Query = "SELECT * FROM WorkPlacesParams WHERE IdWorkPlacesParams>0 ";

            // IdWorkPlaces 0 means all workplaces; otherwise only params whose date period belongs
            // to that workplace, in any period, are kept.
            if (IdWorkPlaces != 0)
            {
                DBC.Query += " AND IdWorkPlacesDates IN (SELECT IdWorkPlacesDates FROM WorkPlacesDates WHERE IdWorkPlaces=@IdWorkPlaces) ";
                DBC.QueryValuesAdd("IdWorkPlaces", IdWorkPlaces);
            }

            // An empty FactorsKey means all factors; otherwise only params whose factor's Keys
            // equal it are kept.
            if (FactorsKey != "")
            {
                DBC.Query += " AND IdFactors IN (SELECT IdFactors FROM Factors WHERE Keys=@FactorsKey) ";
                DBC.QueryValuesAdd("FactorsKey", FactorsKey);
            }

            DBC.Query += " ORDER BY WorkPlacesParams.IdWorkPlacesParams ";
            DataSet DS = DBC.SQLDST();
            foreach (DataRow DR in DS.Tables[0].Rows) WorkPlacesParams.Add(new WorkPlacesParams(DR));

            return WorkPlacesParams;
        }

        #endregion

    }
}
