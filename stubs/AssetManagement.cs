// Stand-in for the neighbouring AssetManagement module: addresses, assets, meters' location
// history, water meters and their readings, kept in the Database stand-in's tables.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.UI.Web;

namespace Welririx.AssetManagement
{
    public class Address
    {
        public int AddressKey { get; set; }
    }

    public class Asset
    {
        public int AssetKey { get; set; }
    }

    public interface ILocationHistory
    {
        Asset Asset { get; }
    }

    public class LocationHistory : ILocationHistory
    {
        public Asset Asset { get; } = new Asset();
    }

    public interface ILocationHistoryCollection : IEnumerable
    {
        Result GetMeters(DateTime p_dtDate, int p_iAddressKey, int p_iPosition);
    }

    public class LocationHistoryCollection : List<ILocationHistory>, ILocationHistoryCollection
    {
        /// <summary>Refills the collection with the meters in place at the address and position on the date.</summary>
        public Result GetMeters(DateTime p_dtDate, int p_iAddressKey, int p_iPosition)
        {
            Clear();
            AddRange(Database.Rows("LocationHistory")
                .Where(r => (int)r["AddressKey"] == p_iAddressKey && (int)r["Position"] == p_iPosition && (DateTime)r["Installed"] <= p_dtDate
                    && (r.IsNull("Removed") || (DateTime)r["Removed"] > p_dtDate))
                .Select(r => new LocationHistory { Asset = { AssetKey = (int)r["AssetKey"] } }));
            return Result.Success;
        }
    }

    /// <summary>The reading screen: a window showing one reading.</summary>
    public class ManageWMTRReadingApplet : VisualApplet
    {
        protected override string PageUrl { get { return PagePath + "/ManageWMTRReading.aspx"; } }

        public Result InitView(int p_iAssetKey, int p_iReadingKey)
        {
            Water.MeterReading l_objReading = new Water.MeterReading { ReadingKey = p_iReadingKey };
            Result l_objResult = l_objReading.LoadByKey();
            if (l_objResult.IsSuccess && l_objReading.WaterMeter.AssetKey != p_iAssetKey)
            {
                l_objResult += Result.Error("Reading " + p_iReadingKey + " is not of asset " + p_iAssetKey + ".");
            }
            if (l_objResult.IsSuccess)
            {
                CompList.Add(l_objReading, "MeterReading");
                l_objResult += OpenWindow(PageUrl, 500, 300);
            }
            return l_objResult;
        }
    }
}

namespace Welririx.AssetManagement.Water
{
    public enum MeterRegisterConfig { SingleRegister, DualRegister }

    public class UnitType
    {
        public MeterRegisterConfig Configuration { get; set; }
    }

    public class AssetTypeInfo
    {
        public int AssetType { get; set; }
    }

    public class WaterMeter
    {
        public Asset Asset { get; } = new Asset();
        public Address Address { get; } = new Address();
        public int Position { get; set; }
        public UnitType UnitType { get; } = new UnitType();
        public AssetTypeInfo AssetType { get; } = new AssetTypeInfo();

        /// <summary>Setting it reads the meter's unit configuration.</summary>
        public int AssetKey
        {
            get { return Asset.AssetKey; }
            set
            {
                Asset.AssetKey = value;
                DataRow l_objRow = Database.Find("WaterMeter", "AssetKey", value);
                UnitType.Configuration = l_objRow == null ? MeterRegisterConfig.SingleRegister
                    : (MeterRegisterConfig)Enum.Parse(typeof(MeterRegisterConfig), (string)l_objRow["Configuration"]);
            }
        }
    }

    public interface IMeterReading
    {
        WaterMeter WaterMeter { get; }
        int ReadingKey { get; set; }
        DateTime ReadingDateTime { get; set; }
        double Reading { get; set; }
        double Usage { get; set; }
        double BillableUsage { get; set; }
        double HighReading { get; set; }
        double HighUsage { get; set; }
        double HighBillableUsage { get; set; }
        bool IsEstimate { get; set; }
        bool IsCycle { get; set; }
        bool IsReadyToBill { get; set; }
        Result CopyFrom(IMeterReading p_objReading);
        Result GetPreviousReading(bool p_bIncludeEstimates);
        Result AddOrUpdateUsage();
        Result Clear();
    }

