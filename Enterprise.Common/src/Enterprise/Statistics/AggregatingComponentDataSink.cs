/*
 * Folds statistics objects into rows held in memory: each PutData finds the row of the same type
 * whose key properties equal the data's, creating it with those keys when missing, then adds 1 to
 * each counter and the data's value to each accumulator. Other properties of the data are not
 * copied into rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Enterprise.Common;

namespace Enterprise.Statistics
{
    /// <summary>
    /// Keeps one row per type and set of [Key] values: a [Counter] counts the data put into the row,
    /// an [Accumulator] adds up their values.
    /// </summary>
    public sealed class AggregatingComponentDataSink : IComponentDataSink
    {
        private readonly List<object> _rows = new List<object>();

        public void PutData(object data)
        {
            Guard.CheckNotNull(data, "data");
            Type type = data.GetType();
            Guard.CheckTrue(type.IsDefined(typeof(StatisticsComponentAttribute), false),
                type.Name + " is not a statistics component");

            PropertyInfo[] properties = type.GetProperties();
            PropertyInfo[] keys = properties.Where(property => property.IsDefined(typeof(KeyAttribute), false)).ToArray();
            lock (_rows)
            {
                // Keys are compared with object.Equals, so two null keys match; a type with no
                // keys keeps a single row.
                object row = _rows.FirstOrDefault(existing => existing.GetType() == type &&
                    keys.All(key => Equals(key.GetValue(existing, null), key.GetValue(data, null))));
                if (row == null)
                {
                    // Needs a public parameterless constructor; counters and accumulators start at
                    // their defaults.
                    row = Activator.CreateInstance(type);
                    foreach (var key in keys)
                    {
                        key.SetValue(row, key.GetValue(data, null), null);
                    }
                    _rows.Add(row);
                }
                foreach (var property in properties)
                {
                    if (property.IsDefined(typeof(CounterAttribute), false))
                    {
                        Add(property, row, 1);
                    }
                    else if (property.IsDefined(typeof(AccumulatorAttribute), false))
                    {
                        // Example: Bytes of 100 then 50 under one key give a row with Bytes 150
                        // and the counter at 2; a null value adds 0.
                        Add(property, row, Convert.ToDecimal(property.GetValue(data, null)));
                    }
                }
            }
        }

        public IEnumerable<TRow> GetRows<TRow>()
        {
            lock (_rows)
                return _rows.OfType<TRow>().ToArray();
        }

        private static void Add(PropertyInfo property, object row, decimal value)
        {
            decimal sum = Convert.ToDecimal(property.GetValue(row, null)) + value;
            // The sum is converted back to the property's type; a sum past an int property's range
            // throws OverflowException.
            property.SetValue(row, Convert.ChangeType(sum, property.PropertyType), null);
        }
    }
}
