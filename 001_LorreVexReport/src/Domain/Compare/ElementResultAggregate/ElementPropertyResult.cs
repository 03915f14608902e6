using LorreVex.Report.Domain.Type;
using LorreVex.Share.Domain;

namespace LorreVex.Report.Domain.Compare.ElementResultAggregate;
/// <summary>
/// Value object: the outcome for one property key, and whether it was reached through an Enf
/// value.
/// </summary>
public class ElementPropertyResult
    : ValueObject
{
    public string Key { get; private set; }
    public Result Result { get; private set; }
    public bool UsingEnf { get; private set; }

    public ElementPropertyResult(string key, Result result, bool usingEnf)
    {
        this.Key = key;
        this.Result = result;
        this.UsingEnf = usingEnf;
    }

    protected override IEnumerable<object?> GetAtomicValues()
    {
        yield return Key;
        yield return Result;
        yield return UsingEnf;
    }
}
