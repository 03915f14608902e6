/*
 * Aggregate holding the body of a customization file for one draft. Both factories build it
 * through draft.TryEdit and return its possibly null result. CreateNewOnImport is identical to
 * CreateNew, and no domain event is raised.
 */
using LorreVex.Setting.Domain.DraftAggregate;
using LorreVex.Share.Domain;

namespace LorreVex.Setting.Domain.CustomizeUtilityAggregate
{
    public class CustomizeUtility : Entity, IAggregateRoot
    {
        public Guid DraftId { get; private set; }
        public string FileBody { get; private set; }

        protected CustomizeUtility()
        {
        }

        protected CustomizeUtility(Draft draft, string fileBody)
        {
            DraftId = draft.Id;
            FileBody = fileBody;
        }

        public static CustomizeUtility? CreateNew(Draft draft, string fileBody)
        {
            return draft.TryEdit<CustomizeUtility>(
                draft.Id,
                () => new CustomizeUtility(draft, fileBody)
            );
        }

        public static CustomizeUtility? CreateNewOnImport(Draft draft, string fileBody)
        {
            return draft.TryEdit<CustomizeUtility>(
                draft.Id,
                () => new CustomizeUtility(draft, fileBody)
            );
        }
    }
}
