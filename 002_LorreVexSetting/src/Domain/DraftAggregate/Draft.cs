/*
 * Tracks a draft's lifecycle: its editing state, revision number and event sequence counter. Other
 * aggregates route their changes through TryEdit, which checks the draft id and that the draft is
 * not fixed. When the outermost edit completes, TryEdit moves an initial state to OnEdit.
 * TryAddNewRevision closes an edited draft into a fresh revision, and TryFix closes the draft for
 * good, adding a revision first if edits are pending. Each state or revision change made by these
 * methods also queues a DraftStateChanged or RevisionAdded event.
 */
using LorreVex.Share.Domain;
using Serilog;
using System;
using System.Threading.Tasks;

namespace LorreVex.Setting.Domain.DraftAggregate
{
    public class Draft : Entity, IAggregateRoot
    {
        /// <summary>
        /// Depth of TryEdit calls currently running on this instance; only a completion at depth 1
        /// changes State.
        /// </summary>
        int _tryEditing;

        public Guid MasterId { get; private set; }
        public int BaseVersion { get; private set; }
        public int Revision { get; private set; }
        public int EventSequence { get; private set; }

        /// <summary>
        /// Set to EventSequence in the constructor after DraftCreated is queued; nothing else in
        /// this class assigns it.
        /// </summary>
        public int CurrentSequence { get; set; }

        public DraftState State { get; private set; }
        public bool Fixed => State == DraftState.Fixed;

        protected Draft()
        {
        }
        public Draft(Guid masterId, int baseVersion)
        {
            Id = Guid.NewGuid();
            MasterId = masterId;
            BaseVersion = baseVersion;
            State = DraftState.DraftInitialState;

            AddDomainEvent(new DraftCreated(this));

            CurrentSequence = EventSequence;
        }

        /// <summary>
        /// Pre-increments, so the caller gets the new value, e.g. 3 becomes 4 and 4 is returned.
        /// </summary>
        public int NextEventSequence()
        {
            return ++EventSequence;
        }

        public bool TryAddNewRevision()
        {
            if (State == DraftState.Fixed)
            {
                throw new Exceptions.SettingDomainException("Failed to add new revision.");
            }

            // Nothing has been edited since the draft or its last revision began, so no revision
            // is added and no event is queued.
            if (State == DraftState.DraftInitialState || State == DraftState.RevisionInitialState)
            {
                return false;
            }
            // The state event is queued before Revision++ and RevisionAdded after it, so e.g.
            // Revision 2 becomes 3 and RevisionAdded holds 3.
            State = DraftState.RevisionInitialState;
            AddDomainEvent(new DraftStateChanged(this));

            Revision++;

            AddDomainEvent(new RevisionAdded(this));

            return true;
        }

        /// <summary>
        /// Overwrites State and Revision directly without queuing events; a null argument leaves
        /// that value as it is.
        /// </summary>
        public void UndoRedo(DraftState state = null, int? revision = null)
        {
            if (state is not null)
            {
                State = state;
            }
            if (revision is not null)
            {
                Revision = (int)revision;
            }
        }

        public bool TryFix()
        {
            if (State == DraftState.Fixed)
            {
                return true;
            }
            // A draft with BaseVersion above 0 that has never been edited cannot be fixed; with
            // BaseVersion 0 an unedited draft can be.
            if (BaseVersion > 0 && (State == DraftState.DraftInitialState))
            {
                return false;
            }
            // Pending edits are closed into a revision first, so fixing from OnEdit at Revision 1
            // leaves Revision 2 and queues two state events and one RevisionAdded.
            if (State == DraftState.OnEdit)
            {
                TryAddNewRevision();
            }

            State = DraftState.Fixed;
            AddDomainEvent(new DraftStateChanged(this));
            return true;
        }

        /// <summary>
        /// All four TryEdit overloads apply the same checks. If editAction throws, EndEdit is
        /// skipped, so the state stays as it was, and the nesting counter is lowered again.
        /// </summary>
        public void TryEdit(Guid draftId, Action editAction)
        {
            // A wrong id or a fixed draft throws before BeginEdit, so the nesting counter is
            // untouched.
            if (draftId != Id)
            {
                throw new Exceptions.SettingDomainException("Token does not match.");
            }
            if (Fixed)
            {
                throw new Exceptions.SettingDomainException("Token has already been fixed.");
            }
            BeginEdit();
            try
            {
                editAction();
            }
            catch
            {
                _tryEditing--;
                throw;
            }
            EndEdit();
        }
        public T TryEdit<T>(Guid draftId, Func<T> editAction)
        {
            if (draftId != Id)
            {
                throw new Exceptions.SettingDomainException("Token does not match.");
            }
            if (Fixed)
            {
                throw new Exceptions.SettingDomainException("Token has already been fixed.");
            }
            BeginEdit();
            T result;
            try
            {
                result = editAction();
            }
            catch
            {
                _tryEditing--;
                throw;
            }
            EndEdit();
            return result;
        }
        public async Task TryEditAsync(Guid draftId, Func<Task> editAction)
        {
            if (draftId != Id)
            {
                throw new Exceptions.SettingDomainException("Token does not match.");
            }
            if (Fixed)
            {
                throw new Exceptions.SettingDomainException("Token has already been fixed.");
            }
            BeginEdit();
            try
            {
                await editAction();
            }
            catch
            {
                _tryEditing--;
                throw;
            }
            EndEdit();
        }
        public async Task<T> TryEditAsync<T>(Guid draftId, Func<Task<T>> editAction)
        {
            if (draftId != Id)
            {
                throw new Exceptions.SettingDomainException("Token does not match.");
            }
            if (Fixed)
            {
                throw new Exceptions.SettingDomainException("Token has already been fixed.");
            }
            BeginEdit();
            T result;
            try
            {
                result = await editAction();
            }
            catch
            {
                _tryEditing--;
                throw;
            }
            EndEdit();
            return result;
        }

        private void BeginEdit()
        {
            if (_tryEditing > 0)
            {
                Log.Warning($"Draft TryEdit Nested: {_tryEditing}");
            }
            _tryEditing++;
        }

        private void EndEdit()
        {
            // Only the outermost edit changes State: an outer TryEdit calling an inner one goes
            // 1→2, the inner EndEdit sees 2 and lowers to 1, then the outer sees 1 and moves an
            // initial state to OnEdit.
            if (_tryEditing == 1)
            {
                if (State == DraftState.DraftInitialState || State == DraftState.RevisionInitialState)
                {
                    State = DraftState.OnEdit;
                    AddDomainEvent(new DraftStateChanged(this));
                }
            }

            _tryEditing--;
        }
    }
}
