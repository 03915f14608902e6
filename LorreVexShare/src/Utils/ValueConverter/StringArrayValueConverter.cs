using System.Collections.Generic;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace LorreVex.Share.Utils.ValueConverter
{
    /// <summary>
    /// Stores a string list as one text column, in the form SerializeFuncs reads.
    /// </summary>
    public class StringArrayValueConverter : ValueConverter<IReadOnlyCollection<string>, string>
    {
        public StringArrayValueConverter()
            : base(x => SerializeFuncs.StringArrayTo(x), x => SerializeFuncs.StringArrayFrom(x))
        {
        }
    }
}
