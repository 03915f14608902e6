/*
 * Stores and reads SimpleGroupingLogic entities through SettingContext. Add and GetAsync map
 * directly onto the DbSet, while the value-type lookup loads all logics and filters them in
 * memory. Changes are staged on the context exposed as UnitOfWork.
 */
using System.Linq;
using LorreVex.Setting.Domain;
using LorreVex.Setting.Domain.ElementTypeAggregate;
using ValueType = LorreVex.Setting.Domain.ElementTypeAggregate.ValueType;
using LorreVex.Setting.Domain.SimpleGroupingLogicAggregate;
using LorreVex.Share.Domain;
using Microsoft.EntityFrameworkCore;

namespace LorreVex.Setting.Infrastructure.Repositories;

/// <summary>
/// <see cref="SimpleGroupingLogic"/>のリポジトリ実装。
/// </summary>
public class SimpleGroupingLogicRepository : ISimpleGroupingLogicRepository
{
    /// <summary>
    /// ドメインのデータソース。
    /// </summary>
    private readonly SettingContext _context;

    /// <summary>
    /// リポジトリがもつ作業単位を取得する。
    /// </summary>
    public IUnitOfWork UnitOfWork => _context;

    /// <summary>
    /// <see cref="SimpleGroupingLogicRepository"/>の新しいインスタンスを初期化する。
    /// </summary>
    /// <param name="context"><see cref="SettingContext"/></param>
    public SimpleGroupingLogicRepository(SettingContext context)
    {
        _context = context ?? throw new ArgumentNullException(nameof(context));
    }

    /// <summary>
    /// 指定されたインスタンスをデータベースに追加する。
    /// </summary>
    /// <param name="logic"><see cref="SimpleGroupingLogic"/></param>
    /// <returns>追加された簡易なグルーピングロジック</returns>
    public SimpleGroupingLogic Add(SimpleGroupingLogic logic)
    {
        // Returns the entity tracked by the context, which is inserted when the unit of work
        // saves.
        return _context.SimpleGroupingLogics.Add(logic).Entity;
    }

    /// <summary>
    /// 識別子が一致する簡易なグルーピングロジックを取得する。
    /// </summary>
    /// <param name="id">ID</param>
    /// <returns>簡易なグルーピングロジック</returns>
    public ValueTask<SimpleGroupingLogic?> GetAsync(Guid id)
    {
        // FindAsync checks entities already tracked by the context before querying, and yields
        // null when no logic has that id.
        return _context.SimpleGroupingLogics.FindAsync(id);
    }

    /// <summary>
    /// 指定された値型が一致する簡易なグルーピングロジックを取得する。
    /// </summary>
    /// <param name="valueType"><see cref="ValueType"/></param>
    /// <returns>簡易なグルーピングロジック</returns>
    public IEnumerable<SimpleGroupingLogic> GetByTargetValueType(ValueType valueType)
    {
        // ToArray loads every grouping logic before filtering, so the TargetType comparison runs
        // in C# and its cost grows with the whole table; Where stays lazy over that array.
        return _context.SimpleGroupingLogics
            .AsSplitQuery()
            .ToArray()
            .Where(x => x.TargetType == valueType);
    }
}
