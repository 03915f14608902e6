/*
 * Exercises each web job of the running service end to end over HTTP. The jobs covered are
 * configuration listing, zip and file import, export, draft revision and fixing, and the type,
 * mapping, grouping and comparing settings. Category filters, undo and redo, and the type and
 * logic catalogues are covered too. Each test imports its own configuration and uses only the ids
 * returned, because the shared process keeps every earlier import in one database. Small helpers
 * read fields out of JSON arrays and build request bodies.
 */
using System.Net;
using System.Text.Json.Nodes;
using Xunit;

namespace LorreVex.Setting.Tests;

/// <summary>
/// One test per web job, each on a configuration it imports itself.
/// </summary>
[Collection("web")]
public class WebJobTests
{
    private readonly SettingService _service;
    private readonly HttpClient _client;

    public WebJobTests(SettingService service)
    {
        _service = service;
        _client = service.Client;
    }

    /// <summary>
    /// Lists one string field from each item, in the order the service returned them. Callers apply
    /// Order where that order is not under test.
    /// </summary>
    private static string[] Values(JsonNode array, string name) => array.AsArray().Select(x => (string)x![name]!).ToArray();

    /// <summary>
    /// Single throws when the type and property pair is absent or repeated, which fails the test.
    /// </summary>
    private static JsonNode Find(JsonNode array, string typeKey, string propertyKey)
        => array.AsArray().Single(x => (string)x!["typeKey"] == typeKey && (string)x["propertyKey"] == propertyKey)!;

    /// <summary>
    /// Builds the body for the bulk enable and disable calls: the draft id plus a list of type and
    /// property key pairs.
    /// </summary>
    private static object Keys(string draftId, params (string type, string property)[] keys)
        => new { draftId, keys = keys.Select(x => new { typeKey = x.type, propertyKey = x.property }) };

    [Fact]
    public async Task Configurations_are_listed_and_give_their_revision_set()
    {
        var configuration = await _service.Import("listed");
        var id = (string)configuration["id"]!;

        // Other tests import into the same database, so the summary is found by id rather than by
        // position.
        var list = await _service.Get("settings/configurations");
        var summary = list.AsArray().Single(x => (string)x!["id"] == id)!;
        Assert.Equal("listed", (string)summary["name"]);
        Assert.Equal((string)configuration["customizeUtilityId"], (string)summary["customizeUtilityId"]);

        var revision = await _service.Get($"settings/configurations/{id}/revision");
        var version1 = await _service.Get($"settings/validation/{configuration["validationSettingId"]}/versions/1");
        // A fresh import's revision set points at version 1 of its validation setting, at revision
        // 1.
        Assert.Equal((string)version1["id"], (string)revision["validation"]!["draftId"]);
        Assert.Equal(1, (int)revision["validation"]!["revision"]!);
        Assert.NotNull(revision["customizeUtility"]);
        Assert.NotNull(revision["parameterFile"]);

        // An unknown configuration id gives 404.
        Assert.Equal(HttpStatusCode.NotFound, (await _client.GetAsync($"settings/configurations/{Guid.NewGuid()}/revision")).StatusCode);
    }

    [Fact]
    public async Task Import_of_a_zip_creates_a_configuration_with_a_new_draft()
    {
        var configuration = await _service.Import();

        Assert.NotNull((string)configuration["customizeUtilityId"]);
        Assert.NotNull((string)configuration["parameterFileId"]);
        var draft = configuration["validationSettingDraft"]!;
        Assert.Equal((string)configuration["validationSettingId"], (string)draft["masterId"]);
        // The draft created by import is based on version 1 and starts in DraftInitialState.
        Assert.Equal(1, (int)draft["baseVersion"]!);
        Assert.Equal("DraftInitialState", (string)draft["state"]);
    }

