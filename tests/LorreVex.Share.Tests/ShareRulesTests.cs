/*
 * Exercises shared utilities through xUnit facts: lookup on an Enumeration subclass, round trips
 * through the array value converters and SerializeFuncs, list comparison with and without order,
 * connection ownership in DbConnectionWrapper, and key replacement in IniFile. Each fact builds
 * its own inputs, but one sets the static DbConnectionWrapper.ConnectionString, which stays set
 * for the rest of the process.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using LorreVex.Share.API.Application;
using LorreVex.Share.API.Queries;
using LorreVex.Share.Domain;
using LorreVex.Share.Utils;
using LorreVex.Share.Utils.ValueConverter;
using Microsoft.Data.Sqlite;
using Xunit;

namespace LorreVex.Share.Tests
{
    public class ShareRulesTests
    {
        /// <summary>
        /// Gives the lookup test two instances with known ids and names.
        /// </summary>
        private class Colour : Enumeration
        {
            public static Colour Red = new Colour(1, "Red");
            public static readonly Colour Blue = new Colour(2, "Blue");
            public Colour(int id, string name) : base(id, name) { }
        }

        [Fact]
        public void Enumeration_finds_the_declared_instances_and_throws_on_an_unknown_name()
        {
            // GetAll is expected to return the declared instances in declaration order, Red then
            // Blue.
            Assert.Equal(new[] { Colour.Red, Colour.Blue }, Enumeration.GetAll<Colour>());
            Assert.Same(Colour.Blue, Enumeration.FromValue<Colour>(2));
            Assert.Same(Colour.Red, Enumeration.FromDisplayName<Colour>("Red"));
            // Display-name lookup is case sensitive, so "red" matches nothing and must throw.
            Assert.Throws<InvalidOperationException>(() => Enumeration.FromDisplayName<Colour>("red"));
        }

        [Fact]
        public void Array_columns_read_back_what_the_converters_wrote()
        {
            // The strings hold a comma, a space and embedded quotes, and the doubles include 1e-17
            // and a negative, so a plain split or a lossy number format would break the round
            // trip.
            var strings = new List<string> { "a, b", "c \"d\"" };
            var doubles = new List<double> { 0.1, 1e-17, -3 };
            var text = (string)new StringArrayValueConverter().ConvertToProvider(strings);
            var numbers = (string)new DoubleArrayValueConverter().ConvertToProvider(doubles);
            Assert.Equal(strings, SerializeFuncs.StringArrayFrom(text));
            Assert.Equal(doubles, SerializeFuncs.DoubleArrayFrom(numbers));
            // A null column reads back as an empty list, not null.
            Assert.Empty(SerializeFuncs.StringArrayFrom(null));
        }

        [Fact]
        public void ListEquals_handles_nulls_and_compares_as_multisets_when_order_is_ignored()
        {
            List<int> none = null;
            Assert.True(none.ListEquals(null, false));
            Assert.False(none.ListEquals(new List<int>(), false));
            // With order kept, [1,2] and [2,1] differ.
            Assert.False(new List<int> { 1, 2 }.ListEquals(new List<int> { 2, 1 }, false));
            Assert.True(new List<int> { 1, 2, 2 }.ListEquals(new List<int> { 2, 1, 2 }, true));
            // Ignoring order still counts duplicates, so [1,1,2] and [1,2,2] differ although they
            // share the same distinct values.
            Assert.False(new List<int> { 1, 1, 2 }.ListEquals(new List<int> { 1, 2, 2 }, true));
        }

        [Fact]
        public void DbConnectionWrapper_closes_only_the_connection_it_opened()
        {
            using var own = new SqliteConnection("Data Source=:memory:");
            own.Open();
            // A wrapper given an open connection uses that same object and leaves it open on
            // dispose.
            using (var wrapper = new DbConnectionWrapper(own))
            {
                Assert.Same(own, wrapper.Connection);
            }
            Assert.Equal(System.Data.ConnectionState.Open, own.State);

            // Passing null makes the wrapper open its own connection from this static string, and
            // that connection is closed on dispose.
            DbConnectionWrapper.ConnectionString = "Data Source=:memory:";
            var wrapped = new DbConnectionWrapper(null);
            Assert.Equal(System.Data.ConnectionState.Open, wrapped.Connection.State);
            wrapped.Dispose();
            Assert.Equal(System.Data.ConnectionState.Closed, wrapped.Connection.State);
        }

        [Fact]
        public void IniFile_replaces_keys_without_regard_to_case_and_keeps_the_rest()
        {
            var input = Path.GetTempFileName();
            var output = Path.GetTempFileName();
            File.WriteAllText(input, "; profile\n[GeomDiff]\ncustomizefolder=old\nTolerance=0.1\n[OTHER]\nx=1\n");
            var ini = new IniFile();
            ini.Read(input, Encoding.UTF8);
            // Section and key match ignoring case, and the replaced line takes the key's casing
            // given here; a new section goes at the end, while the comment and other keys stay in
            // place.
            ini.SetConfig("GEOMDIFF", "CustomizeFolder", "/new");
            ini.SetConfig("NEW", "Key", "v");
            ini.Write(output, Encoding.UTF8);
            Assert.Equal(new[] { "; profile", "[GeomDiff]", "CustomizeFolder=/new", "Tolerance=0.1", "[OTHER]", "x=1", "[NEW]", "Key=v" },
                File.ReadAllLines(output));
        }
    }
}
