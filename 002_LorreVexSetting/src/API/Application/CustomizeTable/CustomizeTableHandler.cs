/*
 * Produces and reads a CSV customize table for a validation configuration. Export first writes
 * every registered element type into a WritingNote. It then records the first-model extraction
 * setting, the second-model extraction setting and the validation setting, each as a master with a
 * chosen draft. ExportImpl then has each setting handler add its part to the note, and WriteCsv
 * serializes the note. Import works the other way: it parses the records, builds three new masters
 * and their drafts through a ReadingNote, and routes each row to type handlers or property
 * handlers. It then fixes the drafts, registers them as versions and saves everything in one unit
 * of work.
 */
using CsvHelper;
using CsvHelper.Configuration;
using LorreVex.Setting.Domain.ComparingSettingAggregate;
using LorreVex.Setting.Domain.DraftAggregate;
using LorreVex.Setting.Domain.ElementTypeAggregate;
using LorreVex.Setting.Domain.ExtractionSettingMasterAggregate;
using LorreVex.Setting.Domain.ValidationConfigurationAggregate;
using LorreVex.Setting.Domain.ValidationSettingMasterAggregate;
using LorreVex.Setting.Infrastructure;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System.Globalization;
using System.Text.RegularExpressions;

namespace LorreVex.Setting.API.Application.CustomizeTable;

public class CustomizeTableHandler
{
	/// <summary>
	/// Each dependency is required; a null argument throws ArgumentNullException naming that
	/// parameter.
	/// </summary>
	public CustomizeTableHandler(
		SettingContext context,
		IDraftRepository draftRepository,
		IElementTypeRepository elementTypeRepository,
		IValidationConfigurationRepository configurationRepository,
		IValidationSettingMasterRepository validationSettingMasterRepository,
		IExtractionSettingMasterRepository extractionSettingMasterRepository,
		ElementTypeHandler elementTypeHandler,
		ElementTypeSettingHandler validationTypeSettingHandler,
		GroupingSettingHandler groupingSettingHandler,
		MappingSettingHandler mappingSettingHandler,
		ComparingSettingHandler comparingSettingHandler,
		ElementTypeExtractionSettingHandler elementTypeExtractionSettingHandler,
		PropertyExtractionSettingHandler propertyExtractionSettingHandler,
		CategoryComparisonFilterHandler categoryComparisonFilterHandler,
		ILogger<CustomizeTableHandler> logger)
	{
		_context = context ?? throw new ArgumentNullException(nameof(context));
		_draftRepository = draftRepository ?? throw new ArgumentNullException(nameof(draftRepository));
		_elementTypeRepository = elementTypeRepository ?? throw new ArgumentNullException(nameof(elementTypeRepository));
		_configurationRepository = configurationRepository ?? throw new ArgumentNullException(nameof(configurationRepository));
		_validationSettingMasterRepository = validationSettingMasterRepository ?? throw new ArgumentNullException(nameof(validationSettingMasterRepository));
		_extractionSettingMasterRepository = extractionSettingMasterRepository ?? throw new ArgumentNullException(nameof(extractionSettingMasterRepository));
		_elementTypeHandler = elementTypeHandler ?? throw new ArgumentNullException(nameof(elementTypeHandler));
		_validationTypeSettingHandler = validationTypeSettingHandler ?? throw new ArgumentNullException(nameof(validationTypeSettingHandler));
		_groupingSettingHandler = groupingSettingHandler ?? throw new ArgumentNullException(nameof(groupingSettingHandler));
		_mappingSettingHandler = mappingSettingHandler ?? throw new ArgumentNullException(nameof(mappingSettingHandler));
		_comparingSettingHandler = comparingSettingHandler ?? throw new ArgumentNullException(nameof(comparingSettingHandler));
		_elementTypeExtractionSettingHandler = elementTypeExtractionSettingHandler ?? throw new ArgumentNullException(nameof(elementTypeExtractionSettingHandler));
		_propertyExtractionSettingHandler = propertyExtractionSettingHandler ?? throw new ArgumentNullException(nameof(propertyExtractionSettingHandler));
		_categoryComparisonFilterHandler = categoryComparisonFilterHandler ?? throw new ArgumentNullException(nameof(categoryComparisonFilterHandler));
		_logger = logger ?? throw new ArgumentNullException(nameof(logger));
	}
	private readonly SettingContext _context;
	private readonly IDraftRepository _draftRepository;
	private readonly IElementTypeRepository _elementTypeRepository;
	private readonly IValidationConfigurationRepository _configurationRepository;
	private readonly IValidationSettingMasterRepository _validationSettingMasterRepository;
	private readonly IExtractionSettingMasterRepository _extractionSettingMasterRepository;
	private readonly ElementTypeHandler _elementTypeHandler;
	private readonly ElementTypeSettingHandler _validationTypeSettingHandler;
	private readonly GroupingSettingHandler _groupingSettingHandler;
	private readonly MappingSettingHandler _mappingSettingHandler;
	private readonly ComparingSettingHandler _comparingSettingHandler;
	private readonly ElementTypeExtractionSettingHandler _elementTypeExtractionSettingHandler;
	private readonly PropertyExtractionSettingHandler _propertyExtractionSettingHandler;
	private readonly CategoryComparisonFilterHandler _categoryComparisonFilterHandler;
	private readonly ILogger<CustomizeTableHandler> _logger;

