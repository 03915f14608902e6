/*
 * Holds, for one type key and property key inside a draft, four logic settings (grouping,
 * comparing, and sorting for a first and a second model) plus an optional simple-mode preset with
 * its parameter values. Creation and edits run inside draft.TryEdit or TryEditAsync and raise
 * domain events, each built from a Snapshot of the whole setting. Advanced-mode creation fills the
 * four logic settings from supplied data, then looks for a simple preset matching their four logic
 * ids; if one is found, the setting switches to Simple mode and the logics' parameter values are
 * copied into the preset parameters. Snapshots serialize to JSON through Jil and are used to
 * rebuild a setting (FromSnapshot) or to overwrite one when Updated events are replayed onto a
 * draft (PlayBackDomainEvent, ApplySnapshot).
 */
using LorreVex.Setting.Domain.Common;
using LorreVex.Setting.Domain.DomainEvent;
using LorreVex.Setting.Domain.Exceptions;
using LorreVex.Setting.Domain.SimpleGroupingLogicAggregate;
using LorreVex.Share.Domain;
using Jil;
using MediatR;
using Newtonsoft.Json;

namespace LorreVex.Setting.Domain.GroupingSettingAggregate;

/// <summary>
/// Identified within a draft by the pair TypeKey and PropertyKey; both CreateNew overloads reject a
/// second setting for the same pair through the domain service, but CreateNewOnImport does not
/// check.
/// </summary>
public class GroupingSetting : Entity, IAggregateRoot
{
    /// <summary>
    /// Each constructor creates all four logic settings with the draft id and the property's value
    /// type: the first two with category Compare, the last two with category Sort. In Simple mode
    /// they are created but not filled from any data.
    /// </summary>
    private LogicSetting _groupingLogicSetting;
    private LogicSetting _groupingComparingLogicSetting;
    private LogicSetting _sortLogicSettingForFirstModel;
    private LogicSetting _sortLogicSettingForSecondModel;

    public Guid DraftId { get; private set; }

    public string TypeKey { get; private set; } = null!;
    public string PropertyKey { get; private set; } = null!;
    /// <summary>
    /// The property's value type at creation; SetSimpleLogic throws if a preset's TargetType
    /// differs from it, and ApplySnapshot never changes it.
    /// </summary>
    public ElementTypeAggregate.ValueType TargetType { get; private set; } = null!;
    /// <summary>
    /// Advanced after the first constructor, and Simple after the second constructor, after Update,
    /// or once a matching preset is found by SetSimpleLogicByCurrentState.
    /// </summary>
    public GroupingLogicSettingMode Mode { get; private set; } = null!;

    public bool IsEnabled { get; private set; }

    /// <summary>
    /// Stays null until SetSimpleLogic runs, so an advanced setting with no matching preset keeps
    /// it null unless a snapshot supplies one.
    /// </summary>
    public Guid? SimpleLogicId { get; private set; }
    /// <summary>
    /// One value per parameter of the current preset; SetSimpleLogic rebuilds it in place, while
    /// FromSnapshot and ApplySnapshot replace it with a new list.
    /// </summary>
    private List<SimpleGroupingLogicParameterValue> _simpleLogicParameters = new List<SimpleGroupingLogicParameterValue>();


    /// <summary>
    /// Used by FromSnapshot, which fills every member through an object initializer instead of
    /// running either creating constructor.
    /// </summary>
    protected GroupingSetting()
    { }

    /// <summary>
    /// Advanced-mode constructor: creates the four empty logic settings first, so that each data
    /// object can apply itself to its own setting in the fixed order grouping, comparing,
    /// first-model sort, second-model sort.
    /// </summary>
    protected GroupingSetting(DraftAggregate.Draft draft,
                              string typeKey,
                              ElementTypeAggregate.Property property,
                              bool isEnabled,
                              ILogicSettingData groupingLogicData,
                              ILogicSettingData groupingComparingLogicData,
                              ILogicSettingData sortLogicDataForFirstModel,
                              ILogicSettingData sortLogicDataForSecondModel)
    {
        DraftId = draft.Id;
        TypeKey = typeKey;
        PropertyKey = property.Key.Value;
        TargetType = property.ValueType;

        Mode = GroupingLogicSettingMode.Advanced;

        IsEnabled = isEnabled;

        _groupingLogicSetting = new LogicSetting(draft.Id, LogicAggregate.LogicCategory.Compare, property.ValueType);
        _groupingComparingLogicSetting = new LogicSetting(draft.Id, LogicAggregate.LogicCategory.Compare, property.ValueType);
        _sortLogicSettingForFirstModel = new LogicSetting(draft.Id, LogicAggregate.LogicCategory.Sort, property.ValueType);
        _sortLogicSettingForSecondModel = new LogicSetting(draft.Id, LogicAggregate.LogicCategory.Sort, property.ValueType);

        groupingLogicData.Apply(draft, _groupingLogicSetting);
        groupingComparingLogicData.Apply(draft, _groupingComparingLogicSetting);
        sortLogicDataForFirstModel.Apply(draft, _sortLogicSettingForFirstModel);
        sortLogicDataForSecondModel.Apply(draft, _sortLogicSettingForSecondModel);

        // The event takes its snapshot as it is constructed, so it must come after the Apply calls
        // for the Created event to carry the applied logic data.
        AddDomainEvent(new GroupingSettingCreated(draft, this));
    }

