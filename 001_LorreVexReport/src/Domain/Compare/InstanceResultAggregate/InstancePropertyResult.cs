/*
 * Pairs a property key with the comparison outcome for that property of an instance pair; as a
 * value object it yields Key then Result as its atomic values.
 */
using LorreVex.Report.Domain.Type;
using LorreVex.Share.Domain;

namespace LorreVex.Report.Domain.Compare.InstanceResultAggregate;
public class InstancePropertyResult
    : ValueObject
{
    public string Key { get; private set; }
    public Result Result { get; private set; }

    public InstancePropertyResult(string key, Result result)
    {
        this.Key = key;
        this.Result = result;
    }

    protected override IEnumerable<object?> GetAtomicValues()
    {
        yield return Key;
        yield return Result;
    }
}
