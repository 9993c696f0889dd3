/*
 * Route reads one route's ID and its address positions by key, and RouteCollection lists the
 * routes of a reading cycle. The routes a collection builds carry only their key and ID, so their
 * RouteAddresses list stays empty until LoadByKey is called on each one.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.AssetManagement;

namespace Welririx.MeterManagement.Water
{
    /// <summary>
    /// This is a read-only view of one meter position; RouteAddresses implements it and adds a
    /// setter for Position.
    /// </summary>
    public interface IRouteAddresses
    {
        Address Address { get; }
        int Position { get; }
    }

    public interface IRoute
    {
        int RouteKey { get; set; }
        string RouteId { get; set; }
        List<IRouteAddresses> RouteAddresses { get; }
        Result LoadByKey();
    }

    public interface IRouteCollection : IEnumerable
    {
        string ReadingCycle { get; set; }
        int RouteKey { get; set; }
        int Count { get; }
        Result Load();
    }

    /// <summary>
    /// A meter position at an address on a route.
    /// </summary>
    public class RouteAddresses : IRouteAddresses
    {
        /// <summary>
        /// The property has no setter but the object is created here, so the initializer in
        /// LoadByKey sets AddressKey on this instance rather than replacing it.
        /// </summary>
        public Address Address { get; } = new Address();
        public int Position { get; set; }
    }

    public class Route : IRoute
    {
        public int RouteKey { get; set; }
        public string RouteId { get; set; } = NullDefault.StringDefault;
        public List<IRouteAddresses> RouteAddresses { get; } = new List<IRouteAddresses>();

        /// <summary>
        /// Reads the route of RouteKey and its addresses.
        /// </summary>
        public Result LoadByKey()
        {
            // If no row is found, the method returns an error naming the key, and RouteId and
            // RouteAddresses keep their previous values.
            DataRow l_objRow = Database.Find("Route", "RouteKey", RouteKey);
            if (l_objRow == null)
            {
                return new Result(this, 0, ResultSeverity.Error, "No Route " + RouteKey + " in LoadByKey().");
            }
            RouteId = (string)l_objRow["RouteId"];
            // Clearing first means a repeated LoadByKey replaces the addresses instead of adding
            // them again. The list is not sorted by Position; it keeps the order in which
            // Database.Rows yields the rows.
            RouteAddresses.Clear();
            RouteAddresses.AddRange(Database.Rows("RouteAddress").Where(r => (int)r["RouteKey"] == RouteKey)
                .Select(r => new RouteAddresses { Address = { AddressKey = (int)r["AddressKey"] }, Position = (int)r["Position"] }));
            return Result.Success;
        }
    }

    /// <summary>
    /// The routes of ReadingCycle, narrowed to RouteKey when that is set.
    /// </summary>
    public class RouteCollection : List<IRoute>, IRouteCollection
    {
        public string ReadingCycle { get; set; } = NullDefault.StringDefault;
        public int RouteKey { get; set; }

        public Result Load()
        {
            // Clearing first means a repeated Load gives the current result set, not one appended
            // to the last.
            Clear();
            // The cycle must match exactly, and RouteKey narrows the result only when it differs
            // from NullDefault.IntDefault. For example, with cycle "A" and RouteKey 7, the list
            // holds route 7 only if that route is in cycle A, and is empty otherwise.
            AddRange(Database.Rows("Route").Where(r => (string)r["ReadingCycle"] == ReadingCycle && (RouteKey == NullDefault.IntDefault || (int)r["RouteKey"] == RouteKey))
                .Select(r => new Route { RouteKey = (int)r["RouteKey"], RouteId = (string)r["RouteId"] }));
            return Result.Success;
        }
    }
}
