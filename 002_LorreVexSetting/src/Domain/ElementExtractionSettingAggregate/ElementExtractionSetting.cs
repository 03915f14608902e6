/*
 * Holds two logic settings per draft and element type key: one for extracting elements (any value
 * type) and one for a display name property (string). Creation and Update run inside
 * Draft.TryEdit, so they fail on a wrong or fixed draft and otherwise move an unedited draft into
 * OnEdit. Each change queues an event carrying a full Snapshot. State can be rebuilt by
 * FromSnapshot and then brought forward by PlayBackDomainEvent, which reapplies the Updated
 * snapshots for this type key.
 */
using LorreVex.Setting.Domain.Common;
using LorreVex.Setting.Domain.DomainService;
using LorreVex.Setting.Domain.Exceptions;
using LorreVex.Share.Domain;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LorreVex.Setting.Domain.ElementExtractionSettingAggregate
{
    public class ElementExtractionSetting : Entity, IAggregateRoot
    {
        LogicSetting _extractionLogicSetting;
        LogicSetting _displayNameLogicSetting;

        public Guid DraftId { get; private set; }
        public string TypeKey { get; private set; }

        protected ElementExtractionSetting()
        {
        }
        protected ElementExtractionSetting(DraftAggregate.Draft draft, string typeKey, ILogicSettingData extractionLogicData, ILogicSettingData displayNameLogicData)
        {
            DraftId = draft.Id;
            TypeKey = typeKey;

            _extractionLogicSetting = new LogicSetting(draft.Id, LogicAggregate.LogicCategory.ExtractElements, ElementTypeAggregate.ValueType.Any);
            extractionLogicData.Apply(draft, _extractionLogicSetting);

            _displayNameLogicSetting = new LogicSetting(draft.Id, LogicAggregate.LogicCategory.ExtractProperty, ElementTypeAggregate.ValueType.String);
            displayNameLogicData.Apply(draft, _displayNameLogicSetting);
            // Queued after both Apply calls, so the event's snapshot holds the applied logic data.
            AddDomainEvent(new ElementExtractionSettingCreated(draft, this));
        }

        public async static Task<ElementExtractionSetting> CreateNew(DraftAggregate.Draft draft, string typeKey, ILogicSettingData extractionLogicData, ILogicSettingData displayNameLogicData, ConfigurationDomainService service)
        {
            // The uniqueness check is per draft id and type key; CreateNewOnImport has no such
            // check.
            var isExist = await service.IsElementExtractionSettingExist(draft.Id, typeKey);
            if (isExist)
            {
                throw new SettingDomainException("Element extraction setting is already exists.");
            }
            // Routing through TryEdit throws for a fixed draft and, on success, moves an unedited
            // draft to OnEdit.
            return draft.TryEdit(draft.Id, () =>
            {
                return new ElementExtractionSetting(draft, typeKey, extractionLogicData, displayNameLogicData);
            });
        }

        public static ElementExtractionSetting CreateNewOnImport(DraftAggregate.Draft draft, string typeKey, ILogicSettingData extractionLogicData, ILogicSettingData displayNameLogicData)
        {
            return draft.TryEdit(draft.Id, () =>
            {
                return new ElementExtractionSetting(draft, typeKey, extractionLogicData, displayNameLogicData);
            });
        }

        public void Update(DraftAggregate.Draft draft, ILogicSettingData extractionLogicData, ILogicSettingData displayNameLogicData)
        {
            // The Updated event is queued only after both Apply calls return, so a throwing Apply
            // queues no event.
            draft.TryEdit(draft.Id, () =>
            {
                extractionLogicData.Apply(draft, _extractionLogicSetting);
                displayNameLogicData.Apply(draft, _displayNameLogicSetting);
                AddDomainEvent(new ElementExtractionSettingUpdated(draft, this));
            });
        }

        public Snapshot MakeSnapshot()
        {
            return new Snapshot(this);
        }

        /// <summary>
        /// Uses the protected parameterless constructor and an object initializer, so no domain
        /// event is queued; DraftId comes from the argument because Snapshot has none.
        /// </summary>
        public static ElementExtractionSetting FromSnapshot(Guid draftId, Snapshot snapshot)
        {
            return new ElementExtractionSetting
            {
                DraftId = draftId,
                TypeKey = snapshot.TypeKey,
                _extractionLogicSetting = LogicSetting.FromSnapshot(draftId, snapshot.ExtractionLogic),
                _displayNameLogicSetting = LogicSetting.FromSnapshot(draftId, snapshot.DisplayNameLogic)
            };
        }

        /// <summary>
        /// Events are applied in the given order; only Updated events in this category for this
        /// TypeKey change state, and Created events are skipped. DraftId is reassigned afterwards
        /// to the given draft.
        /// </summary>
        public void PlayBackDomainEvent(Guid draftId, IEnumerable<DomainEvent.IConfigurationDomainEvent> events)
        {
            foreach (var @event in events)
            {
                if (@event.Category != DomainEvent.EventCategory.ElementExtractionSetting)
                {
                    continue;
                }
                if (@event.ElementType != TypeKey)
                {
                    continue;
                }
                if (@event is ElementExtractionSettingUpdated updated)
                {
                    ApplySnapshot(updated.ConcreteData);
                }
            }
            DraftId = draftId;
        }

        void ApplySnapshot(Snapshot snapshot)
        {
            // PlayBackDomainEvent already filters by ElementType, which each event copies from its
            // snapshot's TypeKey.
            if (snapshot.TypeKey != TypeKey)
            {
                throw new SettingDomainException($"Target missmatch ElementType=({TypeKey} : {snapshot.TypeKey})");
            }
            _extractionLogicSetting.ApplySnapshot(snapshot.ExtractionLogic);
            _displayNameLogicSetting.ApplySnapshot(snapshot.DisplayNameLogic);
        }

        /// <summary>
        /// Payload of both Created and Updated events: the type key plus snapshots of the two logic
        /// settings, serialized together with Jil.
        /// </summary>
        public class Snapshot : DomainEvent.IDomainEventData
        {
            public string TypeKey { get; private set; }
            public LogicSettingSnapshot ExtractionLogic { get; private set; }
            public LogicSettingSnapshot DisplayNameLogic { get; private set; }

            private Snapshot()
            {
            }
            public Snapshot(ElementExtractionSetting setting)
            {
                TypeKey = setting.TypeKey;
                ExtractionLogic = setting._extractionLogicSetting.MakeSnapshot();
                DisplayNameLogic = setting._displayNameLogicSetting.MakeSnapshot();
            }

            public string Serialize()
            {
                return Jil.JSON.Serialize(this);
            }
            public static Snapshot Deserialize(string json)
            {
                return Jil.JSON.Deserialize<Snapshot>(json);
            }
        }
    }
}
