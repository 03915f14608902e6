/*
 * Serves read-only HTTP endpoints under api/v1/types for element types and their properties. The
 * list endpoint delegates to IElementTypeQueries. The single-type and properties endpoints read
 * every element type from SettingContext, pick the one whose key string matches, and turn domain
 * objects into API DTOs through the two ToDTO overloads. An unknown key yields 404 on both
 * lookups.
 */
using LorreVex.Setting.API.DTO;
using LorreVex.Setting.API.Queries;
using LorreVex.Setting.Infrastructure;
using MediatR;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace LorreVex.Setting.API.Controllers
{
    #region snippet_ApiController
    [Route("api/v1/")]
    [ApiController]
    public class ElementTypeContoroller : ControllerBase
    {
        private readonly IMediator _mediator;
        private readonly IElementTypeQueries _elementTypeQueries;
        private readonly SettingContext _context;
        private readonly ILogger<ElementTypeContoroller> _logger;

        /// <summary>
        /// Every dependency is required: a null argument throws ArgumentNullException at
        /// construction rather than failing later inside a request.
        /// </summary>
        public ElementTypeContoroller(IMediator mediator, IElementTypeQueries elementTypeQueries, SettingContext context, ILogger<ElementTypeContoroller> logger)
        {
            _mediator = mediator ?? throw new ArgumentNullException(nameof(mediator));
            _elementTypeQueries = elementTypeQueries ?? throw new ArgumentNullException(nameof(elementTypeQueries));
            _context = context ?? throw new ArgumentNullException(nameof(context));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        [Route("types")]
        [HttpGet]
        [ProducesResponseType(typeof(IEnumerable<ElementType>), 200)]
        public async Task<ActionResult<IEnumerable<ElementType>>> GetElementTypesAsync()
        {
            // The query result is returned unchanged and does not pass through ToDTO.
            var elementTypes = await _elementTypeQueries.GetElementTypes();
            return Ok(elementTypes);
        }

        #region snippet_Actions
        [Route("types/{key}")]
        [HttpGet]
        [ProducesResponseType(typeof(ElementType), 200)]
        [ProducesResponseType(404)]
        public async Task<ActionResult> GetElementType(string key)
        {
            // The whole ElementTypes set is loaded before filtering. SingleOrDefault returns null
            // when nothing matches and throws InvalidOperationException if two types share the
            // same key string.
            var elementType = (await _context.ElementTypes.ToArrayAsync()).SingleOrDefault(x => x.Key.Value == key);
            if(elementType == null)
            {
                return NotFound();
            }           

            return Ok(ToDTO(elementType));
        }

        [Route("types/{typeKey}/properties")]
        [HttpGet]
        [ProducesResponseType(typeof(IEnumerable<Property>), 200)]
        [ProducesResponseType(404)]
        public async Task<ActionResult> GetPropertiesByType(string typeKey)
        {
            // As in GetElementType, the key comparison on Key.Value runs in .NET, since EF Core
            // cannot translate it to SQL.
            var elementType = (await _context.ElementTypes.ToArrayAsync()).SingleOrDefault(x => x.Key.Value == typeKey);
            if (elementType == null)
            {
                return NotFound();
            }

            // Only the matched type's properties are returned, each mapped by the Property
            // overload. A type with no properties gives an empty list with status 200.
            return Ok(elementType.Properties.Select(x => ToDTO(x)));
        }

        #endregion snippet_Actions

        /// <summary>
        /// Flattens the key value object into two DTO fields, Key and IsBrepAttributeType. Nested
        /// properties are mapped eagerly into a new list.
        /// </summary>
        private ElementType ToDTO(LorreVex.Setting.Domain.ElementTypeAggregate.ElementType elementType)
        {
            return new ElementType
            {
                Key = elementType.Key.Value,
                IsBrepAttributeType = elementType.Key.IsBrepAttributeType,
                ResourceId = elementType.ResourceId,
                Index = elementType.Index,
                Properties = elementType.Properties.Select(x => ToDTO(x)).ToList()
            };
        }

        /// <summary>
        /// Reduces the value type to its Name and copies DependOnEnf from the property's key
        /// alongside the plain fields.
        /// </summary>
        private Property ToDTO(LorreVex.Setting.Domain.ElementTypeAggregate.Property property)
        {
            return new Property
            {
                Key = property.Key.Value,
                ValueType = property.ValueType.Name,
                DependOnEnf =  property.Key.DependOnEnf,
                Category = property.Category,
                ResourceId = property.ResourceId,
                Description = property.Description,
                Index = property.Index,
            };
        }
    }
    #endregion snippet_ApiController
}
