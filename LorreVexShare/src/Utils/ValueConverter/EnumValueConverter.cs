using LorreVex.Share.Domain;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace LorreVex.Share.Utils.ValueConverter
{
    /// <summary>
    /// Stores an enumeration as its Id.
    /// </summary>
    public class EnumValueConverter<T> : ValueConverter<T, int> where T : Enumeration
    {
        public EnumValueConverter()
            : base(x => x.Id, x => Enumeration.FromValue<T>(x))
        {
        }
    }
}
