/*
 * Wraps an element type key string as a value object whose only atomic component is that string,
 * plus a case-sensitive, culture-sensitive prefix test on the key.
 */
using LorreVex.Share.Domain;

namespace LorreVex.Setting.Domain.ElementTypeAggregate
{
    public class TypeKey : ValueObject
    {
        public string Value { get; private set; }
        // ブレップ属性かどうか
        public bool IsBrepAttributeType => Value.StartsWith("BrepAttr");
        
        public TypeKey(string key)
        {
            Value = key;
        }

        protected override IEnumerable<object> GetAtomicValues()
        {
            yield return Value;
        }
    }
}
