/*
 * Comparison outcomes shared by pairs and property results, with ids 1 to 7, whose names are
 * lowercase strings such as "source_only" rather than the field names.
 */
using LorreVex.Share.Domain;

namespace LorreVex.Report.Domain.Type;
public class Result
    : Enumeration
{
    protected Result(int id, string name) : base(id, name)
    {
    }

    public static Result Same = new(1, "same");
    public static Result Diff = new(2, "diff");
    public static Result SourceOnly = new(3, "source_only");
    public static Result TargetOnly = new(4, "target_only");
    public static Result NotCompare = new(5, "not_compare");
    public static Result Reference = new(6, "reference");
    public static Result CantCompare = new(7, "cant_compare");
}