    /// <summary>
    /// Simple-mode constructor: the logic settings are only created, and SetSimpleLogic throws on a
    /// preset with the wrong target type before the Created event is raised.
    /// </summary>
    protected GroupingSetting(DraftAggregate.Draft draft,
                              string typeKey,
                              ElementTypeAggregate.Property property,
                              bool isEnabled,
                              SimpleGroupingLogic simpleLogic,
                              IEnumerable<(string parameterName, string value)> parameterValues)
    {
        DraftId = draft.Id;
        TypeKey = typeKey;
        PropertyKey = property.Key.Value;
        TargetType = property.ValueType;

        Mode = GroupingLogicSettingMode.Simple;

        IsEnabled = isEnabled;

        _groupingLogicSetting = new LogicSetting(draft.Id, LogicAggregate.LogicCategory.Compare, property.ValueType);
        _groupingComparingLogicSetting = new LogicSetting(draft.Id, LogicAggregate.LogicCategory.Compare, property.ValueType);
        _sortLogicSettingForFirstModel = new LogicSetting(draft.Id, LogicAggregate.LogicCategory.Sort, property.ValueType);
        _sortLogicSettingForSecondModel = new LogicSetting(draft.Id, LogicAggregate.LogicCategory.Sort, property.ValueType);

        SetSimpleLogic(draft, simpleLogic, parameterValues);

        AddDomainEvent(new GroupingSettingCreated(draft, this));
    }

    /// <summary>
    /// Creates an advanced setting, throwing SettingDomainException if the draft already has one
    /// for this type key and property key. Inside the draft edit the setting may switch itself to
    /// Simple mode, so one call can raise a Created event followed by an Updated event.
    /// </summary>
    public static async Task<GroupingSetting> CreateNew(DraftAggregate.Draft draft,
                                                        string typeKey,
                                                        ElementTypeAggregate.Property property,
                                                        bool isEnabled,
                                                        ILogicSettingData groupingLogicData,
                                                        ILogicSettingData groupingComparingLogicData,
                                                        ILogicSettingData sortLogicDataForFirstModel,
                                                        ILogicSettingData sortLogicDataForSecondModel,
                                                        DomainService.ConfigurationDomainService service)
    {
        // The duplicate check runs before the draft edit starts, so a rejected call never enters
        // TryEditAsync.
        var exists = await service.IsGroupingSettingExist(draft.Id, typeKey, property.Key.Value);
        if (exists)
        {
            throw new SettingDomainException("Grouping setting is already exists.");
        }

        var setting = await draft.TryEditAsync(draft.Id, async () =>
        {
            var setting = new GroupingSetting(draft, typeKey, property, isEnabled, groupingLogicData, groupingComparingLogicData, sortLogicDataForFirstModel, sortLogicDataForSecondModel);
            await setting.SetSimpleLogicByCurrentState(draft, service);
            return setting;
        });

        return setting;
    }

    /// <summary>
    /// Simple-mode variant: the method is async only for the duplicate check, and the construction
    /// itself runs inside the synchronous TryEdit.
    /// </summary>
    public static async Task<GroupingSetting> CreateNew(DraftAggregate.Draft draft,
                                                        string typeKey,
                                                        ElementTypeAggregate.Property property,
                                                        bool isEnabled,
                                                        SimpleGroupingLogic simpleLogic,
                                                        IEnumerable<(string parameterName, string value)> parameterValues,
                                                        DomainService.ConfigurationDomainService service)
    {
        var exists = await service.IsGroupingSettingExist(draft.Id, typeKey, property.Key.Value);
        if (exists)
        {
            throw new SettingDomainException("Grouping setting is already exists.");
        }

        return draft.TryEdit(draft.Id, () =>
        {
            return new GroupingSetting(draft, typeKey, property, isEnabled, simpleLogic, parameterValues);

        });
    }

