/*
 * Defines five typed fixed-width columns (each with a name, width and parse, format and validate
 * delegates) and hands them with a file name to a FixedWidthParser. It then adds three rows in
 * three forms (name/value pairs, values in column order, raw strings), sets a header, and calls
 * Write, Clear and Read in that order. Finally it prints each row and the first row by member name
 * and by position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Diagnostics;

namespace SimpleFixedWidthParser
{
    class Example
    {
        static void Main(string[] args)
        {
            // These are only out targets for the TryParse validators; their values are discarded
            // and only the bool result is used.
            int dummyInt;
            long dummyLong;
            DateTime dummyDate;

            // Matches any non-digit, so Replace with "" turns "(555) 382-9155" into "5553829155"
            // before parsing.
            Regex digitsOnly = new Regex(@"[^\d]");
            string fileName = "fixed-width-file.txt";

            FixedWidthParser parser;
            // The columns have different generic type arguments, so a dynamic list is what lets
            // them share one list.
            List<dynamic> columns = new List<dynamic>();

            columns.Add(new FixedWidthColumn<int>("PersonId", 10,
                (string dataString) => int.Parse(dataString),
                (int data) =>  data.ToString(),
                (string stringToTest) => int.TryParse(stringToTest, out dummyInt),
                true));

            columns.Add(new FixedWidthColumn<string>("First", 10,
                (string dataString) => dataString,
                (string data) => data,
                (string stringToTest) => true,
                true));

            columns.Add(new FixedWidthColumn<string>("Last", 10,
                (string dataString) => dataString,
                (string data) => data,
                (string stringToTest) => true,
                true));

            // Width 14 fits the formatted phone: 5553829155 formats as "(555) 382-9155", which is
            // 14 characters.
            columns.Add(new FixedWidthColumn<long>("Phone", 14,
                (string dataString) => long.Parse(digitsOnly.Replace(dataString,"")),
                (long data) => String.Format("{0:(###) ###-####}", data),
                (string stringToTest) => long.TryParse(digitsOnly.Replace(stringToTest, ""), out dummyLong),
                true));

            // The date is written as yyyy-MM-dd (10 characters) but read back with the
            // culture-dependent DateTime.Parse.
            columns.Add(new FixedWidthColumn<DateTime>("Date", 14,
                (dataString) => DateTime.Parse(dataString),
                (DateTime data) => data.ToString("yyyy-MM-dd"),
                (string stringToTest) => DateTime.TryParse(stringToTest, out dummyDate),
                true));

            parser = new FixedWidthParser(fileName, columns);

            //Add using name, value pairs
            parser.Add(new string[] { "Phone", "PersonId", "Last", "First", "Date" },
                                    new dynamic[] { 5553829155, 1, "Henry", "John", new DateTime(2015,12,6) });

            //Add using values
            parser.Add(new dynamic[] { 2, "Jill", "Hilltop", 3333255784, new DateTime(2015, 12, 6) });

            //Add using strings
            parser.Add(new string[] { "3", "Johnny", "Appleseed", "7777777777", "2015-12-06" });

            //Add Header
            parser.HeaderLead = "H";

            parser.Header.Sequence = 5;
            parser.Header.DateTime = new DateTime(2015, 12, 6);

            //Write data to disk
            parser.Write();
            parser.Clear();

            //Read data from disk
            parser.Read();


            // Each row is dynamic, so members such as row.PersonId are bound at run time, and a
            // misspelled name fails only when it runs.
            foreach(dynamic row in parser)
            {
                Console.WriteLine("PersonID: {0} First: {1} Last: {2} Phone: {3} Date: {4}", row.PersonId, row.First, row.Last, row.Phone, row.Date);
            }

            Console.WriteLine(parser[0].PersonId);
            // This reads the first row's value by position instead of by name.
            Console.WriteLine(parser[0][0]);

            // The pause runs only under a debugger, which keeps the console window open there.
            if (Debugger.IsAttached)
            {
                Console.WriteLine("Press any key to continue...");
                Console.ReadKey();
            }                
        }// END Main      

    }//END class Example
}//END namespace SimpleFixedWidthParser
