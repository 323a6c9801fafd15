/*
 * Counts, for one calendar year, the distinct employees assigned to a workplace at some point in
 * that year, or to any workplace when IdWorkPlaces is 0. The counts split into women and everyone
 * else, plus those aged 16 to 18 by year difference. The constructor runs the query at once and
 * leaves the public counters at 0 when nothing matches.
 */
using DbLayer.VelvoDex;

namespace DataLayer.VelvoDex.IMP
{
   public class WorkPlacesStatistics:DbObject
   {
     public int WomenAmount = 0;
     public int MenAmount = 0;
     public int YoungAmount = 0;
     public int AllEmployees = 0;
     private int _Year = 0;

     public WorkPlacesStatistics()
     {

     }

     public WorkPlacesStatistics(int Year, int IdWorkPlaces)
     {
       _Year = Year;
       // Age is Year minus birth year, so someone born 17 years before Year counts as young ('0')
       // whatever the birthday; a NULL BirthDate gives '1'.
       Query = " SELECT Sex, CASE WHEN((@Year-year(BirthDate))>=16 AND (@Year-year(BirthDate))<=18) THEN '0' ELSE '1' END Age ";
       Query += " FROM Employees WHERE IdEmployees IN ( ";
       Query += " SELECT DISTINCT IdEmployees ";       
       Query += " FROM EmployeesWorkPlaces ";
       Query += " WHERE Year(WorkDateFrom)<=@Year AND (Year(WorkDateTo)>=@Year OR WorkDateTo IS NULL) ";

       if (IdWorkPlaces!=0)
       { 
         Query += " AND IdWorkPlaces=@IdWorkPlaces ";
         QueryValues.Add("IdWorkPlaces", IdWorkPlaces);
       }

       Query += " )";
       QueryValues.Add("Year", Year);

       System.Data.DataSet DS = SQLDST();

       if (DS.Tables[0].Rows.Count > 0)
       {
         for (int i = 0; i < DS.Tables[0].Rows.Count; i++)
         {
           // Any Sex value other than the Woman enum value, NULL included, is counted as a man.
           if (DS.Tables[0].Rows[i]["Sex"].ToString() == ((int)Sex.Woman).ToString()) { WomenAmount++; } else MenAmount++;
           if (DS.Tables[0].Rows[i]["Age"].ToString() == "0") YoungAmount++;
         }
         AllEmployees = DS.Tables[0].Rows.Count;
       }
     }
   }
}
