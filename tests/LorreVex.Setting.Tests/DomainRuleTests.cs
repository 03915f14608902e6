/*
 * Checks two domain rules directly on the aggregates, without the web service. Rule text parsing
 * must return within a bounded time on long text that does not match. A draft edit that throws
 * must leave the state unchanged and must not block later edits.
 */
using LorreVex.Setting.Domain.DraftAggregate;
using LorreVex.Setting.Domain.Exceptions;
using LorreVex.Setting.Domain.LogicAggregate;
using Xunit;
using ValueType = LorreVex.Setting.Domain.ElementTypeAggregate.ValueType;

namespace LorreVex.Setting.Tests;

/// <summary>
/// Domain rules that the imports and edits rest on: rule text parsing and the draft's edit state.
/// </summary>
public class DomainRuleTests
{
    [Fact]
    public void Rule_text_that_does_not_match_is_refused_at_once()
    {
        var logic = Logic.CreatePredefinedLogic(LogicCategory.Compare, ValueType.Double, "Near", "near?", null, true, false);
        logic.AddParameter("Source", "source", ParameterType.FirstModelProperty, ValueType.Double, false, 1);
        logic.AddParameter("Target", "target", ParameterType.SecondModelProperty, ValueType.Double, false, 2);

        Assert.True(logic.TryParse("near?(source, target)", null, out _));
        // The parse runs on its own task with a ten-second limit, so a parse that never returns
        // fails only this test and does not stall the run. The text is forty letters followed by a
        // stray hyphen.
        var parse = Task.Run(() => logic.TryParse("near?(source, " + new string('a', 40) + "-)", null, out _));
        Assert.True(parse.Wait(TimeSpan.FromSeconds(10)), "parsing hangs");
        Assert.False(parse.Result);
    }

    [Fact]
    public void An_edit_that_throws_leaves_later_edits_recorded()
    {
        var draft = new Draft(Guid.NewGuid(), 0);

        Assert.Throws<SettingDomainException>(() => draft.TryEdit(draft.Id, () => throw new SettingDomainException("invalid")));
        // The thrown edit leaves the draft in its initial state. The next successful edit moves it
        // to OnEdit, after which TryAddNewRevision returns true.
        Assert.Equal(DraftState.DraftInitialState, draft.State);
        draft.TryEdit(draft.Id, () => { });

        Assert.Equal(DraftState.OnEdit, draft.State);
        Assert.True(draft.TryAddNewRevision());
    }
}
