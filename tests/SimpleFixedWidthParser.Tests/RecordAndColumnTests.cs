/*
 * Tests FixedWidthRecord and FixedWidthColumn directly, without a parser: IntColumn builds a
 * four-wide int column from an explicit list of conformance tests, and NewRecord wraps any columns
 * in a record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleFixedWidthParser;
using Xunit;

public class RecordAndColumnTests {
    static FixedWidthColumn<int> IntColumn(List<Func<string, bool>> tests) {
        return new FixedWidthColumn<int>("Id", 4, s => int.Parse(s), i => i.ToString(), tests);
    }

    static FixedWidthRecord NewRecord(params object[] columns) {
        return new FixedWidthRecord(columns.ToList());
    }

    [Fact]
    public void TooWideValueFailsToString() {
        var record = NewRecord(new FixedWidthColumn<string>("Name", 3, s => s, s => s, s => true));
        ((dynamic)record).Name = "Anna";
        // Anna is four characters for a three-wide column, so the test expects TryToString to fail
        // with a null line and a message naming the width, and ToString to throw.
        Assert.False(record.TryToString(out string line, out string message));
        Assert.Null(line);
        Assert.Contains("3", message);
        Assert.Throws<FixedWidthException>(() => record.ToString());
    }

    [Fact]
    public void GetsAndSetsByNameInAnyCaseAndRaisesWhenAColumnRefuses() {
        dynamic record = NewRecord(IntColumn(new List<Func<string, bool>>()),
            new FixedWidthColumn<object>("Any", 3, s => s, o => o.ToString(), s => true));
        // The test expects the long 5L to be stored as int 5 and the name lookup to ignore case.
        record.ID = 5L;
        Assert.Equal(5, record.id);
        Assert.Throws<ArgumentException>(() => { record.Any = "x"; });
    }

    [Fact]
    public void EqualRecordsWithANullColumnHashAlike() {
        var column = new FixedWidthColumn<string>("Name", 3, s => s, s => s, s => true);
        var first = NewRecord(column.CleanCopy());
        var second = NewRecord(column.CleanCopy());
        // Both copies leave Name null, and the test expects them to compare and hash equal.
        Assert.Equal(first, second);
        Assert.Equal(first.GetHashCode(), second.GetHashCode());
    }

    [Fact]
    public void TrySetValueTakesNullAndConvertsOthers() {
        var column = IntColumn(new List<Func<string, bool>>());
        Assert.True(column.TrySetValue(7L, out string message));
        Assert.IsType<int>(column.Value);
        Assert.True(column.TrySetValue(null, out message));
        Assert.True(column.IsNull);
        Assert.Null(column.Value);
    }

    [Fact]
    public void ClearValueLeavesColumnNull() {
        var column = IntColumn(new List<Func<string, bool>>());
        column.Value = 0;
        column.ClearValue();
        Assert.True(column.IsNull);
    }

    [Fact]
    public void TestConformanceNeedsEveryTest() {
        var column = IntColumn(new List<Func<string, bool>> { s => s.Length < 3, s => s.All(char.IsDigit) });
        // TestConformance passes only when every test passes: "123" fails the length test, "1a"
        // the digit test.
        Assert.True(column.TestConformance("12"));
        Assert.False(column.TestConformance("123"));
        Assert.False(column.TestConformance("1a"));
    }

    [Fact]
    public void CleanCopyEqualsOnlyAnUnsetOriginal() {
        var column = IntColumn(new List<Func<string, bool>>());
        var copy = column.CleanCopy();
        // A clean copy equals its original only while the original is unset.
        Assert.Equal(column, copy);
        column.Value = 1;
        Assert.NotEqual(column, copy);
    }
}