    /// <summary>
    /// Same as the advanced CreateNew but without the duplicate check, so an existing setting for
    /// the same keys is not rejected here.
    /// </summary>
    public static async Task<GroupingSetting> CreateNewOnImport(DraftAggregate.Draft draft,
                                                                string typeKey,
                                                                ElementTypeAggregate.Property property,
                                                                bool isEnabled,
                                                                ILogicSettingData groupingLogicData,
                                                                ILogicSettingData groupingComparingLogicData,
                                                                ILogicSettingData sortLogicDataForFirstModel,
                                                                ILogicSettingData sortLogicDataForSecondModel,
                                                                DomainService.ConfigurationDomainService service)
    {
        var setting = await draft.TryEditAsync(draft.Id, async () =>
        {
            var setting = new GroupingSetting(draft, typeKey, property, isEnabled, groupingLogicData, groupingComparingLogicData, sortLogicDataForFirstModel, sortLogicDataForSecondModel);
            await setting.SetSimpleLogicByCurrentState(draft, service);
            return setting;
        });

        return setting;
    }

    /// <summary>
    /// Returns an already completed task because all of its work is synchronous. Nothing happens
    /// unless all four logic settings have a defined logic; the domain service is then asked for a
    /// preset matching the target type and the four logic ids, and a null result leaves the setting
    /// in Advanced mode.
    /// </summary>
    private Task SetSimpleLogicByCurrentState(DraftAggregate.Draft draft,
                                              DomainService.ConfigurationDomainService service)
    {
        if (_groupingLogicSetting.IsDefindLogic &&
            _groupingComparingLogicSetting.IsDefindLogic &&
            _sortLogicSettingForFirstModel.IsDefindLogic &&
            _sortLogicSettingForSecondModel.IsDefindLogic)
        {
            var logic = service.FindSimpleGroupingLogic(TargetType,
                                                        _groupingLogicSetting.LogicId.GetValueOrDefault(),
                                                        _groupingComparingLogicSetting.LogicId.GetValueOrDefault(),
                                                        _sortLogicSettingForFirstModel.LogicId.GetValueOrDefault(),
                                                        _sortLogicSettingForSecondModel.LogicId.GetValueOrDefault());

            if (logic != null)
            {
                // Starts from the preset's default parameter values, which the loop below then
                // overwrites with the values copied from the logics.
                SetSimpleLogic(draft, logic, Enumerable.Empty<(string parameterName, string value)>());

                foreach (var parameter in logic.Parameters)
                {
                    // Only the first mapping target of each preset parameter is read; its
                    // TargetLogic chooses which of the four logic settings supplies the value.
                    var target = parameter.MappingTarget.FirstOrDefault();

                    LogicSetting? applying = null;
                    if (target?.TargetLogic == GroupingLogicType.Grouping)
                    {
                        applying = _groupingLogicSetting;
                    }
                    if (target?.TargetLogic == GroupingLogicType.Compare)
                    {
                        applying = _groupingComparingLogicSetting;
                    }
                    if (target?.TargetLogic == GroupingLogicType.SortForFirstModel)
                    {
                        applying = _sortLogicSettingForFirstModel;
                    }
                    if (target?.TargetLogic == GroupingLogicType.SortForSecondModel)
                    {
                        applying = _sortLogicSettingForSecondModel;
                    }

#pragma warning disable CS8602
                    // The value is taken from the parameter of the chosen logic setting whose name
                    // equals the target's parameter name (null if none matches), then written to
                    // the preset parameter whose display name matches; if no display name matches,
                    // the value is dropped.
                    var value = applying.Parameters.FirstOrDefault(x => x.ParameterName == target.ParameterName)?.Value;
                    this._simpleLogicParameters.FirstOrDefault(x => x.ParameterDisplayName == parameter.DisplayName)?.SetValue(draft, value);
#pragma warning restore CS8602
                }

                // Switching to Simple mode and raising Updated here, after the parameter values
                // have been copied, lets the event snapshot show the preset together with its
                // copied values.
                Mode = GroupingLogicSettingMode.Simple;

                AddDomainEvent(new GroupingSettingUpdated(draft, this));
            }
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Always leaves the setting in Simple mode: the parameter list is rebuilt from the preset's
    /// defaults, overlaid with parameterValues, and an Updated event is raised even when no value
    /// changed.
    /// </summary>
    public void Update(DraftAggregate.Draft draft,
                       bool isEnabled,
                       SimpleGroupingLogic simpleLogic,
                       IEnumerable<(string parameterName, string value)> parameterValues)
    {
        draft.TryEdit(DraftId, () =>
        {
            IsEnabled = isEnabled;

            SetSimpleLogic(draft, simpleLogic, parameterValues);

            Mode = GroupingLogicSettingMode.Simple;

            AddDomainEvent(new GroupingSettingUpdated(draft, this));
        });
    }

    public void Enable(DraftAggregate.Draft draft)
    {
        // Returns early when already enabled, so no draft edit and no Enabled event happen;
        // Disable mirrors this.
        if (IsEnabled)
        {
            return;
        }

        draft.TryEdit(DraftId, () =>
        {
            IsEnabled = true;
            AddDomainEvent(new GroupingSettingEnabled(draft, this));
        });
    }

    public void Disable(DraftAggregate.Draft draft)
    {
        if (!IsEnabled)
        {
            return;
        }

        draft.TryEdit(DraftId, () =>
        {
            IsEnabled = false;
            AddDomainEvent(new GroupingSettingDisabled(draft, this));
        });
    }

    /// <summary>
    /// Sets the flag directly, with no draft edit and no domain event.
    /// </summary>
    public void UndoRedo(bool isEnabled)
    {
        IsEnabled = isEnabled;
    }

    /// <summary>
    /// Throws before changing anything if the preset's target type differs. Otherwise the parameter
    /// list is replaced with one value per preset parameter at its default, then overlaid by
    /// display name. Example: preset parameters A (default "1") and B (default "2") with values
    /// [(A,"5"),(C,"9")] end as A="5" and B="2", and C is ignored; if a name is given twice, the
    /// later value wins.
    /// </summary>
    private void SetSimpleLogic(DraftAggregate.Draft draft,
                                SimpleGroupingLogic simpleLogic,
                                IEnumerable<(string parameterName, string value)> parameterValues)
    {
        if (simpleLogic.TargetType != TargetType)
        {
            throw new SettingDomainException("Incorrect logic: simpleLogic");
        }

        SimpleLogicId = simpleLogic.Id;

        _simpleLogicParameters.Clear();
        _simpleLogicParameters.AddRange(simpleLogic.Parameters.Select(x => new SimpleGroupingLogicParameterValue(this, x, x.DefaultValue)));

        foreach (var (parameterName, value) in parameterValues)
        {
            _simpleLogicParameters.FirstOrDefault(x => x.ParameterDisplayName == parameterName)?.SetValue(draft, value);
        }
    }

    public Snapshot MakeSnapshot()
    {
        return new Snapshot(this);
    }

    /// <summary>
    /// Enumeration ids stored as ints are turned back into enumeration objects, and the parameter
    /// values and logic settings are rebuilt against the given draftId. No domain event is raised.
    /// </summary>
    public static GroupingSetting FromSnapshot(Guid draftId,
                                               Snapshot snapshot)
    {
        return new GroupingSetting
        {
            DraftId = draftId,
            TypeKey = snapshot.TypeKey,
            PropertyKey = snapshot.PropertyKey,
            TargetType = Share.Domain.Enumeration.FromValue<ElementTypeAggregate.ValueType>(snapshot.TargetType),
            Mode = Share.Domain.Enumeration.FromValue<GroupingLogicSettingMode>(snapshot.Mode),
            IsEnabled = snapshot.IsEnabled,
            SimpleLogicId = snapshot.SimpleLogicId,
            _simpleLogicParameters = snapshot.SimpleLogicParameters.Select(x => SimpleGroupingLogicParameterValue.FromSnapshot(draftId, x)).ToList(),
            _groupingLogicSetting = LogicSetting.FromSnapshot(draftId, snapshot.GroupingLogic),
            _groupingComparingLogicSetting = LogicSetting.FromSnapshot(draftId, snapshot.GroupingComparingLogic),
            _sortLogicSettingForFirstModel = LogicSetting.FromSnapshot(draftId, snapshot.SortLogicForFirstModel),
            _sortLogicSettingForSecondModel = LogicSetting.FromSnapshot(draftId, snapshot.SortLogicForSecondModel)
        };
    }

    /// <summary>
    /// Apply ConfigurationDomainEvents to Slave(ex: Draft) from Master(ex: Configuration)
    /// </summary>
    public void PlayBackDomainEvent(Guid draftId,
                                    IEnumerable<IConfigurationDomainEvent> events)
    {
        // DraftId is set before the replay, so the parameter values rebuilt inside ApplySnapshot
        // are tied to the target draft.
        DraftId = draftId;

        // Events are applied in the order given, so with several Updated events for this setting
        // the last one decides the final state.
        foreach (var @event in events)
        {
            // targeted only this GorupingSetting
            if (@event.Category != EventCategory.GroupingSetting ||
                @event.ElementType != TypeKey ||
                @event.Property != PropertyKey)
            {
                continue;
            }

            // Only Updated events change state here; Created events, and any other event type that
            // passes the filter, leave the setting as it is.
            if (@event is GroupingSettingCreated createEvent)
            {
                // NOP
            }
            else if (@event is GroupingSettingUpdated updateEvent)
            {
                ApplySnapshot(updateEvent.ConcreteData);
            }
        }
    }

    /// <summary>
    /// Throws SettingDomainException if the snapshot belongs to another type key or property key.
    /// DraftId and TargetType are kept; the parameter list is replaced with new values tied to this
    /// DraftId, while the four logic settings are updated in place.
    /// </summary>
    public void ApplySnapshot(Snapshot snapshot)
    {
        // targeted only this GorupingSetting
        if (snapshot.TypeKey != TypeKey ||
            snapshot.PropertyKey != PropertyKey)
        {
            throw new SettingDomainException($"Target missmatch ElementType=({TypeKey} : {snapshot.TypeKey}), Property=({PropertyKey} : {snapshot.PropertyKey}) ");
        }

        Mode = Share.Domain.Enumeration.FromValue<GroupingLogicSettingMode>(snapshot.Mode);
        IsEnabled = snapshot.IsEnabled;
        SimpleLogicId = snapshot.SimpleLogicId;
        _simpleLogicParameters = snapshot.SimpleLogicParameters.Select(x => SimpleGroupingLogicParameterValue.FromSnapshot(this.DraftId, x)).ToList();

        _groupingLogicSetting.ApplySnapshot(snapshot.GroupingLogic);
        _groupingComparingLogicSetting.ApplySnapshot(snapshot.GroupingComparingLogic);
        _sortLogicSettingForFirstModel.ApplySnapshot(snapshot.SortLogicForFirstModel);
        _sortLogicSettingForSecondModel.ApplySnapshot(snapshot.SortLogicForSecondModel);
    }

    /// <summary>
    /// DomainEvent の ConcreateData
    /// </summary>
    [Serializable]
    public class Snapshot : IDomainEventData
    {
        public string TypeKey { get; private set; } = null!;
        public string PropertyKey { get; private set; } = null!;
        /// <summary>
        /// Enumeration values are stored by their Id so that the snapshot holds only plain values;
        /// FromSnapshot and ApplySnapshot convert them back with Enumeration.FromValue.
        /// </summary>
        public int TargetType { get; private set; } = default!;

        public bool IsEnabled { get; private set; }

        public int Mode { get; private set; } = default!;

        public Guid? SimpleLogicId { get; set; }
        /// <summary>
        /// Each parameter value is reduced to its display name, value type and value, which is what
        /// SimpleGroupingLogicParameterValue.FromSnapshot rebuilds from.
        /// </summary>
        public List<ParameterValueSnapshot> SimpleLogicParameters { get; private set; } = null!;

        public LogicSettingSnapshot GroupingLogic { get; private set; } = default;
        public LogicSettingSnapshot GroupingComparingLogic { get; private set; } = default;
        public LogicSettingSnapshot SortLogicForFirstModel { get; private set; } = default;
        public LogicSettingSnapshot SortLogicForSecondModel { get; private set; } = default;

        private Snapshot() { }

        /// <summary>
        /// Also reads the setting's private fields, which a nested class can access, so the
        /// snapshot holds the complete state of the setting.
        /// </summary>
        public Snapshot(GroupingSetting setting)
        {
            TypeKey = setting.TypeKey;
            PropertyKey = setting.PropertyKey;
            TargetType = setting.TargetType.Id;
            IsEnabled = setting.IsEnabled;
            Mode = setting.Mode.Id;
            SimpleLogicId = setting.SimpleLogicId;
            SimpleLogicParameters = setting._simpleLogicParameters.Select(x => new ParameterValueSnapshot(x.ParameterDisplayName, x.ValueType, x.Value)).ToList();
            GroupingLogic = setting._groupingLogicSetting.MakeSnapshot();
            GroupingComparingLogic = setting._groupingComparingLogicSetting.MakeSnapshot();
            SortLogicForFirstModel = setting._sortLogicSettingForFirstModel.MakeSnapshot();
            SortLogicForSecondModel = setting._sortLogicSettingForSecondModel.MakeSnapshot();
        }

        /// <summary>
        /// Serialize and Deserialize go through Jil's JSON; Deserialize is how event records are
        /// turned back into snapshots.
        /// </summary>
        public string Serialize()
        {
            return JSON.Serialize(this);
        }

        public static Snapshot Deserialize(string json)
        {
            return JSON.Deserialize<Snapshot>(json);
        }
    }
}
