using Microsoft.CSharp.RuntimeBinder;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;

namespace SimpleFixedWidthParser {
    /// <summary>
    /// A class which represents a single record in a fixed width file. Properties will be highly dynamic.
    /// Exceptions will be raised if formatting or type changing fails.
    /// </summary>
    public class FixedWidthRecord : DynamicObject {

        /// <summary>
        /// List containing all string columns for this fixed width record
        /// </summary>
        public List<Object> Columns { get; private set; }

        /// <summary>
        /// Method to grab value of column using index value
        /// </summary>
        /// <param name="index">Index of column - must be in list of columns for this record - no bound checks
        /// performed</param>
        /// <returns></returns>
        public Object this[int index] {
            get {
                // Reads the column's Value even when the column is null; the List indexer throws
                // on an out-of-range index.
                return ((dynamic)Columns[index]).Value;
            }
            set {
                ((dynamic)Columns[index]).Value = value;
            }
        }


        /// <summary>
        /// Default constructor taking list of columns
        /// </summary>
        /// <param name="columns"></param>
        public FixedWidthRecord(List<Object> columns) {
            // The list is stored by reference, so later changes to the caller's list show up in
            // this record.
            Columns = columns;
        }

        /// <summary>
        /// Implementation of the dynamic member property getter
        /// </summary>
        /// <param name="binder"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public override bool TryGetMember(GetMemberBinder binder, out object result) {
            foreach(Object col in Columns) {
                // A column matches only when its Key equals the member name lowercased, so lookup
                // ignores case only for columns whose keys are stored in lowercase.
                if((((dynamic)col).Key == binder.Name.ToLower())) {
                    if(((dynamic)col).IsNull) {
                        result = null;
                        return true;
                    } else {
                        result = ((dynamic)col).Value;
                        return true;
                    }
                }
            }
            result = null;
            return false;
        }

        /// <summary>
        /// Implementation to set the value to a column, referenced by name in a case insensitive manner
        /// </summary>
        /// <param name="binder"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override bool TrySetMember(SetMemberBinder binder, object value) {
            String message;
            // The value is set only when exactly one column matches; no match or duplicate keys
            // return false, which makes the dynamic binder throw at the call site.
            var cols = Columns.Where(col => ((((dynamic)col).Key == binder.Name.ToLower()))).ToList();
            if(cols.Count == 1) {
                foreach(dynamic column in Columns) {
                    if(column.Key.ToLower() == binder.Name.ToLower()) {
                        // A value the column cannot accept becomes an ArgumentException carrying
                        // the column's own message, not a false return.
                        if (!column.TrySetValue(value, out message)) {
                            throw new ArgumentException(message);
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Gets a string version of the entire fixed width line for this record. Throws exceptions on
        /// ill-formatted records (e.g., string column size exceeds declared length of column in record
        /// schema)
        /// </summary>
        /// <returns></returns>
        public override string ToString() {
            String returnString, message;
            // ToString throws a FixedWidthException, while TryToString reports the same failure
            // through its message.
            if (TryToString(out returnString, out message)) return returnString;
            else throw new FixedWidthException(message);
        }

        public bool TryToString(out String returnString, out String message) {
            returnString = "";
            foreach(dynamic col in Columns) {
                string str = "";
                // A null column is written as spaces only, filling its full width.
                if (!col.IsNull) {
                    str = col.DataTypeToString.Invoke(col.Value);
                }
                // This builds a left-aligned format such as "{0,-5}", so "ab" in a 5-wide column
                // becomes "ab   ". Longer strings are never cut, which is why the length check
                // below is needed.
                string format = "{0,-" + (col.Length) + "}";
                string result = String.Format(format, str);
                // The first column that overflows stops the build, and no partial line is
                // returned.
                if (result.Length > col.Length) {
                    message = "ERROR: formatted column \"" + result + "\" is larger than column defintion allowed length of " + col.Length;
                    returnString = null;
                    return false;
                }

                // Columns are joined in list order with no separator, so list order is the field
                // layout of the line.
                returnString = returnString + result;
            }
            message = "Successfully returned string";
            return true;
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj) {
            if (obj == null) return false;
            FixedWidthRecord record = obj as FixedWidthRecord;
            if (record == null) return false;
            // Records with different column counts are never equal, and columns are compared by
            // position, so the same columns in another order are unequal.
            if (record.Columns.Count != this.Columns.Count) return false;
            // same number of columns, check if each column is the same - first one breaks check
            for (int i = 0; i < this.Columns.Count; i++) {
                dynamic thisCol = this.Columns[i];
                dynamic otherCol = record.Columns[i];
                if (!thisCol.Equals(otherCol)) return false;
            }
            // else all is good
            return true;
        }

        /// <summary>
        /// Gets hash code for this by generating string representation of each column's key and value
        /// and generating a hash code from that value
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode() {
            var str = "";
            foreach (dynamic column in Columns) {
                str += column.Key + column.Value?.ToString();
            }
            return str.GetHashCode();
        }
    }
}