    [Fact]
    public async Task Import_of_files_reads_the_table_and_the_parameter_file()
    {
        var content = new MultipartFormDataContent
        {
            { new StringContent(TestData.Table), "customizeTable", "table.csv" },
            { new StringContent(TestData.Prm), "parameterFile", "in.prm" },
        };
        var configuration = await _service.Json(await _client.PostAsync("settings/importFiles", content));

        // importFiles takes no utility script, so the configuration has no utility id.
        Assert.Null((string)configuration["customizeUtilityId"]);
        Assert.NotNull((string)configuration["parameterFileId"]);
        var draftId = (string)configuration["validationSettingDraft"]!["id"]!;
        var comparing = await _service.Get($"settings/validation/draft/{draftId}/comparingSettings?typeKey=Face");
        Assert.Equal("Reference", (string)Find(comparing, "Face", "name")["executionType"]);
        var exported = TestData.Unzip(await _client.GetByteArrayAsync($"settings/export/{configuration["id"]}"));
        // The parameter file's key lines come back in the exported prm file.
        Assert.Contains("CustomizeFolder=C:\\work\\custom", exported["cadvalidator.prm"]);
    }

    [Fact]
    public async Task Export_returns_what_was_imported_or_edited()
    {
        var configuration = await _service.Import();
        var id = (string)configuration["id"]!;
        var draftId = (string)configuration["validationSettingDraft"]!["id"]!;

        var published = TestData.Unzip(await _client.GetByteArrayAsync($"settings/export/{id}"));
        // Export widens each row and adds yes after the execution type. area's filter 1, weight
        // must 2.5 and tolerance 0.05 land in the columns shown.
        Assert.Contains("Face,area,,Geometry,Double,1,must 2.5,compare,yes,,,,0.05,", published["customize_table.csv"]);
        Assert.Contains("Edge,color,,Attribute,String,,,,", published["customize_table.csv"]);
        Assert.Equal(TestData.Rb, published["customize_utility.rb"]);
        Assert.Equal("[GEOMDIFF]\r\nCustomizeFolder=C:\\work\\custom\r\nLevel=3\r\n", published["cadvalidator.prm"]);

        await _service.Send(HttpMethod.Put, "settings/validation/draft/comparingSettings",
            new { draftId, typeKey = "Edge", propertyKey = "color", executionType = "Reference" });
        // Draft export reads the draft's unfixed edit, color set to reference, and still returns
        // all three files.
        var drafted = TestData.Unzip(await _client.GetByteArrayAsync($"settings/draft/export/{id}?validationSettingDraftId={draftId}"));
        Assert.Contains("Edge,color,,Attribute,String,,,reference,", drafted["customize_table.csv"]);
        Assert.Equal(3, drafted.Count);

        // The utility script comes back unchanged. A configuration imported without a script gives
        // 404 on the same call.
        Assert.Equal(TestData.Rb, await _client.GetStringAsync($"settings/draft/exportCustomizeUtility/{id}"));
        var withoutUtility = await _service.Json(await _client.PostAsync("settings/importFiles", new MultipartFormDataContent
        {
            { new StringContent(TestData.Table), "customizeTable", "table.csv" },
            { new StringContent(TestData.Prm), "parameterFile", "in.prm" },
        }));
        Assert.Equal(HttpStatusCode.NotFound, (await _client.GetAsync($"settings/draft/exportCustomizeUtility/{withoutUtility["id"]}")).StatusCode);
    }

