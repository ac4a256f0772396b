/*
 * Xunit tests of ParameterConstraint<double> that check how the count of trailing values decides
 * between a range and a value list, and how RangeToString formats each case.
 */
using Xunit;

namespace Vector.FileEditors.LINConsistencyChecker.Tests
{
    public class ParameterConstraintTests
    {
        [Fact]
        public void ClosedRangeAcceptsBothEndsAndPrintsUnit()
        {
            // Two trailing values give an inclusive range, so 1 and 125 pass while 126 fails, and
            // the unit follows in brackets.
            var range = new ParameterConstraint<double>(0, "NAD", true, "byte", 1.0, 125.0);
            Assert.True(range.Validate(1));
            Assert.True(range.Validate(125));
            Assert.False(range.Validate(126));
            Assert.Equal("1..125 [byte]", range.RangeToString());
        }

        [Fact]
        public void ValueListAcceptsOnlyItsValues()
        {
            // Three values form a list, so 12 is rejected even though it lies between 8 and 24.
            var list = new ParameterConstraint<double>(0, "size", true, null, 8.0, 16.0, 24.0);
            Assert.True(list.Validate(16));
            Assert.False(list.Validate(12));
            Assert.Equal("8, 16, 24", list.RangeToString());
        }

        [Fact]
        public void TwoValueListIsTakenAsRange()
        {
            // A two-element array also becomes a range, leaving allowedValues null.
            var pair = new ParameterConstraint<double>(0, "id", true, null, new[] { 0.0, 59.0 });
            Assert.Null(pair.allowedValues);
            Assert.True(pair.Validate(30));
        }

        [Fact]
        public void P2minRangePrintsExclusiveUpperBound()
        {
            // With this name, the upper bound is printed as exclusive.
            var p2min = new ParameterConstraint<double>(0, "P2minAsOf21", true, "ms", 0.0, 1000.0);
            Assert.Equal("0 <= P2min < 1000 [ms]", p2min.RangeToString());
        }
    }
}
