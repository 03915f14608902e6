/*
 * Serves logic lists over HTTP under api/v1: one endpoint filters by category and one returns
 * simple grouping logics, both reading through ILogicQueries. The category endpoint checks the
 * route value against the LogicCategory enumeration and queries only when it is recognised.
 */
using LorreVex.Setting.API.DTO;
using LorreVex.Setting.API.Queries;
using LorreVex.Setting.Domain.LogicAggregate;
using LorreVex.Share.Domain;
using MediatR;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Logic = LorreVex.Setting.API.DTO.Logic;

namespace LorreVex.Setting.API.Controllers
{
    #region snippet_ApiController
    [Route("api/v1")]
    [ApiController]
    public class LogicController : ControllerBase
    {
        private readonly IMediator _mediator;
        private readonly ILogicQueries _queries;
        private readonly ILogger<LogicController> _logger;

        /// <summary>
        /// All three dependencies must be non-null, or construction throws ArgumentNullException.
        /// </summary>
        public LogicController(IMediator mediator, ILogicQueries queries, ILogger<LogicController> logger)
        {
            _mediator = mediator ?? throw new ArgumentNullException(nameof(mediator));
            _queries = queries ?? throw new ArgumentNullException(nameof(queries));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        [Route("logics/{category}")]
        [HttpGet]
        [ProducesResponseType(typeof(IEnumerable<Logic>), 200)]
        [ProducesResponseType(400)]
        public async Task<ActionResult<IEnumerable<Logic>>> GetLogics([FromRoute] string category)
        {
            LogicCategory? lc = null;
            // FromDisplayName signals an unrecognised name with InvalidOperationException, which
            // becomes a 400 response instead of an unhandled error.
            try
            {
                lc = Enumeration.FromDisplayName<LogicCategory>(category);
            }
            catch (InvalidOperationException ex)
            {
                // The message quotes every LogicCategory name and joins them with commas, so with
                // two categories X and Y it ends "following 'X', 'Y'.".
                return BadRequest("Unknown category. Valid categories are any of the following " + string.Join(", ", Enumeration.GetAll<LogicCategory>().Select(x => "'" + x.Name + "'")) + ".");
            }

            // The query receives the raw route string, not the parsed category.
            var logics = await _queries.GetLogics(category);

            return Ok(logics);
        }

        [Route("simpleGroupingLogics")]
        [HttpGet]
        [ProducesResponseType(typeof(IEnumerable<Logic>), 200)]
        public async Task<ActionResult<IEnumerable<Logic>>> GetSimpleGroupingLogics()
        {
            // Takes no input and does no validation; the query result is returned with status 200.
            var logics = await _queries.GetSimpleGroupingLogics();

            return Ok(logics);
        }
    }
    #endregion snippet_ApiController
}