    [Fact]
    public async Task Drafts_are_created_revised_and_fixed_into_a_new_version()
    {
        var configuration = await _service.Import();
        var masterId = (string)configuration["validationSettingId"]!;

        var draft = await _service.Send(HttpMethod.Post, "settings/validation/draft", new { id = masterId });
        var draftId = (string)draft["id"]!;
        Assert.Equal(1, (int)draft["baseVersion"]!);
        // Version 1 is Fixed while the new draft is based on it.
        Assert.Equal("Fixed", (string)(await _service.Get($"settings/validation/{masterId}/versions/1"))["state"]);

        await _service.Send(HttpMethod.Post, "settings/validation/draft/types", new { draftId, typeKey = "Edge", isCompared = true });
        // PUT with no body adds a revision. After one edit the count is 1, and reading the draft
        // back reports the same.
        var revised = await _service.Json(await _client.PutAsync($"settings/draft/{draftId}/revision", null));
        Assert.Equal(1, (int)revised["revision"]!);
        Assert.Equal(1, (int)(await _service.Get($"settings/draft/{draftId}"))["revision"]!);

        // Fixing makes this draft version 2 and marks it Fixed. It returns a fresh draft based on
        // version 2.
        var saved = await _service.Send(HttpMethod.Put, "settings/draft/fix", new { draftId });
        Assert.True((bool)saved["success"]!);
        var newDraft = saved["draft"]!;
        Assert.Equal(2, (int)newDraft["baseVersion"]!);
        Assert.Equal(draftId, (string)(await _service.Get($"settings/validation/{masterId}/versions/2"))["id"]);
        Assert.Equal("Fixed", (string)(await _service.Get($"settings/draft/{draftId}"))["state"]);
        Assert.Equal(2, (int)(await _service.Get($"settings/draft/{newDraft["id"]}"))["baseVersion"]!);

        Assert.Equal(HttpStatusCode.NotFound, (await _client.GetAsync($"settings/draft/{Guid.NewGuid()}")).StatusCode);
    }

    [Fact]
    public async Task Element_type_settings_are_read_and_saved()
    {
        var draftId = (string)(await _service.Import())["validationSettingDraft"]!["id"]!;

        var types = await _service.Get($"settings/validation/draft/{draftId}/types");
        // Edge starts not compared, and its "-" row has an empty execution_type cell. Face's row
        // says compare.
        Assert.False((bool)types.AsArray().Single(x => (string)x!["typeKey"] == "Edge")!["isCompared"]!);
        Assert.True((bool)types.AsArray().Single(x => (string)x!["typeKey"] == "Face")!["isCompared"]!);

        var saved = await _service.Send(HttpMethod.Post, "settings/validation/draft/types", new { draftId, typeKey = "Edge", isCompared = true });
        Assert.True((bool)saved["isCompared"]!);
        types = await _service.Get($"settings/validation/draft/{draftId}/types");
        // With Edge switched on, every type is compared.
        Assert.All(types.AsArray(), x => Assert.True((bool)x!["isCompared"]!));
    }

