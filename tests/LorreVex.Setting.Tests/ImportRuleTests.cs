/*
 * Imports a small customize table through the importFiles endpoint and checks how its cells become
 * mapping settings, comparing settings, CAD ids and exported rows. It also checks that only the
 * first of two drafts made from the same master can be fixed. Every class in the web collection
 * shares one SettingService process and database, so each test imports its own configuration and
 * uses only the ids that import returns.
 */
using System.Net;
using System.Text.Json.Nodes;
using Xunit;

namespace LorreVex.Setting.Tests;

/// <summary>
/// The customize table rules the import and export rest on, and the version conflict of a fix.
/// </summary>
[Collection("web")]
public class ImportRuleTests
{
    /// <summary>
    /// One row per case. area has a plain must and a preset logic. width has must with a weight and
    /// an internal execution type. depth has unreadable weight and execution cells. height has no
    /// mapping cell and no logic. name has a bare weight. The two Internal rows carry a version and
    /// a template name.
    /// </summary>
    private const string Rules =
        "element_type,property,resource_id,category,value_type,mapping_weight,execution_type,compare_tolerance,compare_logic\n" +
        "Face,-,RES_FACE,,,,compare,,\n" +
        "Face,area,,Geometry,Double,must,compare,0.2,\"near?(source, target, tolerance)\"\n" +
        "Face,width,,Geometry,Double,must 2.5,internal,,\"far?(source, target, tolerance)\"\n" +
        "Face,depth,,Geometry,Double,abc,bogus,0.3,\"far?(source, target, tolerance)\"\n" +
        "Face,height,,Geometry,Double,,compare,0.3,\n" +
        "Face,name,,Attribute,String,2.5,reference,,\n" +
        "Internal,version,EX1.2,,,,,,\n" +
        "Internal,template_name,12_34,,,,,,\n";

    private readonly SettingService _service;

    public ImportRuleTests(SettingService service)
    {
        _service = service;
    }

    /// <summary>
    /// Posts Rules and the shared parameter text as two form files named customizeTable and
    /// parameterFile, then returns the configuration JSON. Json asserts a 200 status before
    /// parsing.
    /// </summary>
    private async Task<JsonNode> ImportFiles()
    {
        var content = new MultipartFormDataContent
        {
            { new StringContent(Rules), "customizeTable", "rules.csv" },
            { new StringContent(TestData.Prm), "parameterFile", "in.prm" },
        };
        return await _service.Json(await _service.Client.PostAsync("settings/importFiles", content));
    }

    /// <summary>
    /// Single throws when the property key is absent or repeated, which fails the test at that
    /// point.
    /// </summary>
    private static JsonNode Property(JsonNode array, string propertyKey)
        => array.AsArray().Single(x => (string)x!["propertyKey"] == propertyKey)!;

    [Fact]
    public async Task Mapping_weight_cells_give_enabled_mandatory_and_weight()
    {
        var draftId = (string)(await ImportFiles())["validationSettingDraft"]!["id"]!;

        var mapping = await _service.Get($"settings/validation/draft/{draftId}/mappingSettings?typeKey=Face");
        // must -> mandatory with weight 0; must 2.5 -> mandatory 2.5; 2.5 -> optional 2.5;
        // unreadable text -> disabled; no mapping cell at all -> no setting.
        Assert.Equal((true, true, 0m), Read(Property(mapping, "area")));
        Assert.Equal((true, true, 2.5m), Read(Property(mapping, "width")));
        Assert.Equal((true, false, 2.5m), Read(Property(mapping, "name")));
        Assert.False((bool)Property(mapping, "depth")["isEnabled"]!);
        Assert.DoesNotContain(mapping.AsArray(), x => (string)x!["propertyKey"] == "height");

        static (bool, bool, decimal) Read(JsonNode x) => ((bool)x["isEnabled"]!, (bool)x["mandatory"]!, (decimal)x["weight"]!);
    }

    [Fact]
    public async Task Compare_cells_give_preset_default_or_raw_logic_and_execution_type()
    {
        var draftId = (string)(await ImportFiles())["validationSettingDraft"]!["id"]!;
        // The preset id is looked up in the seeded catalogue, so the assertions compare against
        // whatever id the service assigned to near?.
        var near = (await _service.Get("logics/Compare")).AsArray().Single(x => (string)x!["functionName"] == "near?")!;

        var comparing = await _service.Get($"settings/validation/draft/{draftId}/comparingSettings?typeKey=Face");
        var area = Property(comparing, "area");
        Assert.Equal("Compare", (string)area["executionType"]);
        Assert.Equal((string)near["id"], (string)area["logicSetting"]!["logicId"]);
        Assert.Equal("0.2", (string)area["logicSetting"]!["parameters"]![0]!["value"]);
        // An empty logic cell with a tolerance keeps the default logic with that tolerance.
        Assert.Equal((string)near["id"], (string)Property(comparing, "height")["logicSetting"]!["logicId"]);
        Assert.Equal("0.3", (string)Property(comparing, "height")["logicSetting"]!["parameters"]![0]!["value"]);
        // Text that no preset parses is kept raw, with the tolerance written into it.
        Assert.Equal("far?(source, target, 0.3)", (string)Property(comparing, "depth")["logicSetting"]!["rawSnippet"]);
        // width's text keeps the tolerance placeholder because its row has no compare_tolerance
        // cell to write into it.
        Assert.Equal("far?(source, target, tolerance)", (string)Property(comparing, "width")["logicSetting"]!["rawSnippet"]);
        // The cell internal maps to Internal. The cell bogus in depth's row ends up as NotCompare.
        Assert.Equal("Internal", (string)Property(comparing, "width")["executionType"]);
        Assert.Equal("NotCompare", (string)Property(comparing, "depth")["executionType"]);
        Assert.Equal("Reference", (string)Property(comparing, "name")["executionType"]);
    }

