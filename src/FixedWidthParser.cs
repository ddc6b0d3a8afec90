using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SimpleFixedWidthParser {
    /// <summary>
    /// Adds, writes, reads and lists the records of one fixed width file. Every record holds its own
    /// clean copies of the parser's columns, whose order is the layout of a line.
    /// </summary>
    public class FixedWidthParser : IEnumerable<FixedWidthRecord> {
        private readonly string fileName;
        private readonly List<dynamic> columns;
        private readonly List<FixedWidthRecord> records = new List<FixedWidthRecord>();
        private readonly FixedWidthRecord header;

        /// <summary>
        /// Text that starts the header line; while it is null or empty no header line is written or read
        /// </summary>
        public string HeaderLead { get; set; }

        /// <summary>
        /// The header record, with the columns Sequence (int) and DateTime (written yyyy-MM-dd)
        /// </summary>
        public dynamic Header => header;

        /// <summary>
        /// Constructor taking the file to write and read, and the columns of a line in their order
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="columns"></param>
        public FixedWidthParser(string fileName, List<dynamic> columns) {
            this.fileName = fileName;
            this.columns = columns;
            header = new FixedWidthRecord(new List<Object> {
                new FixedWidthColumn<int>("Sequence", 10, s => int.Parse(s), i => i.ToString(), s => int.TryParse(s, out _)),
                new FixedWidthColumn<DateTime>("DateTime", 10, s => DateTime.Parse(s), d => d.ToString("yyyy-MM-dd"), s => DateTime.TryParse(s, out _))
            });
        }

        /// <summary>
        /// The record at the index, in the order added
        /// </summary>
        public dynamic this[int index] => records[index];

        /// <summary>
        /// Adds a record whose columns are set by name, in any order and case; unnamed columns stay null
        /// </summary>
        public void Add(string[] names, dynamic[] values) {
            if (names.Length != values.Length) {
                throw new FixedWidthException("ERROR: " + names.Length + " names given for " + values.Length + " values");
            }
            FixedWidthRecord record = NewRecord();
            for (int i = 0; i < names.Length; i++) {
                int index = columns.FindIndex(col => col.Key == names[i].ToLower());
                if (index < 0) throw new FixedWidthException("ERROR: no column named \"" + names[i] + "\"");
                record[index] = values[i];
            }
            records.Add(record);
        }

        /// <summary>
        /// Adds a record whose columns are set by position
        /// </summary>
        public void Add(dynamic[] values) {
            CheckCount(values.Length);
            FixedWidthRecord record = NewRecord();
            for (int i = 0; i < values.Length; i++) {
                record[i] = values[i];
            }
            records.Add(record);
        }

        /// <summary>
        /// Adds a record whose columns are set by position from text, through each column's conformance
        /// tests and conversion
        /// </summary>
        public void Add(string[] values) {
            CheckCount(values.Length);
            records.Add(SetFromText(NewRecord(), values));
        }

        /// <summary>
        /// Writes the header line, when HeaderLead is set, and then every record, one a line, replacing the file
        /// </summary>
        public void Write() {
            List<string> lines = new List<string>();
            if (!String.IsNullOrEmpty(HeaderLead)) lines.Add(HeaderLead + header.ToString());
            lines.AddRange(records.Select(record => record.ToString()));
            File.WriteAllLines(fileName, lines);
        }

        /// <summary>
        /// Removes every record; the header stays
        /// </summary>
        public void Clear() {
            records.Clear();
        }

        /// <summary>
        /// Adds the file's records to those held; a line starting with HeaderLead, when it is set, fills the header
        /// </summary>
        public void Read() {
            string[] lines = File.ReadAllLines(fileName);
            for (int i = 0; i < lines.Length; i++) {
                bool isHeader = !String.IsNullOrEmpty(HeaderLead) && lines[i].StartsWith(HeaderLead, StringComparison.Ordinal);
                FixedWidthRecord record = isHeader ? header : NewRecord();
                string line = isHeader ? lines[i].Substring(HeaderLead.Length) : lines[i];
                try {
                    SetFromText(record, Cut(record, line));
                } catch (FixedWidthNonConformingRecordException e) {
                    throw new FixedWidthNonConformingRecordException("ERROR: line " + (i + 1) + ": " + e.Message, e);
                }
                if (!isHeader) records.Add(record);
            }
        }

        /// <summary>
        /// Enumerates the records in the order added
        /// </summary>
        public IEnumerator<FixedWidthRecord> GetEnumerator() {
            return records.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }

        private FixedWidthRecord NewRecord() {
            return new FixedWidthRecord(columns.Select(col => (Object)col.CleanCopy()).ToList());
        }

        private void CheckCount(int count) {
            if (count != columns.Count) {
                throw new FixedWidthException("ERROR: " + count + " values given for " + columns.Count + " columns");
            }
        }

        private static FixedWidthRecord SetFromText(FixedWidthRecord record, string[] values) {
            for (int i = 0; i < values.Length; i++) {
                dynamic col = record.Columns[i];
                string str = values[i].TrimEnd();
                if (str.Length == 0 && col.Nullable) {
                    col.ClearValue();
                } else if (str.Length == 0 || !col.TestConformance(str)) {
                    throw new FixedWidthNonConformingRecordException("ERROR: \"" + str + "\" does not conform to column \"" + col.Key + "\"");
                } else {
                    col.Value = col.StringToDataType.Invoke(str);
                }
            }
            return record;
        }

        private static string[] Cut(FixedWidthRecord record, string line) {
            int[] lengths = record.Columns.Select(col => (int)((dynamic)col).Length).ToArray();
            int width = lengths.Sum();
            if (line.Length != width) {
                throw new FixedWidthNonConformingRecordException("ERROR: length " + line.Length + " is not the record's length " + width);
            }
            string[] fields = new string[lengths.Length];
            for (int i = 0, start = 0; i < lengths.Length; start += lengths[i], i++) {
                fields[i] = line.Substring(start, lengths[i]);
            }
            return fields;
        }
    }
}