    public class MeterReading : IMeterReading
    {
        private static readonly string[] m_sValues = { "Reading", "Usage", "BillableUsage", "HighReading", "HighUsage", "HighBillableUsage", "IsEstimate", "IsCycle", "IsReadyToBill" };

        public WaterMeter WaterMeter { get; private set; } = new WaterMeter();
        public int ReadingKey { get; set; }
        public DateTime ReadingDateTime { get; set; }
        public double Reading { get; set; }
        public double Usage { get; set; }
        public double BillableUsage { get; set; }
        public double HighReading { get; set; }
        public double HighUsage { get; set; }
        public double HighBillableUsage { get; set; }
        public bool IsEstimate { get; set; }
        public bool IsCycle { get; set; }
        public bool IsReadyToBill { get; set; }

        public Result CopyFrom(IMeterReading p_objReading)
        {
            foreach (string l_sName in m_sValues.Concat(new[] { "ReadingKey", "ReadingDateTime" }))
            {
                GetType().GetProperty(l_sName).SetValue(this, typeof(IMeterReading).GetProperty(l_sName).GetValue(p_objReading, null), null);
            }
            WaterMeter.AssetKey = p_objReading.WaterMeter.AssetKey;
            WaterMeter.Address.AddressKey = p_objReading.WaterMeter.Address.AddressKey;
            WaterMeter.Position = p_objReading.WaterMeter.Position;
            return Result.Success;
        }

        private void Read(DataRow p_objRow)
        {
            ReadingKey = (int)p_objRow["ReadingKey"];
            ReadingDateTime = (DateTime)p_objRow["ReadingDateTime"];
            foreach (string l_sName in m_sValues)
            {
                GetType().GetProperty(l_sName).SetValue(this, p_objRow[l_sName], null);
            }
            WaterMeter.AssetKey = (int)p_objRow["AssetKey"];
            WaterMeter.Address.AddressKey = (int)p_objRow["AddressKey"];
            WaterMeter.Position = (int)p_objRow["Position"];
        }

        /// <summary>Reads the reading of ReadingKey.</summary>
        public Result LoadByKey()
        {
            DataRow l_objRow = Database.Find("MeterReading", "ReadingKey", ReadingKey);
            if (l_objRow == null)
            {
                return Result.Error("No reading " + ReadingKey + ".");
            }
            Read(l_objRow);
            return Result.Success;
        }

        /// <summary>Reads this meter's latest reading before ReadingDateTime.</summary>
        public Result GetPreviousReading(bool p_bIncludeEstimates)
        {
            DataRow l_objRow = Database.Rows("MeterReading")
                .Where(r => (int)r["AssetKey"] == WaterMeter.AssetKey && (DateTime)r["ReadingDateTime"] < ReadingDateTime && (p_bIncludeEstimates || !(bool)r["IsEstimate"]))
                .OrderByDescending(r => (DateTime)r["ReadingDateTime"]).FirstOrDefault();
            if (l_objRow == null)
            {
                return Result.Error("No reading of asset " + WaterMeter.AssetKey + " before " + ReadingDateTime.ToShortDateString() + ".");
            }
            Read(l_objRow);
            return Result.Success;
        }

        /// <summary>Updates this meter's reading on this date, or adds one; sets ReadingKey.</summary>
        public Result AddOrUpdateUsage()
        {
            DataRow l_objRow = Database.Rows("MeterReading").FirstOrDefault(r => (int)r["AssetKey"] == WaterMeter.AssetKey && (DateTime)r["ReadingDateTime"] == ReadingDateTime)
                ?? Database.AddRow("MeterReading", "ReadingKey");
            ReadingKey = (int)l_objRow["ReadingKey"];
            l_objRow["ReadingDateTime"] = ReadingDateTime;
            l_objRow["AssetKey"] = WaterMeter.AssetKey;
            l_objRow["AddressKey"] = WaterMeter.Address.AddressKey;
            l_objRow["Position"] = WaterMeter.Position;
            foreach (string l_sName in m_sValues)
            {
                l_objRow[l_sName] = GetType().GetProperty(l_sName).GetValue(this, null);
            }
            return Result.Success;
        }

        public Result Clear()
        {
            return CopyFrom(new MeterReading());
        }
    }
}
