/*
 * Value object for a mapping weight that rejects negative decimals and compares by Value alone.
 * Default is 1.0 and Zero is 0.0.
 */
using LorreVex.Setting.Domain.Exceptions;
using LorreVex.Share.Domain;

namespace LorreVex.Setting.Domain.MappingSettingAggregate
{
    public class MappingWeight: ValueObject
    {
        public static readonly MappingWeight Default = new(1.0m);
        public static readonly MappingWeight Zero = new(0.0m);

        public decimal Value { get; private set; }
        
        public MappingWeight(decimal value)
        {
            // Zero is allowed and -0.5 throws, so every instance holds a value of 0 or more.
            if (value < 0.0m)
            {
                throw new SettingDomainException("MappingWeight can only be set to a positive value or zero.");
            }

            Value = value;
        }

        /// <summary>
        /// Equality and hashing use only Value, so two weights built from 2.0 are equal.
        /// </summary>
        protected override IEnumerable<object?> GetAtomicValues()
        {
            yield return Value;
        }
    }
}
