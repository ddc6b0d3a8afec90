/*
 * Describes one typed column of a fixed-width record: a lower-cased key, a width, a nullability
 * flag, converters between strings and T, string conformance tests and a current value. Values
 * enter through TrySetValue, which converts input to T with Convert.ChangeType. A separate
 * valueSet flag records whether a real value is held, so the stored default(T) is never reported
 * as data. CleanCopy produces an unset column with the same settings.
 */
using System;
using System.Collections.Generic;

namespace SimpleFixedWidthParser
{
    class FixedWidthColumn<T>
    {
        /// <summary>
        /// False whenever the column holds no real value; IsNull and the Value getter read it
        /// instead of testing the stored value.
        /// </summary>
        bool valueSet;
        object value;
        public string Key { get; private set; }
        public dynamic Value
            {
            get
            {
                // An unset column reads as null even when T is a value type, so an unset int
                // column gives null, not 0.
                if (IsNull)
                    {
                    return null;
                    }
                return value;
                }
            set
            {
                // Setting through the property turns a false result from TrySetValue into an
                // ArgumentException carrying the same message.
                if (!TrySetValue(value, out string message))
                    {
                    throw new ArgumentException(message);
                    }
                }
            }

        public bool TrySetValue(dynamic value, out string message)
            {
            

            // Null clears the column but still counts as success; the caller only gets a warning
            // message back.
            if (value == null)
                {
                this.value = default(T);
                valueSet = false;
                message = "Warning: null value set.";
                return true;
                }

            // For example, with T as int, "42" becomes the int 42. Input that ChangeType cannot
            // convert throws from this call rather than reaching the false branch below.
            T convertedValue = Convert.ChangeType(value, ColumnType);

            if (ColumnType==convertedValue.GetType())
                {
                message = "Successfully set value";
                valueSet = true;
                this.value = convertedValue;
                return true;
                }
            else
                {
                message = "ERROR: value \"" + value + "\" with type \"" + value.GetType().ToString() + "\" does not match columnn type \"" + ColumnType.ToString() + "\"";
                return false;
                }
            
            }


        public int Length { get; set; }
        public bool Nullable { get; set; }
        public bool IsNull => !valueSet;

        public List<Func<string, bool>> ConformanceTests { get; set; }
        public Func<string, T> StringToDataType { get; set; }
        public Func<T, string> DataTypeToString { get; set; }
        public Type ColumnType => typeof(T);


        public void ClearValue()
            {
            // For value types default(T) is not null, so the setter marks the column as set; the
            // next line resets that.
            Value = default(T);
            valueSet = false;
            }

        public bool TestConformance(string stringToTest)
            {
            // Tests run in list order and stop at the first failure; an empty list passes any
            // string.
            foreach (Func<string,bool> test in ConformanceTests)
                {
                if (!test(stringToTest)) return false;
                }

            return true;
            }
        

        public FixedWidthColumn(string key, int length, Func<string,T> conversionFromStringToDataType, Func<T,string> conversionFromDataToString, Func<string,bool> conformanceTest, bool nullable = true)
            {
            // Lower-casing here lets keys match regardless of the caller's casing.
            Key = key.ToLower();
            Length = length;
            StringToDataType = conversionFromStringToDataType;
            DataTypeToString = conversionFromDataToString;
            ConformanceTests = new List<Func<string, bool>>() { conformanceTest };
            Nullable = nullable;
            value = default(T);
            valueSet = false;
            }

        public FixedWidthColumn(string key, int length, Func<string, T> conversionFromStringToDataType, Func<T, string> conversionFromDataToString, List<Func<string, bool>> conformanceTests, bool nullable = true)
            {
            valueSet = false;
            Key = key.ToLower();
            Length = length;
            StringToDataType = conversionFromStringToDataType;
            DataTypeToString = conversionFromDataToString;
            // Stores the given list itself, so later changes to that list change this column's
            // tests.
            ConformanceTests = conformanceTests;
            Nullable = nullable;
            value = default(T);
            }

        public FixedWidthColumn<T> CleanCopy()
            {
            // The copy starts unset but shares the same test list and delegate instances as this
            // column.
            return new FixedWidthColumn<T>(Key, Length, StringToDataType, DataTypeToString,ConformanceTests,Nullable);
            }


        public override bool Equals(object obj)
            {
            if (obj == null)
                return false;

            FixedWidthColumn<T> objAsColumn = obj as FixedWidthColumn<T>;

            if (objAsColumn == null)
                return false;
            else
                {
                // Lists and delegates are compared by reference, so two columns match only if they
                // share those same instances, as CleanCopy copies do.
                if (Key.ToLower() == objAsColumn.Key.ToLower() && object.Equals(Value, objAsColumn.Value) && Length.Equals(objAsColumn.Length) && Nullable.Equals(objAsColumn.Nullable)&& ConformanceTests.Equals(objAsColumn.ConformanceTests) && StringToDataType.Equals(objAsColumn.StringToDataType) && DataTypeToString.Equals(objAsColumn.DataTypeToString))
                    {
                    return true;
                    }
                else return false;
                }
            }

        public override int GetHashCode()
            {
            // Combines only key, value text and length, all of which Equals also checks.
            return (Key + Value?.ToString() + Length.ToString()).GetHashCode();
            }
    }
}