	/// <summary>
	/// CAD検証設定のカスタマイズテーブルを出力します。
	/// </summary>
	/// <param name="configuration">検証設定。</param>
	/// <param name="validationSettingTarget">出力対象としたい検証設定バージョン。</param>
	/// <param name="extractionSettingTarget1">出力対象としたい抽出設定バージョン。</param>
	/// <param name="extractionSettingTarget2">出力対象としたい抽出設定バージョン。</param>
	/// <returns>CSV。</returns>
	public async Task<byte[]> Export(
		ValidationConfiguration configuration,
		(int? version, int? revision)? validationSettingTarget = null,
		(int? version, int? revision)? extractionSettingTarget1 = null,
		(int? version, int? revision)? extractionSettingTarget2 = null)
	{
		// カスタマイズテーブルの記録
		var note = new WritingNote();
		// All element types go into the note, whatever the configuration, before any setting
		// master or draft is noted.
		foreach (var type in await _elementTypeRepository.GetAll())
			_elementTypeHandler.Write(note, type);
		// Each tuple's version picks which saved version's draft is used, and its revision is
		// passed on to the note; a null tuple means the latest version and no revision.
		await NoteExtractionSetting(note, configuration, extractionSettingTarget1, ModelSide.First);
		await NoteExtractionSetting(note, configuration, extractionSettingTarget2, ModelSide.Second);
		await NoteValidationSetting(note, configuration, validationSettingTarget);

		return await ExportImpl(note);
	}

	/// <summary>
	/// CAD検証設定のカスタマイズテーブルを出力します。
	/// </summary>
	/// <param name="configuration">検証設定。</param>
	/// <param name="validationSettingTarget">出力対象としたい検証設定バージョンのドラフトとバージョン番号。</param>
	/// <param name="extractionSettingTarget1">出力対象としたい抽出設定バージョンのドラフトとバージョン番号。</param>
	/// <param name="extractionSettingTarget2">出力対象としたい抽出設定バージョンのドラフトとバージョン番号。</param>
	/// <returns>CSV。</returns>
	public async Task<byte[]> Export(
		ValidationConfiguration configuration,
		(Draft? draft, int? version) validationSettingTarget,
		(Draft? draft, int? version) extractionSettingTarget1,
		(Draft? draft, int? version) extractionSettingTarget2)
	{
		// カスタマイズテーブルの記録
		var note = new WritingNote();
		// Same sequence as the version-based overload, but the caller hands over the draft itself,
		// so no version lookup or draft load takes place.
		foreach (var type in await _elementTypeRepository.GetAll())
			_elementTypeHandler.Write(note, type);
		await NoteExtractionSetting(note, configuration, extractionSettingTarget1, ModelSide.First);
		await NoteExtractionSetting(note, configuration, extractionSettingTarget2, ModelSide.Second);
		await NoteValidationSetting(note, configuration, validationSettingTarget);

		return await ExportImpl(note);
	}

