using System.Collections.Generic;
using CSV_reader.Csv;
using GK_604_IRA.View.Tables;
using GK_Lib.utils;


namespace GK_604_IRA.View.Reports
{
  /// <summary>
  /// Shared unit names for the reports.
  /// </summary>
  public class ReportTools
  {
    #region public-class-variables

    /// <summary>
    /// Maps short unit labels to full names; a lookup by a label not listed throws
    /// KeyNotFoundException.
    /// </summary>
    public static readonly Dictionary<string, string> _fullUnits =
      new Dictionary<string, string>()
    {
      {"cm", "centimeters"},
      {"deg", "degrees"},
      {"dig", "digits"},
      {"ft", "Feet"},
      {"in", "inches"},
      {"m", "meters"},
      {"mm", "millimeters"},
      {"V", "volts"}
    };

    #endregion public-class-variables

    
    #region constructor

    public ReportTools() { }
    
    #endregion constructor


    #region public-class-methods

    /// <summary>
    /// Converts the full-name units (i.e. "degrees") to its abbreviation
    /// in the dictionary. If not found, returns empty string.
    /// </summary>
    public static string UnitsToAbbrev(string unit)
    {
      foreach(var entry in _fullUnits)
      {
        if(entry.Value == unit)
          return entry.Key;
      }

      return "";
    }   
    

	  #endregion public-class-methods
  } // end-class
} // end-namespace
