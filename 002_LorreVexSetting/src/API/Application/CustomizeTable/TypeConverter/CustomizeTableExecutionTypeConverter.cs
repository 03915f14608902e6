/*
 * Maps execution types to and from the lowercase words used in customize table CSV cells.
 */
using CsvHelper;
using CsvHelper.Configuration;
using CsvHelper.TypeConversion;
using LorreVex.Setting.Domain.ComparingSettingAggregate;

namespace LorreVex.Setting.API.Application.CustomizeTable.TypeConverter;
public class CustomizeTableExecutionTypeConverter : ITypeConverter
{
    public object ConvertFromString(string text, IReaderRow row, MemberMapData memberMapData)
    {
        // Blank cells, and any word other than the exact lowercase "compare", "reference" or
        // "internal", read as NotCompare.
        if (string.IsNullOrWhiteSpace(text))
        {
            return ExecutionType.NotCompare.Name;
        }
        switch (text)
        {
            case "compare":
                return ExecutionType.Compare.Name;
            case "reference":
                return ExecutionType.Reference.Name;
            case "internal":
                return ExecutionType.Internal.Name;
            default:
                return ExecutionType.NotCompare.Name;
        }
    }

    public string ConvertToString(object value, IWriterRow row, MemberMapData memberMapData)
    {
        if (value == null)
        {
            return string.Empty;
        }

        var strVal = value.ToString();
        switch (strVal)
        {
            case var _ when strVal == ExecutionType.Compare.Name:
                return "compare";
            case var _ when strVal == ExecutionType.Reference.Name:
                return "reference";
            case var _ when strVal == ExecutionType.Internal.Name:
                return "internal";
            case var _ when strVal == ExecutionType.NotCompare.Name:
                // NotCompare is written as an empty cell, which reads back as NotCompare.
                return string.Empty;
            default:
                // Values that are not a known name pass through unchanged.
                return strVal;
        }
    }
}