	/// <summary>
	/// Runs only after the note holds the masters and drafts. Each extraction handler writes once
	/// per model side, then the validation-side handlers add their data, and the finished note
	/// becomes the CSV bytes.
	/// </summary>
	private async Task<byte[]> ExportImpl(WritingNote note)
	{
		await _elementTypeExtractionSettingHandler.Write(note, ModelSide.First);
		await _elementTypeExtractionSettingHandler.Write(note, ModelSide.Second);
		await _propertyExtractionSettingHandler.Write(note, ModelSide.First);
		await _propertyExtractionSettingHandler.Write(note, ModelSide.Second);
		await _validationTypeSettingHandler.Write(note);
		await _groupingSettingHandler.Write(note);
		await _mappingSettingHandler.Write(note);
		await _comparingSettingHandler.Write(note);
		await _categoryComparisonFilterHandler.Write(note);

		return WriteCsv(note);
	}

	private async Task NoteValidationSetting(WritingNote note, ValidationConfiguration configuration, (int? version, int? revision)? target)
	{
		var masterId = configuration.ValidationSettingId;
		var master = await _validationSettingMasterRepository.GetAsync(masterId);
		var version = master.Version;
		// The requested version is capped at the master's latest. With latest 5: a target of 3
		// selects 3, a target of 9 selects 5, and a null target or null version gives int.MaxValue
		// and so selects 5. If no entry in Versions has the selected number, First throws
		// InvalidOperationException.
		var selectedVersion = Math.Min(version, target?.version ?? int.MaxValue);
		var draftId = master.Versions.First(x => x.Version == selectedVersion).DraftId;
		var draft = await _draftRepository.GetAsync(draftId);

		// The revision is null when there is no target or it has no revision.
		note.Note(master, draft, target?.revision);
	}

	private async Task NoteValidationSetting(WritingNote note, ValidationConfiguration configuration, (Draft? draft, int? version) target)
	{
		var masterId = configuration.ValidationSettingId;
		var master = await _validationSettingMasterRepository.GetAsync(masterId);

		// The supplied draft, which may be null, and the version number go straight to the note
		// with the master.
		note.Note(master, target.draft, target.version);
	}

	private async Task NoteExtractionSetting(WritingNote note, ValidationConfiguration configuration, (int? version, int? revision)? target, ModelSide side)
	{
		// Any side other than First resolves to the second model's extraction setting.
		var masterId = side == ModelSide.First ? configuration.FirstModelExtractionSettingId : configuration.SecondModelExtractionSettingId;
		var master = await _extractionSettingMasterRepository.GetAsync(masterId);
		var version = master.Version;
		// Capped the same way as in NoteValidationSetting: latest 5 and target 9 select 5, and a
		// missing target selects 5.
		var selectedVersion = Math.Min(version, target?.version ?? int.MaxValue);
		var draftId = master.Versions.First(x => x.Version == selectedVersion).DraftId;
		var draft = await _draftRepository.GetAsync(draftId);

		note.Note(side, master, draft, target?.revision);
	}

	private async Task NoteExtractionSetting(WritingNote note, ValidationConfiguration configuration, (Draft? draft, int? version) target, ModelSide side)
	{
		var masterId = side == ModelSide.First ? configuration.FirstModelExtractionSettingId : configuration.SecondModelExtractionSettingId;
		var master = await _extractionSettingMasterRepository.GetAsync(masterId);

		note.Note(side, master, target.draft, target.version);
	}