    [Fact]
    public async Task Mapping_settings_are_read_saved_disabled_and_enabled()
    {
        var draftId = (string)(await _service.Import())["validationSettingDraft"]!["id"]!;

        var face = await _service.Get($"settings/validation/draft/{draftId}/mappingSettings?typeKey=Face");
        // must 2.5 gives a mandatory weight of 2.5. name's cell 1 gives an optional weight of 1.
        Assert.Equal(2.5m, (decimal)Find(face, "Face", "area")["weight"]!);
        Assert.True((bool)Find(face, "Face", "area")["mandatory"]!);
        Assert.False((bool)Find(face, "Face", "name")["mandatory"]!);
        // Adding propertyKey returns a single object instead of an array.
        var single = await _service.Get($"settings/validation/draft/{draftId}/mappingSettings?typeKey=Face&propertyKey=name");
        Assert.Equal(1m, (decimal)single["weight"]!);

        var ratio = (await _service.Get("logics/Score")).AsArray().Single(x => (string)x!["functionName"] == "score_ratio")!;
        // Saves Edge length with score_ratio and a tolerance of 0.2. The weight sent as 3 comes
        // back as 3.
        var saved = await _service.Send(HttpMethod.Put, "settings/validation/draft/mappingSettings", new
        {
            draftId, typeKey = "Edge", propertyKey = "length", weight = 3, mandatory = false, isEnabled = true,
            logicId = (string)ratio["id"], logicParameters = new[] { new { parameterName = "tolerance", value = "0.2" } },
        });
        Assert.Equal(3m, (decimal)saved["weight"]!);

        var disabled = await _service.Send(HttpMethod.Put, "settings/validation/draft/mappingSettings/disable", Keys(draftId, ("Face", "area"), ("Face", "name")));
        Assert.All(disabled.AsArray(), x => Assert.False((bool)x!["isEnabled"]!));
        // color's row has no mapping cell, and enabling it gives a setting with weight 1.
        var enabled = await _service.Send(HttpMethod.Put, "settings/validation/draft/mappingSettings/enable", Keys(draftId, ("Face", "area"), ("Edge", "color")));
        Assert.True((bool)Find(enabled, "Edge", "color")["isEnabled"]!);
        Assert.Equal(1m, (decimal)Find(enabled, "Edge", "color")["weight"]!);
        face = await _service.Get($"settings/validation/draft/{draftId}/mappingSettings?typeKey=Face");
        Assert.True((bool)Find(face, "Face", "area")["isEnabled"]!);
        // Only area was enabled again, so name stays disabled.
        Assert.False((bool)Find(face, "Face", "name")["isEnabled"]!);

        var snippets = await _service.Get($"settings/validation/draft/{draftId}/mappingSettingLogicSnippets?typeKey=Edge");
        // Each snippet writes the saved parameter value into the logic call. color shows
        // score_equal with just source and target.
        Assert.Equal("score_ratio(source, target, 0.2)", (string)snippets.AsArray().Single(x => (string)x!["propertyKey"] == "length")!["snippet"]);
        Assert.Equal("score_equal(source, target)", (string)snippets.AsArray().Single(x => (string)x!["propertyKey"] == "color")!["snippet"]);
        Assert.Equal(new[] { "color", "length" }, Values(snippets, "propertyKey").Order());

        // Without typeKey the mapping query is refused with 400.
        Assert.Equal(HttpStatusCode.BadRequest, (await _client.GetAsync($"settings/validation/draft/{draftId}/mappingSettings")).StatusCode);
    }

    [Fact]
    public async Task Grouping_settings_are_read_and_saved()
    {
        var draftId = (string)(await _service.Import())["validationSettingDraft"]!["id"]!;

        var area = await _service.Get($"settings/validation/draft/{draftId}/groupingSettings?typeKey=Face&propertyKey=area");
        Assert.True((bool)area["isEnabled"]!);

        // Each PUT changes only isEnabled for one property, whatever its previous value.
        await _service.Send(HttpMethod.Put, "settings/validation/draft/groupingSettings", new { draftId, typeKey = "Face", propertyKey = "area", isEnabled = false });
        await _service.Send(HttpMethod.Put, "settings/validation/draft/groupingSettings", new { draftId, typeKey = "Face", propertyKey = "name", isEnabled = true });
        var face = await _service.Get($"settings/validation/draft/{draftId}/groupingSettings?typeKey=Face");
        Assert.False((bool)Find(face, "Face", "area")["isEnabled"]!);
        Assert.True((bool)Find(face, "Face", "name")["isEnabled"]!);
    }

