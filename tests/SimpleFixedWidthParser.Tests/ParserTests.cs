/*
 * Tests FixedWidthParser end to end over a ten-character line made of a four-wide Id column and a
 * six-wide letters-only Name column, built fresh by NewParser for each test. Tests that write or
 * read pass their own temporary file so they can seed or inspect it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SimpleFixedWidthParser;
using Xunit;

public class ParserTests {
    static FixedWidthParser NewParser(string file = null) {
        return new FixedWidthParser(file ?? Path.GetTempFileName(), new List<dynamic> {
            new FixedWidthColumn<int>("Id", 4, s => int.Parse(s), i => i.ToString(), s => int.TryParse(s, out _), false),
            new FixedWidthColumn<string>("Name", 6, s => s, s => s, s => s.All(char.IsLetter)),
        });
    }

    [Fact]
    public void AddsByNameInAnyOrderAndCase() {
        var parser = NewParser();
        parser.Add(new[] { "NAME", "id" }, new dynamic[] { "Ann", 1 });
        parser.Add(new[] { "Id" }, new dynamic[] { 2 });
        // Each value is padded on the right to its column width: Id 1 becomes "1" plus three
        // spaces (4 wide), and Name Ann becomes "Ann" plus three spaces (6 wide).
        Assert.Equal("1   Ann   ", parser[0].ToString());
        Assert.Null(parser[1].Name);
    }

    [Fact]
    public void AddsByPosition() {
        var parser = NewParser();
        parser.Add(new dynamic[] { 2, "Bob" });
        Assert.Equal(2, parser[0].Id);
        Assert.Equal("Bob", parser[0][1]);
    }

    [Fact]
    public void AddsFromText() {
        var parser = NewParser();
        // Text is trimmed at the end before it is tested, so "3  " parses as 3, and the empty Name
        // is expected to clear the column rather than fail conformance.
        parser.Add(new[] { "3  ", "Cy    " });
        parser.Add(new[] { "4", "" });
        Assert.Equal(3, parser[0].Id);
        Assert.Equal("Cy", parser[0].Name);
        Assert.Null(parser[1].Name);
    }

    [Fact]
    public void WritesHeaderAndRecordsAsFixedWidthLines() {
        string file = Path.GetTempFileName();
        var parser = NewParser(file);
        parser.Add(new dynamic[] { 1, "Ann" });
        parser.Add(new dynamic[] { 2, "Bob" });
        parser.HeaderLead = "H";
        parser.Header.Sequence = 7;
        parser.Header.DateTime = new DateTime(2020, 1, 2);
        parser.Write();
        // The header line is the lead "H", then Sequence 7 padded to 10, then the date as
        // yyyy-MM-dd, 21 characters in all.
        Assert.Equal(new[] { "H7         2020-01-02", "1   Ann   ", "2   Bob   " }, File.ReadAllLines(file));
    }

    [Fact]
    public void ReadsHeaderAndAppendsRecords() {
        string file = Path.GetTempFileName();
        File.WriteAllLines(file, new[] { "H9         2021-03-04", "5   Eve   ", "6         " });
        var parser = NewParser(file);
        parser.HeaderLead = "H";
        // This record is added before Read, which appends rather than replaces, so the expected Id
        // order is 1, 5, 6; the header line fills Header and adds no record.
        parser.Add(new dynamic[] { 1, "Ann" });
        parser.Read();
        Assert.Equal(new[] { 1, 5, 6 }, parser.Select(record => (int)record[0]));
        Assert.Equal("Eve", parser[1].Name);
        Assert.Null(parser[2].Name);
        Assert.Equal(9, parser.Header.Sequence);
        Assert.Equal(new DateTime(2021, 3, 4), parser.Header.DateTime);
    }

    [Fact]
    public void ClearEmptiesRecordsAndKeepsHeader() {
        var parser = NewParser();
        parser.Add(new dynamic[] { 1, "Ann" });
        parser.Header.Sequence = 3;
        parser.Clear();
        Assert.Empty(parser);
        Assert.Equal(3, parser.Header.Sequence);
    }

    [Fact]
    public void EnumeratesRecordsInOrder() {
        var parser = NewParser();
        parser.Add(new dynamic[] { 1, "Ann" });
        parser.Add(new dynamic[] { 2, "Bob" });
        var names = new List<string>();
        foreach (dynamic row in parser) names.Add(row.Name);
        Assert.Equal(new[] { "Ann", "Bob" }, names);
    }

    [Fact]
    public void FailedAddsThrowAndAddNothing() {
        var parser = NewParser();
        Assert.Throws<FixedWidthException>(() => parser.Add(new[] { "Id", "Nope" }, new dynamic[] { 1, "Ann" }));
        Assert.Throws<FixedWidthException>(() => parser.Add(new[] { "Id", "Name" }, new dynamic[] { 1 }));
        Assert.Throws<FixedWidthException>(() => parser.Add(new dynamic[] { 1 }));
        Assert.Throws<FixedWidthException>(() => parser.Add(new[] { "1" }));
        Assert.Throws<FormatException>(() => parser.Add(new dynamic[] { "abc", "Ann" }));
        var nonConforming = Assert.Throws<FixedWidthNonConformingRecordException>(() => parser.Add(new[] { "1", "ab1" }));
        Assert.Contains("\"ab1\"", nonConforming.Message);
        // The message quotes the column key in lower case, matching how Add by name compares keys
        // against lowered names.
        Assert.Contains("\"name\"", nonConforming.Message);
        // A lone space trims to empty, which the test expects the Id column to refuse instead of
        // clearing.
        Assert.Throws<FixedWidthNonConformingRecordException>(() => parser.Add(new[] { " ", "Ann" }));
        // Every failure above throws before records.Add, so nothing is kept.
        Assert.Empty(parser);
    }

    [Fact]
    public void ReadNamesTheLineOfABadLengthOrField() {
        string file = Path.GetTempFileName();
        File.WriteAllLines(file, new[] { "1   Ann   ", "2   Bob" });
        // The second line is 7 characters against the 10-character layout; Read wraps the error
        // with the one-based line number.
        Assert.Contains("line 2", Assert.Throws<FixedWidthNonConformingRecordException>(() => NewParser(file).Read()).Message);
        File.WriteAllLines(file, new[] { "x   Ann   " });
        Assert.Contains("line 1", Assert.Throws<FixedWidthNonConformingRecordException>(() => NewParser(file).Read()).Message);
    }
}
