// Stand-in for the platform's core: results, defaults, conversion, local strings, the component
// list and the database (a DataSet kept in an XML file).
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Resources;

namespace Welririx.Core
{
    public enum ResultSeverity { Success, Information, Warning, Error }

    /// <summary>Outcome of a call: + keeps the worst severity and every message.</summary>
    public class Result
    {
        public ResultSeverity Severity { get; private set; }
        public List<string> Messages { get; private set; } = new List<string>();

        public Result() { }

        public Result(object p_objSource, long p_lCode, ResultSeverity p_enmSeverity, string p_sMessage)
        {
            Severity = p_enmSeverity;
            Messages.Add((p_objSource == null ? "" : p_objSource.GetType().Name + " ") + p_lCode + ": " + p_sMessage);
        }

        public static Result Success { get { return new Result(); } }

        public bool IsSuccess { get { return Severity < ResultSeverity.Error; } }

        public static Result operator +(Result p_objLeft, Result p_objRight)
        {
            Result l_objResult = new Result();
            foreach (Result l_objPart in new[] { p_objLeft, p_objRight }.Where(r => r != null))
            {
                l_objResult.Severity = (ResultSeverity)Math.Max((int)l_objResult.Severity, (int)l_objPart.Severity);
                l_objResult.Messages.AddRange(l_objPart.Messages);
            }
            return l_objResult;
        }

        public static Result Error(string p_sMessage)
        {
            return new Result(null, 0, ResultSeverity.Error, p_sMessage);
        }
    }

    public static class NullDefault
    {
        public const string StringDefault = "";
        public const int IntDefault = 0;
        public const double DoubleDefault = 0;
    }

    /// <summary>Maps null, blank or unparseable input to the NullDefault values.</summary>
    public static class Converter
    {
        public static int CastToInt(object p_objValue)
        {
            try { return Convert.ToInt32(p_objValue, CultureInfo.InvariantCulture); }
            catch (Exception) { return NullDefault.IntDefault; }
        }

        public static int ConvertToInt32(object p_objValue)
        {
            return CastToInt(p_objValue);
        }

        public static string CastToString(object p_objValue)
        {
            return p_objValue == null ? NullDefault.StringDefault : Convert.ToString(p_objValue, CultureInfo.InvariantCulture);
        }
    }

    public static class ServerApplication
    {
        public static readonly LocalStrings Strings = new LocalStrings();
    }

    public class LocalStrings
    {
        /// <summary>Reads p_sID from the owner's embedded .resx.</summary>
        public Result LoadLocalString(ref string p_sText, object p_objOwner, string p_sID)
        {
            try
            {
                string l_sText = new ResourceManager(p_objOwner.GetType().FullName, p_objOwner.GetType().Assembly).GetString(p_sID, CultureInfo.InvariantCulture);
                if (l_sText == null)
                {
                    return Result.Error("Unknown string " + p_sID + ".");
                }
                p_sText = l_sText;
                return Result.Success;
            }
            catch (MissingManifestResourceException e)
            {
                return Result.Error(e.Message);
            }
        }
    }
}

namespace Welririx.Core.Business
{
    /// <summary>An applet's components, each under its alias.</summary>
    public class ComponentList
    {
        private readonly Dictionary<string, object> m_objComponents = new Dictionary<string, object>();

        public void Add(object p_objComponent, string p_sAlias)
        {
            m_objComponents[p_sAlias] = p_objComponent;
        }

        public object GetByID(string p_sAlias)
        {
            object l_objComponent;
            return m_objComponents.TryGetValue(p_sAlias, out l_objComponent) ? l_objComponent : null;
        }
    }
}

namespace Welririx.Core.BatchProcessing
{
    /// <summary>Named by the info viewer's moniker constants; nothing creates it.</summary>
    public class UserExceptionCollection
    {
    }
}

namespace Welririx.Core.Data
{
    public enum ComparisonOperator { Equal }

    /// <summary>A filter on one column, named by its common ID "Table.Column".</summary>
    public class IDOperativeByCommonID
    {
        public string CommonID { get; private set; }
        public object Value { get; private set; }

        public IDOperativeByCommonID(string p_sProductFamily, string p_sCommonID, ComparisonOperator p_enmOperator, object p_objValue)
        {
            CommonID = p_sCommonID;
            Value = p_objValue;
        }

        public bool Matches(DataRow p_objRow)
        {
            DataColumn l_objColumn = p_objRow.Table.Columns[CommonID.Substring(CommonID.IndexOf('.') + 1)];
            return l_objColumn != null && Equals(p_objRow[l_objColumn], Convert.ChangeType(Value, l_objColumn.DataType, CultureInfo.InvariantCulture));
        }
    }

    public class DBOperativeCollection : List<IDOperativeByCommonID>
    {
    }

    /// <summary>
    /// The database: a DataSet read from an XML file (schema inline) and written back to it.
    /// Keys are issued from 2 up, as key 1 means "none".
    /// </summary>
    public static class Database
    {
        private static string m_sFile;
        public static DataSet Data { get; private set; } = new DataSet();

        public static void Open(string p_sFile)
        {
            m_sFile = p_sFile;
            Data = new DataSet();
            Data.ReadXml(p_sFile, XmlReadMode.ReadSchema);
        }

        public static void Save()
        {
            Data.WriteXml(m_sFile, XmlWriteMode.WriteSchema);
        }

        public static IEnumerable<DataRow> Rows(string p_sTable)
        {
            return Data.Tables[p_sTable].Rows.Cast<DataRow>();
        }

        public static DataRow Find(string p_sTable, string p_sKeyColumn, int p_iKey)
        {
            return Rows(p_sTable).FirstOrDefault(r => (int)r[p_sKeyColumn] == p_iKey);
        }

        /// <summary>Adds a row with the next key in p_sKeyColumn, and returns it.</summary>
        public static DataRow AddRow(string p_sTable, string p_sKeyColumn)
        {
            DataTable l_objTable = Data.Tables[p_sTable];
            DataRow l_objRow = l_objTable.NewRow();
            l_objRow[p_sKeyColumn] = Rows(p_sTable).Select(r => (int)r[p_sKeyColumn]).DefaultIfEmpty(1).Max() + 1;
            l_objTable.Rows.Add(l_objRow);
            return l_objRow;
        }
    }
}
