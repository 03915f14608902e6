/*
 * Groups one draft revision for each part of a configuration: validation, first-model and
 * second-model extraction, customize utility and parameter file.
 */
namespace LorreVex.Setting.API.DTO;

public class DraftRevisionSet
{
	public DraftRevision Validation { get; set; }
	public DraftRevision ExtractionForFirstModel { get; set; }
    public DraftRevision ExtractionForSecondModel { get; set; }
 	public DraftRevision CustomizeUtility { get; set; }
 	public DraftRevision ParameterFile { get; set; }

 	public DraftRevisionSet() { }

	/// <summary>
	/// Assigns each argument to its same-named property; any of them may be null.
	/// </summary>
	public DraftRevisionSet(DraftRevision validation, DraftRevision extractionForFirstModel, DraftRevision extractionForSecondModel,
		DraftRevision customizeUtility, DraftRevision parameterFile)
	{
		Validation = validation;
		ExtractionForFirstModel = extractionForFirstModel;
		ExtractionForSecondModel = extractionForSecondModel;
		CustomizeUtility = customizeUtility;
		ParameterFile = parameterFile;
	}
}
