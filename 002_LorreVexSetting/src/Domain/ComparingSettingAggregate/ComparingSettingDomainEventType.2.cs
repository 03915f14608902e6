using LorreVex.Share.Domain;

namespace LorreVex.Setting.Domain.ComparingSettingAggregate
{
    /// <summary>
    /// Event type ids for the comparing setting aggregate; the Enabled and Updated members
    /// referenced by the events live elsewhere in this class.
    /// </summary>
    public class ComparingSettingDomainEventType: Enumeration
    {
        public ComparingSettingDomainEventType(int id, string name) : base(id, name)
        {
        }
    }
}
