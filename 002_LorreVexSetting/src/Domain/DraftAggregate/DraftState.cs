/*
 * Draft states by id: 1 at creation, 3 after the first outermost edit, 2 after a new revision, 4
 * once fixed; DraftStateChanged stores only this Id.
 */
using LorreVex.Share.Domain;

namespace LorreVex.Setting.Domain.DraftAggregate
{
    public class DraftState : Enumeration
    {
        public DraftState(int id, string name) : base(id, name)
        {
        }

        public static DraftState DraftInitialState = new DraftState(1, nameof(DraftInitialState));
        public static DraftState RevisionInitialState = new DraftState(2, nameof(RevisionInitialState));
        public static DraftState OnEdit = new DraftState(3, nameof(OnEdit));
        public static DraftState Fixed = new DraftState(4, nameof(Fixed));
    }
}