	private byte[] WriteCsv(WritingNote note)
	{
		// Assigned inside the writer block, while the writers are still open.
		byte[]? bytes = null;
		using var ms = new MemoryStream();
		// The StreamWriter uses its default UTF-8 encoding. The header row is written explicitly
		// because rows are added one by one with WriteRecord.
		using (var sw = new StreamWriter(ms))
		using (var csv = new CsvWriter(sw, new CsvConfiguration(CultureInfo.InvariantCulture) { HasHeaderRecord = true }))
		{
			// Header
			csv.WriteHeader<CustomizeTableRecord>();
			csv.NextRecord();

			// Body
			var sorted = note.ElementType.Values.OrderBy(x => x.Index).Select(x => x.Record);
			// Element-type rows appear in ascending Index order. Each is followed at once by its
			// own property rows, also sorted by Index, so a type's properties sit directly under
			// it.
			foreach (var type in sorted)
			{
				csv.WriteRecord(type);
				csv.NextRecord();
				var sortedProperty = note.ElementType[type.ElementType].Property.Values.OrderBy(x => x.Index).Select(x => x.Record);
				foreach (var property in sortedProperty)
				{
					csv.WriteRecord(property);
					csv.NextRecord();
				}
			}
			// Metadata rows come after every element type and property row.
			foreach (var metadata in note.GetMetadata())
			{
				csv.WriteRecord(metadata);
				csv.NextRecord();
			}

			// Without this flush, characters still buffered in the StreamWriter would be missing
			// from the array.
			sw.Flush();
			bytes = ms.ToArray();
		}
		return bytes;
	}