    [Fact]
    public async Task Comparing_settings_are_read_saved_disabled_and_enabled()
    {
        var draftId = (string)(await _service.Import())["validationSettingDraft"]!["id"]!;

        var face = await _service.Get($"settings/validation/draft/{draftId}/comparingSettings?typeKey=Face");
        Assert.Equal("Compare", (string)Find(face, "Face", "area")["executionType"]);
        // The 0.05 from area's compare_tolerance cell is the first parameter of its logic setting.
        Assert.Equal("0.05", (string)Find(face, "Face", "area")["logicSetting"]!["parameters"]![0]!["value"]);
        Assert.Equal("Reference", (string)Find(face, "Face", "name")["executionType"]);

        var equal = (await _service.Get("logics/Compare")).AsArray().Single(x => (string)x!["functionName"] == "equal?")!;
        var saved = await _service.Send(HttpMethod.Put, "settings/validation/draft/comparingSettings",
            new { draftId, typeKey = "Edge", propertyKey = "color", executionType = "Compare", logicId = (string)equal["id"], logicParameters = Array.Empty<object>() });
        Assert.Equal((string)equal["id"], (string)saved["logicSetting"]!["logicId"]);

        var disabled = await _service.Send(HttpMethod.Put, "settings/validation/draft/comparingSettings/disable", Keys(draftId, ("Face", "area"), ("Edge", "color")));
        // Disabling sets NotCompare on every listed setting.
        Assert.All(disabled.AsArray(), x => Assert.Equal("NotCompare", (string)x!["executionType"]));
        await _service.Send(HttpMethod.Put, "settings/validation/draft/comparingSettings/enable", Keys(draftId, ("Face", "area")));
        var area = await _service.Get($"settings/validation/draft/{draftId}/comparingSettings?typeKey=Face&propertyKey=area");
        Assert.Equal("Compare", (string)area["executionType"]);
        var color = await _service.Get($"settings/validation/draft/{draftId}/comparingSettings?typeKey=Edge&propertyKey=color");
        // Only area was in the enable call, so it returns to Compare and color stays NotCompare.
        Assert.Equal("NotCompare", (string)color["executionType"]);
    }

    [Fact]
    public async Task Category_comparison_filters_are_read_and_saved()
    {
        var draftId = (string)(await _service.Import())["validationSettingDraft"]!["id"]!;

        var filters = await _service.Get($"settings/validation/draft/{draftId}/categoryComparisonFilters");
        // One filter for each type and category that appears in the table, four here, all enabled
        // at first. Sorted because the order is not under test.
        Assert.Equal(new[] { "Edge:Attribute", "Edge:Geometry", "Face:Attribute", "Face:Geometry" },
            filters.AsArray().Select(x => $"{x!["typeKey"]}:{x["category"]}").Order());
        Assert.All(filters.AsArray(), x => Assert.True((bool)x!["isEnabled"]!));

        await _service.Send(HttpMethod.Put, "settings/validation/draft/categoryComparisonFilters", new { draftId, typeKey = "Face", category = "Geometry", isEnabled = false });
        filters = await _service.Get($"settings/validation/draft/{draftId}/categoryComparisonFilters");
        Assert.False((bool)filters.AsArray().Single(x => (string)x!["typeKey"] == "Face" && (string)x["category"] == "Geometry")!["isEnabled"]!);
        // Only Face Geometry changed, so three of the four filters stay enabled.
        Assert.Equal(3, filters.AsArray().Count(x => (bool)x!["isEnabled"]!));
    }

