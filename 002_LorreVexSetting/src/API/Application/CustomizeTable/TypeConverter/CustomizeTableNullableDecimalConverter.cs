/*
 * CsvHelper converters for customize table cells. One writes blanks as a hyphen, and two turn
 * unparsable numbers into null.
 */
using CsvHelper;
using CsvHelper.Configuration;
using CsvHelper.TypeConversion;

namespace LorreVex.Setting.API.Application.CustomizeTable.TypeConverter
{
    /// <summary>
    /// Reading returns the text unchanged, so a "-" cell stays "-". Only writing maps a null or
    /// blank value to "-".
    /// </summary>
    public class CustomizeTableHyphenEmptyConverter : ITypeConverter
    {
        public object ConvertFromString(string text, IReaderRow row, MemberMapData memberMapData)
        {
            return text;
        }

        public string ConvertToString(object value, IWriterRow row, MemberMapData memberMapData)
        {
            if (value == null)
            {
                return "-";
            }

            var strVal = value.ToString();
            if(!string.IsNullOrWhiteSpace(strVal))
            {
                return strVal;
            }
            else
            {
                return "-";
            }
        }
    }

    /// <summary>
    /// Reading uses the current culture. An empty or unparsable cell becomes null instead of
    /// raising an error.
    /// </summary>
    public class CustomizeTableNullableDecimalConverter : ITypeConverter
    {
        public object ConvertFromString(string text, IReaderRow row, MemberMapData memberMapData)
        {
            if (decimal.TryParse(text, out var val))
            {
                return val;
            }
            else
            {
                return null;
            }
        }

        public string ConvertToString(object value, IWriterRow row, MemberMapData memberMapData)
        {
            // Writing uses the value's own ToString, so null becomes an empty cell and is read
            // back as null.
            return value != null ? value.ToString() : string.Empty;
        }
    }

    /// <summary>
    /// Works like the decimal converter, but for whole numbers. Text such as "2.5" is not an int
    /// and reads as null.
    /// </summary>
    public class CustomizeTableNullableIntConverter : ITypeConverter
    {
        public object ConvertFromString(string text, IReaderRow row, MemberMapData memberMapData)
        {
            if (int.TryParse(text, out var val))
            {
                return val;
            }
            else
            {
                return null;
            }
        }

        public string ConvertToString(object value, IWriterRow row, MemberMapData memberMapData)
        {
            return value != null ? value.ToString() : string.Empty;
        }
    }
}