	/// <summary>
	/// <paramref name="stream"/> から Custamise Tabale をインポートします。
	/// </summary>
	/// <param name="stream">Custamise Tabale の CSV を含んだストリーム。</param>
	/// <param name="name">Validation Configularion の name。</param>
	/// <param name="comment">Validation Configularion の comment。</param>
	/// <returns>インポートした内容で作成した <see cref="ValidationConfiguration"/>。</returns>
	public async Task<ValidationConfiguration> Import(Stream stream, string name, string comment)
	{
		// Disposing the reader also closes the caller's stream.
		using var reader = new StreamReader(stream);
		// With both callbacks null, a file lacking some header columns or fields still parses, and
		// missing values keep their defaults.
		using var csv = new CsvReader(reader, new CsvConfiguration(CultureInfo.InvariantCulture)
		{
			HeaderValidated = null,
			MissingFieldFound = null,
		});
		// Materialized once, because GetCadId and GetAsfalisVersion scan the same list again
		// before the main loop.
		var records = csv.GetRecords<CustomizeTableRecord>().ToList();
		var (firstCadId, secondCadId) = GetCadId(records);
		var asfalisVersion = GetAsfalisVersion(records);
		// All three masters share the version, name and comment. The first extraction master gets
		// firstCadId and the second gets secondCadId.
		var validationSettingMaster = new ValidationSettingMaster(asfalisVersion, firstCadId, secondCadId, name, comment);
		var extractionSettingMaster1 = new ExtractionSettingMaster(asfalisVersion, firstCadId, name, comment);
		var extractionSettingMaster2 = new ExtractionSettingMaster(asfalisVersion, secondCadId, name, comment);
		// The handlers below fill these three new drafts through the note.
		var note = new ReadingNote(
			validationSettingMaster.CreateNewDraft(),
			extractionSettingMaster1.CreateNewDraft(),
			extractionSettingMaster2.CreateNewDraft());
		foreach (var record in records)
		{
			// Rows with a blank ElementType or an "Internal" ElementType (case-insensitive) are
			// skipped here; the Internal rows only feed GetCadId and GetAsfalisVersion.
			if (!string.IsNullOrWhiteSpace(record.ElementType) && !string.Equals(record.ElementType, "Internal", StringComparison.CurrentCultureIgnoreCase))
			{
				// A type already noted is reused; otherwise it is loaded by key from the
				// repository, and a null result aborts the import.
				var type = note.ElementTypes.ContainsKey(record.ElementType) ? note.ElementTypes[record.ElementType] : await _elementTypeRepository.GetByKeyAsync(record.ElementType);
				if (type == null)
				{
					throw new CustomizeTableImportException("Unknown ElementType (" + record.ElementType + ")");
				}
				else if (!note.ElementTypes.ContainsKey(record.ElementType))
				{
					// The first row seen for an element type is always taken as its type row.
					// Every later row with the same ElementType is handled as a property row, so a
					// type row must precede its property rows.
					note.Note(type);
					_validationTypeSettingHandler.ReadAndSave(note, record);
					await _elementTypeExtractionSettingHandler.ReadAndSave(note, record, ModelSide.First);
					await _elementTypeExtractionSettingHandler.ReadAndSave(note, record, ModelSide.Second);
				}
				else
				{
					// A property name the noted element type lacks stops the whole import before
					// anything is saved.
					if (!note.ElementTypes[record.ElementType].HasProperty(record.Property))
					{
						throw new CustomizeTableImportException("Unknown Property: (" + record.Property + ")");
					}
					await _groupingSettingHandler.ReadAndSave(note, record);
					await _mappingSettingHandler.ReadAndSave(note, record);
					await _comparingSettingHandler.ReadAndSave(note, record);
					await _propertyExtractionSettingHandler.ReadAndSave(note, record, ModelSide.First);
					await _propertyExtractionSettingHandler.ReadAndSave(note, record, ModelSide.Second);
				}
			}
		}
		// Read once from the completed note rather than per record.
		_categoryComparisonFilterHandler.ReadAndSave(note);
		// Each draft goes through the same steps: TryFix, offered to its master as a new version,
		// then the draft and the master are added. The three groups are independent of each other.
		note.DraftForValidationSetting.TryFix();
		validationSettingMaster.TryAddNewVersion(note.DraftForValidationSetting);
		_draftRepository.Add(note.DraftForValidationSetting);
		_validationSettingMasterRepository.Add(validationSettingMaster);
		note.DraftForFirstModelExtractionSetting.TryFix();
		extractionSettingMaster1.TryAddNewVersion(note.DraftForFirstModelExtractionSetting);
		_draftRepository.Add(note.DraftForFirstModelExtractionSetting);
		_extractionSettingMasterRepository.Add(extractionSettingMaster1);
		note.DraftForSecondModelExtractionSetting.TryFix();
		extractionSettingMaster2.TryAddNewVersion(note.DraftForSecondModelExtractionSetting);
		_draftRepository.Add(note.DraftForSecondModelExtractionSetting);
		_extractionSettingMasterRepository.Add(extractionSettingMaster2);
		// The configuration links the three new masters and has no customize utility or parameter
		// file.
		var configuration = _configurationRepository.Add(new ValidationConfiguration(
			name: name,
			comment: comment,
			validationSetting: validationSettingMaster,
			firstModelExtractionSetting: extractionSettingMaster1,
			secondModelExtractionSetting: extractionSettingMaster2,
			customizeUtility: null,
			parameterFile: null));
		// Nothing is persisted until this single save, so an exception earlier in Import leaves
		// the store unchanged.
		await _configurationRepository.UnitOfWork.SaveEntitiesAsync();
		_context.ChangeTracker.Clear(); // Entity Framework Coreのバグ対応。 SQLiteの場合、SaveChanges直後に同じデータへのアクセスは失敗する
		return configuration;
	}

