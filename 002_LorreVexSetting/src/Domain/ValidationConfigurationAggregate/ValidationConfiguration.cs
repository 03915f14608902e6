/*
 * Ties together a validation setting master, one extraction setting master per model, and
 * optionally a customize utility and a parameter file, keeping only their ids plus the two CAD
 * ids. The constructor rejects extraction settings whose CAD ids differ from the validation
 * setting's first and second model CAD ids. The attach methods later replace the optional ids.
 */
using LorreVex.Setting.Domain.CustomizeUtilityMasterAggregate;
using LorreVex.Setting.Domain.ExtractionSettingMasterAggregate;
using LorreVex.Setting.Domain.ParameterFileMasterAggregate;
using LorreVex.Setting.Domain.ValidationSettingMasterAggregate;
using LorreVex.Share.Domain;

namespace LorreVex.Setting.Domain.ValidationConfigurationAggregate;

/// <summary>
/// 検証設定まとめ
/// </summary>
public class ValidationConfiguration : Entity, IAggregateRoot
{
    /// <summary>
    /// Set once to the UTC time of construction.
    /// </summary>
    private DateTime _created;

    ///<summary>
    /// DisplayName
    ///</summary>
    public string Name { get; private set; }

    ///<summary>
    /// Description
    ///</summary>
    public string Comment { get; private set; }


    ///<summary>
    /// ASFALIS CAD ID (first model)
    ///</summary>
    public string FirstModelCadId { get; private set; }

    ///<summary>
    /// ASFALIS CAD ID (second model)
    ///</summary>
    public string SecondModelCadId { get; private set; }

    ///<summary>
    /// 検証ルールセットドキュメント識別子
    ///</summary>
    public Guid ValidationSettingId { get; private set; }

    ///<summary>
    /// 抽出ルール設定ドキュメント識別子(First Model)
    ///</summary>
    public Guid FirstModelExtractionSettingId { get; private set; }

    ///<summary>
    /// 抽出ルール設定ドキュメント識別子(Second Model)
    ///</summary>
    public Guid SecondModelExtractionSettingId { get; private set; }

    ///<summary>
    /// カスタマイズユーティリティドキュメント識別子
    ///</summary>
    public Guid? CustomizeUtilityId { get; private set; }

    ///<summary>
    /// ParameterFileドキュメント識別子
    ///</summary>
    public Guid? ParameterFileId { get; private set; }

    protected ValidationConfiguration()
    {
    }

    public ValidationConfiguration(
        string name,
        string comment,
        ValidationSettingMaster validationSetting,
        ExtractionSettingMaster firstModelExtractionSetting,
        ExtractionSettingMaster secondModelExtractionSetting,
        CustomizeUtilityMaster customizeUtility = null,
        ParameterFileMaster parameterFile = null)
    {
        // The pairing is positional: with first CAD A and second CAD B, the first extraction
        // setting must have CAD A and the second CAD B; swapping them throws.
        if (validationSetting.FirstModelCadId != firstModelExtractionSetting.CadId
            || validationSetting.SecondModelCadId != secondModelExtractionSetting.CadId)
        {
            throw new Exceptions.SettingDomainException("CAD ID does not match");
        }

        Name = name;
        Comment = comment;
        // Taken from the validation setting, which the check above has matched against both
        // extraction settings.
        FirstModelCadId = validationSetting.FirstModelCadId;
        SecondModelCadId = validationSetting.SecondModelCadId;
        ValidationSettingId = validationSetting.Id;
        FirstModelExtractionSettingId = firstModelExtractionSetting.Id;
        SecondModelExtractionSettingId = secondModelExtractionSetting.Id;
        // Omitted optional documents leave their ids null.
        CustomizeUtilityId = customizeUtility?.Id;
        ParameterFileId = parameterFile?.Id;
        _created = DateTime.UtcNow;
    }

    /// <summary>
    /// Register new customize setting
    /// </summary>
    public void AttachCustomizeUtility(CustomizeUtilityMaster customizeUtility)
    {
        // Replaces any earlier id, and no CAD id check is made here.
        CustomizeUtilityId = customizeUtility.Id;
    }

    /// <summary>
    /// Register new parameter file
    /// </summary>
    public void AttachParameterFile(ParameterFileMaster parameterFile)
    {
        ParameterFileId = parameterFile.Id;
    }
}