    [Fact]
    public async Task Internal_rows_give_cad_ids_and_come_back_on_export()
    {
        var configuration = await ImportFiles();
        var id = (string)configuration["id"]!;

        // The summary is found by id because the shared database holds every earlier import. The
        // template_name value 12_34 gives first model CAD id 12 and second model CAD id 34.
        var summary = (await _service.Get("settings/configurations")).AsArray().Single(x => (string)x!["id"] == id)!;
        Assert.Equal(("12", "34"), ((string)summary["firstModelCadId"]!, (string)summary["secondModelCadId"]!));

        var csv = TestData.Unzip(await _service.Client.GetByteArrayAsync($"settings/export/{id}"))["customize_table.csv"];
        // Export joins lines with CRLF and writes more columns than Rules, so cell positions
        // differ from the input. Index 0 is the header, and rows follow the order of Rules.
        var lines = csv.Split("\r\n");
        Assert.Equal("Face,-,RES_FACE,,,,,compare,yes,,,,,,,,,,,,,,,,", lines[1]);
        Assert.Equal("Face,area,,Geometry,Double,,must,compare,yes,,,,0.2,,,,,,,,,,,,", lines[2]);
        // depth exports with empty weight and execution cells and only its raw snippet, which
        // already has the tolerance 0.3 written into it.
        Assert.Equal("Face,depth,,Geometry,Double,,,,,,,,,,,,,,\"far?(source, target, 0.3)\",,,,,,", lines[4]);
        // Internal rows come back with their values unchanged, padded with empty columns.
        Assert.Equal("Internal,version,EX1.2,,,,,,,,,,,,,,,,,,,,,,", lines[7]);
        Assert.Equal("Internal,template_name,12_34,,,,,,,,,,,,,,,,,,,,,,", lines[8]);
    }

    [Fact]
    public async Task Grouping_cells_matching_a_preset_keep_their_tolerance_on_export()
    {
        const string table =
            "element_type,property,value_type,mapping_filter,execution_type,filter_grouping_tolerance,filter_compare_tolerance,filter_sort_logic_source,filter_sort_logic_target,filter_grouping_logic,filter_compare_logic\n" +
            "Face,-,,,compare,,,,,,\n" +
            "Face,area,Double,1,compare,0.05,0.05,by_value(value),by_value(value),\"near?(source, target, tolerance)\",\"near?(source, target, tolerance)\"\n";
        var content = new MultipartFormDataContent
        {
            { new StringContent(table), "customizeTable", "rules.csv" },
            { new StringContent(TestData.Prm), "parameterFile", "in.prm" },
        };
        var id = (string)(await _service.Json(await _service.Client.PostAsync("settings/importFiles", content)))["id"]!;

        // The four logics (the sort ones being the default) match the "Near values" preset, whose
        // Tolerance comes from the cells.
        var csv = TestData.Unzip(await _service.Client.GetByteArrayAsync($"settings/export/{id}"))["customize_table.csv"];
        // Only the start of the row is checked. The two 0.05 cells after yes show that both
        // tolerances were kept after matching the preset.
        Assert.StartsWith("Face,area,,,Double,1,,compare,yes,0.05,0.05,", csv.Split("\r\n")[2]);
    }

    [Fact]
    public async Task Fixing_a_second_draft_of_the_same_version_is_refused()
    {
        var masterId = (string)(await ImportFiles())["validationSettingId"]!;
        // Two drafts are opened from the same master before either is fixed.
        var first = (string)(await _service.Send(HttpMethod.Post, "settings/validation/draft", new { id = masterId }))["id"]!;
        var second = (string)(await _service.Send(HttpMethod.Post, "settings/validation/draft", new { id = masterId }))["id"]!;
        foreach (var draftId in new[] { first, second })
        {
            // Both drafts get the same edit, so they differ only in which one is fixed first.
            await _service.Send(HttpMethod.Post, "settings/validation/draft/types", new { draftId, typeKey = "Face", isCompared = false });
        }

        Assert.True((bool)(await _service.Send(HttpMethod.Put, "settings/draft/fix", new { draftId = first }))["success"]!);
        // The refusal comes back as a 200 response with success false and the refused draft, not
        // as an error status.
        var refused = await _service.Send(HttpMethod.Put, "settings/draft/fix", new { draftId = second });

        Assert.False((bool)refused["success"]!);
        Assert.Equal(second, (string)refused["draft"]!["id"]);
        Assert.Equal(first, (string)(await _service.Get($"settings/validation/{masterId}/versions/2"))["id"]);
        // Posted directly instead of through Send, because Send asserts a 200 status and this call
        // is expected to return 404.
        var unknownMaster = await _service.Client.PostAsync("settings/validation/draft",
            System.Net.Http.Json.JsonContent.Create(new { id = Guid.NewGuid() }));
        Assert.Equal(HttpStatusCode.NotFound, unknownMaster.StatusCode);
    }
}
