/*
 * Builds element types and their properties from customize-table rows, and writes them back out as
 * rows. Read is called once per row with a shared dictionary and a set of newly created keys. The
 * first row for a type key resolves the type from the repository or creates it, and later rows add
 * properties. Write emits one row for the type and one row per property, each placed by its stored
 * index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LorreVex.Setting.Domain.ElementTypeAggregate;
using LorreVex.Share.Domain;
using ValueType = LorreVex.Setting.Domain.ElementTypeAggregate.ValueType;

namespace LorreVex.Setting.API.Application.CustomizeTable {
    public class ElementTypeHandler {
        private readonly IElementTypeRepository _elementTypeRepository;

        public ElementTypeHandler(IElementTypeRepository elementTypeRepository) {
            _elementTypeRepository = elementTypeRepository ?? throw new ArgumentNullException(nameof(elementTypeRepository));
        }

        /// <summary>
        /// On the first row for a type key only the type is resolved; that row's Property column is
        /// not read in this branch.
        /// </summary>
        public async Task Read(Dictionary<string, ElementType> typeDictionary, HashSet<string> createdNew, CustomizeTableRecord record) {
            if (!typeDictionary.ContainsKey(record.ElementType)) {
                var elementType = await _elementTypeRepository.GetByKeyAsync(record.ElementType);
                if (elementType == null) {
                    // A new type's index is one past the largest index in the dictionary, not in
                    // the repository. For example, collected indexes 1, 2 and 5 give 6, and an
                    // empty dictionary gives 1.
                    var index = typeDictionary.Any() ? typeDictionary.Values.Max(x => x.Index) + 1 : 1;
                    var typeKey = new TypeKey(record.ElementType);
                    elementType = _elementTypeRepository.Add(new ElementType(typeKey, record.ResourceId, record.Supported,
                        record.JamaEqv, index));
                    // Recording the key lets later rows for this type skip Update, since the
                    // entity was only just passed to Add.
                    createdNew.Add(record.ElementType);
                }

                typeDictionary[record.ElementType] = elementType;
            } else {
                // A Property of "-" marks the type's own row, and a property the type already has
                // is ignored, so a repeated row adds nothing.
                if (record.Property != "-" && !typeDictionary[record.ElementType].HasProperty(record.Property)) {
                    // The ValueType column must match the display name of a ValueType entry.
                    var valueType = Enumeration.FromDisplayName<ValueType>(record.ValueType);
                    typeDictionary[record.ElementType]
                        .AddProperty(record.Property, valueType, record.Category, record.ResourceId,record.Supported, "", record.JamaEqv);
                    if (!createdNew.Contains(record.ElementType)) {
                        _elementTypeRepository.Update(typeDictionary[record.ElementType]);
                    }
                }
            }
        }

        public void Write(WritingNote note, ElementType elementType) {
            // The type row carries only the type-level columns; Property stays unset.
            note.Note(new CustomizeTableRecord {
                ElementType = elementType.Key.Value,
                ResourceId = elementType.ResourceId,
                Supported = elementType.Supported,
                JamaEqv = elementType.JamaEqv
            }, elementType.Index);

            // Each property row repeats the type key so that on import it groups under the same
            // dictionary entry.
            foreach (var p in elementType.Properties) {
                note.Note(new CustomizeTableRecord {
                    ElementType = elementType.Key.Value,
                    Property = p.Key.Value,
                    ValueType = p.ValueType.Name,
                    Category = p.Category,
                    ResourceId = p.ResourceId,
                    Supported = p.Supported,
                    JamaEqv = p.JamaEqv
                }, p.Index);
            }
        }
    }
}