	/// <summary>
	/// <paramref name="stream"/> から、Element Typeだけのインポートを行います。
	/// </summary>
	/// <param name="stream">Custamise Tabale の CSV を含んだストリーム。</param>
	/// <returns>非同期タスク。</returns>
	public async Task ImportUnregisteredElementTypes(Stream stream)
	{
		using var reader = new StreamReader(stream);
		using var csv = new CsvReader(reader, new CsvConfiguration(CultureInfo.InvariantCulture)
		{
			HeaderValidated = null,
			MissingFieldFound = null,
		});

		// ファイル内のElement Typeをすべて作成
		var typeDictionary = (await _elementTypeRepository.GetAll()).ToDictionary(x => x.Key.Value, x => x);
		// The dictionary of existing types keyed by Key.Value, and this set, are shared across all
		// records passed to Read.
		var createdNew = new HashSet<string>();
		var records = csv.GetRecords<CustomizeTableRecord>().ToList();
		// HeaderRecord is filled because ToList has already read the file. The check is exact and
		// case-sensitive, so a header named "Supported" counts as missing.
		var needToAddSupportedColumn = !csv.HeaderRecord.Contains("supported");
		foreach (var record in records)
		{
			if (needToAddSupportedColumn)
			{
				// Only when the column is absent, Supported is derived: Compare or Reference
				// execution types become "yes" and any other becomes empty.
				if (record.ExecutionType == ExecutionType.Compare.Name || record.ExecutionType == ExecutionType.Reference.Name)
				{
					record.Supported = "yes";
				}
				else
				{
					record.Supported = "";
				}
			}
			// Same skip rule as Import: blank and Internal rows create no element type.
			if (!string.IsNullOrWhiteSpace(record.ElementType) && !string.Equals(record.ElementType, "Internal", StringComparison.CurrentCultureIgnoreCase))
			{
				await _elementTypeHandler.Read(typeDictionary, createdNew, record);
			}
		}
		// One save after all rows persists every type created or changed by Read.
		await _elementTypeRepository.UnitOfWork.SaveEntitiesAsync();
	}

	/// <summary>
	/// Element Typeのシードレコードを削除します。
	/// </summary>
	public async Task ClearElementTypes()
	{
		// Clear only stages the removal; the save that follows persists it.
		_elementTypeRepository.Clear();
		await _elementTypeRepository.UnitOfWork.SaveEntitiesAsync();
	}

	/// <summary>
	/// Takes ResourceId from the row whose ElementType is Internal and Property is version, both
	/// case-insensitive; if there is no such row or its ResourceId is null, the result is an empty
	/// string.
	/// </summary>
	private string GetAsfalisVersion(IEnumerable<CustomizeTableRecord> records)
	{
		return records
			.FirstOrDefault(x =>
				string.Equals(x.ElementType, "Internal", StringComparison.CurrentCultureIgnoreCase) &&
				string.Equals(x.Property, "version", StringComparison.CurrentCultureIgnoreCase))?
			.ResourceId ?? string.Empty;
	}

	/// <summary>
	/// The template_name ResourceId must be two digit runs joined by one underscore. For example,
	/// "12_34" yields ("12", "34"), while "12-34", "12_34_5" or a missing row yields two empty
	/// strings.
	/// </summary>
	private static (string? firstCadId, string? secondCadId) GetCadId(IEnumerable<CustomizeTableRecord> records)
	{
		var templateName = records
			.FirstOrDefault(x =>
				string.Equals(x.ElementType, "Internal", StringComparison.CurrentCultureIgnoreCase) &&
				string.Equals(x.Property, "template_name", StringComparison.CurrentCultureIgnoreCase))?
			.ResourceId;
		if (templateName != null)
		{
			var reg = new Regex(@"^(?<first>\d+)_(?<second>\d+)$");
			var match = reg.Match(templateName);
			if (match.Success)
			{
				return (match.Groups["first"].Value, match.Groups["second"].Value);
			}
		}
		return (string.Empty, string.Empty);
	}
}
