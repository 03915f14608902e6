/*
 * Runs the program's batch entry point in-process on temporary input files and checks the four
 * JavaScript cache files it writes. Each cache file is an assignment prefix followed by a JSON
 * array, and ReadCache strips the prefix and parses the array. The second test checks that a run
 * without an input table returns exit code 1 and creates no output folder.
 */
using System.Text.Json.Nodes;
using LorreVex.Setting.API;
using Xunit;

namespace LorreVex.Setting.Tests;

public class BatchTests
{
    /// <summary>
    /// Reads &lt;name&gt;.js from the folder, asserts that it begins with the given assignment
    /// prefix, and parses the rest as a JSON array. AsArray throws if the parsed value is not an
    /// array.
    /// </summary>
    private static JsonArray ReadCache(string folder, string name, string prefix)
    {
        var text = File.ReadAllText(Path.Combine(folder, name + ".js"));
        Assert.StartsWith(prefix, text);
        return JsonNode.Parse(text.Substring(prefix.Length))!.AsArray();
    }

    [Fact]
    public void Batch_writes_the_four_cache_files_from_the_input()
    {
        var folder = Directory.CreateTempSubdirectory("setting-batch").FullName;
        File.WriteAllText(Path.Combine(folder, "table.csv"), TestData.Table);
        File.WriteAllText(Path.Combine(folder, "in.prm"), TestData.Prm);
        var output = Path.Combine(folder, "out");

        // -i gives the customize table, -p the parameter file and -o the output folder, which does
        // not exist before the run.
        var code = Program.Main(new[] { "-i", Path.Combine(folder, "table.csv"), "-p", Path.Combine(folder, "in.prm"), "-o", output });

        Assert.Equal(0, code);
        var parameters = ReadCache(output, "parameterFile", "CV_PARAMETER_FILE_CACHE=");
        Assert.Contains(parameters, x => (string)x!["section"] == "GEOMDIFF" && (string)x["key"] == "CustomizeFolder" && (string)x["value"] == @"C:\work\custom");
        // Exactly two entries, because the Prm text holds two key lines, CustomizeFolder and
        // Level, under one section.
        Assert.Equal(2, parameters.Count);

        var types = ReadCache(output, "elementTypes", "CV_ELEMENT_TYPES_CACHE=");
        // Element types keep their order of first appearance in the table: Face before Edge, and
        // Edge's properties length then color.
        Assert.Equal(new[] { "Face", "Edge" }, types.Select(x => (string)x!["key"]));
        Assert.Equal(new[] { "length", "color" }, types[1]!["properties"]!.AsArray().Select(x => (string)x!["key"]));
        Assert.Equal("Double", (string)types[0]!["properties"]![0]!["valueType"]);

        var logics = ReadCache(output, "presetCompareLogics", "CV_PRESET_COMPARE_LOGICS_CACHE=");
        Assert.Contains(logics, x => (string)x!["functionName"] == "near?" && (string)x["targetType"] == "Double");

        var comparing = ReadCache(output, "comparingSettings", "CV_COMPARING_SETTING_CACHE=");
        // There are four property rows (area, name, length, color). The two "-" rows only carry
        // type-level cells.
        Assert.Equal(4, comparing.Count);
        var area = comparing.Single(x => (string)x!["typeKey"] == "Face" && (string)x["propertyKey"] == "area")!;
        Assert.Equal("Compare", (string)area["executionType"]);
        // The compare_tolerance cell 0.05, with an empty compare_logic cell, becomes the first
        // parameter of area's logic setting.
        Assert.Equal("0.05", (string)area["logicSetting"]!["parameters"]![0]!["value"]);
        Assert.Equal("Reference", (string)comparing.Single(x => (string)x!["propertyKey"] == "name")!["executionType"]);
    }

    [Fact]
    public void Batch_without_customize_table_returns_1()
    {
        var output = Path.Combine(Directory.CreateTempSubdirectory("setting-batch").FullName, "out");

        Assert.Equal(1, Program.Main(new[] { "-o", output }));
        Assert.False(Directory.Exists(output));
    }
}
