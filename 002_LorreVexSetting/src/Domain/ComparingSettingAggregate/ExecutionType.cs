/*
 * Enumeration of four execution kinds with ids 1 to 4. The protected constructor limits creation
 * to this class and its subclasses.
 */
using LorreVex.Share.Domain;

namespace LorreVex.Setting.Domain.ComparingSettingAggregate;

public class ExecutionType : Enumeration
{
    protected ExecutionType(int id, string name) : base(id, name)
    {
    }

    public static ExecutionType Compare      = new(1, nameof(Compare));
    public static ExecutionType Reference    = new(2, nameof(Reference));
    public static ExecutionType Internal     = new(3, nameof(Internal));
    public static ExecutionType NotCompare   = new(4, nameof(NotCompare));
}