    [Fact]
    public async Task Undo_and_redo_bring_the_settings_back_to_the_chosen_event()
    {
        var draftId = (string)(await _service.Import())["validationSettingDraft"]!["id"]!;
        // Joins the disabled filters as type:category. The result is an empty string when every
        // filter is enabled.
        string FilterOf(JsonNode filters) => string.Join(",", filters.AsArray().Where(x => !(bool)x!["isEnabled"]!).Select(x => $"{x!["typeKey"]}:{x["category"]}"));

        await _service.Send(HttpMethod.Put, "settings/validation/draft/categoryComparisonFilters", new { draftId, typeKey = "Face", category = "Geometry", isEnabled = false });
        // Sequence of the first filter edit, used below as the undo and redo target.
        var filterEvent = (int)(await _service.Get($"settings/events/{draftId}/currentEvent"))["sequence"]!;
        await _service.Send(HttpMethod.Put, "settings/validation/draft/categoryComparisonFilters", new { draftId, typeKey = "Edge", category = "Attribute", isEnabled = false });
        var current = await _service.Get($"settings/events/{draftId}/currentEvent");
        Assert.Equal("Edge:Attribute", (string)current["uniqueKey"]);

        var undoable = await _service.Get($"settings/events/{draftId}/undoable");
        // Undoable events are listed newest first: the Edge edit, then the Face edit.
        Assert.Equal((int)current["sequence"]!, (int)undoable[0]!["sequence"]!);
        Assert.Equal(filterEvent, (int)undoable[1]!["sequence"]!);

        var undone = await _service.Send(HttpMethod.Put, "settings/validation/draft/undo", new { draftId, sequence = filterEvent });
        // Undoing to an event also undoes that event itself. The current sequence falls below it
        // and both filters are enabled again.
        Assert.True((int)undone["currentSequence"]! < filterEvent);
        Assert.Equal("", FilterOf(await _service.Get($"settings/validation/draft/{draftId}/categoryComparisonFilters")));
        var redoable = await _service.Get($"settings/events/{draftId}/redoable");
        // Redoable events are listed with the newest last, and the undone Face event is among
        // them.
        Assert.Equal((int)current["sequence"]!, (int)redoable.AsArray().Last()!["sequence"]!);
        Assert.Contains(filterEvent, redoable.AsArray().Select(x => (int)x!["sequence"]!));

        // Redoing to filterEvent reapplies events up to it only. Face:Geometry is disabled again
        // while Edge:Attribute stays enabled.
        await _service.Send(HttpMethod.Put, "settings/validation/draft/redo", new { draftId, sequence = filterEvent });
        Assert.Equal("Face:Geometry", FilterOf(await _service.Get($"settings/validation/draft/{draftId}/categoryComparisonFilters")));
    }

    [Fact]
    public async Task Element_type_catalogue_lists_types_and_properties()
    {
        await _service.Import();

        var types = await _service.Get("types");
        // The type list keeps table order: Face before Edge, and area before name. The single-type
        // and properties results are sorted before comparing.
        Assert.Equal(new[] { "Face", "Edge" }, Values(types, "key"));
        Assert.Equal(new[] { "area", "name" }, Values(types[0]!["properties"]!, "key"));
        var face = await _service.Get("types/Face");
        Assert.Equal(new[] { "area", "name" }, Values(face["properties"]!, "key").Order());
        var properties = await _service.Get("types/Edge/properties");
        Assert.Equal(new[] { "color", "length" }, Values(properties, "key").Order());
        Assert.Equal("Double", (string)properties.AsArray().Single(x => (string)x!["key"] == "length")!["valueType"]);

        // An unknown type key gives 404.
        Assert.Equal(HttpStatusCode.NotFound, (await _client.GetAsync("types/Vertex/properties")).StatusCode);
    }

    [Fact]
    public async Task Logic_catalogue_lists_seeded_logics_by_category()
    {
        var compare = await _service.Get("logics/Compare");
        // The seeded Compare logics exist without any import.
        Assert.Equal(new[] { "equal?", "near?" }, Values(compare, "functionName").Order());
        var near = compare.AsArray().Single(x => (string)x!["functionName"] == "near?")!;
        Assert.Equal("Double", (string)near["targetType"]);
        // Default values are strings; near?'s tolerance defaults to 0.01.
        Assert.Equal("0.01", (string)near["parameters"]!.AsArray().Single(x => (string)x!["parameterName"] == "tolerance")!["defaultValue"]);

        var unknown = await _client.GetAsync("logics/Bogus");
        Assert.Equal(HttpStatusCode.BadRequest, unknown.StatusCode);
        // An unknown category gives 400 with a message that mentions 'Compare'.
        Assert.Contains("'Compare'", await unknown.Content.ReadAsStringAsync());

        var simple = await _service.Get("simpleGroupingLogics");
        // The first simple grouping logic is the Near values preset, which has one Tolerance
        // parameter.
        Assert.Equal("Near values", (string)simple[0]!["displayName"]);
        Assert.Equal("Tolerance", (string)simple[0]!["parameters"]![0]!["displayName"]);
    }
}
