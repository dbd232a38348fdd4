using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Enterprise.Common.Logging
{
    /// <summary>
    /// Appends one CSV row a datum to a file: the public properties of <typeparamref name="TData"/> in
    /// declaration order, under a header row of their names written when the file is new.
    /// </summary>
    public sealed class CsvFileDataLogger<TData> : ICsvDataLogger<TData>
    {
        private static readonly PropertyInfo[] Properties = typeof(TData).GetProperties();
        private readonly string _filePath;

        public CsvFileDataLogger(string filePath)
        {
            Guard.CheckNotEmpty(filePath, "filePath");

            _filePath = filePath;
        }

        public void Write(TData data)
        {
            Guard.CheckNotNull(data, "data");

            string row = ToRow(Properties.Select(property => property.GetValue(data, null)));
            lock (Properties)
            {
                if (!File.Exists(_filePath) || new FileInfo(_filePath).Length == 0)
                {
                    File.AppendAllText(_filePath, ToRow(Properties.Select(property => property.Name)));
                }
                File.AppendAllText(_filePath, row);
            }
        }

        private static string ToRow(IEnumerable<object> values)
        {
            return string.Join(",", values.Select(Escape)) + Environment.NewLine;
        }

        private static string Escape(object value)
        {
            string text = Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty;
            return text.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0 ? text : "\"" + text.Replace("\"", "\"\"") + "\"";
        }
    }
}
