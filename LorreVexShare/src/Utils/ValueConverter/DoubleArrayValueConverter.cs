using System.Collections.Generic;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace LorreVex.Share.Utils.ValueConverter
{
    /// <summary>
    /// Stores a double list as one text column, in the form SerializeFuncs reads.
    /// </summary>
    public class DoubleArrayValueConverter : ValueConverter<IReadOnlyCollection<double>, string>
    {
        public DoubleArrayValueConverter()
            : base(x => SerializeFuncs.DoubleArrayTo(x), x => SerializeFuncs.DoubleArrayFrom(x))
        {
        }
    }
}
