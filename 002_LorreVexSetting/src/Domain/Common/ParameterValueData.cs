/*
 * Plain name and value pair that LogicSettingData.Apply passes on to SetParameterValue.
 */
namespace LorreVex.Setting.Domain.Common;

public class ParameterValueData
{
    public string ParameterName { get; private set; }
    public string Value { get; private set; }

    public ParameterValueData(string parameterName, string value)
    {
        ParameterName = parameterName;
        Value         = value;
    }
}
