/*
 * Supplies an IMediator that a context can be given when EF Core tooling builds it at design time,
 * outside the application. Publishing completes at once and does nothing, so raised notifications
 * go nowhere; every send and stream call throws NotSupportedException.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using MediatR;

namespace LorreVex.Share.Infrastructure
{
    /// <summary>
    /// Pieces for the EF Core design-time factories, which build a context outside the application.
    /// </summary>
    public static class DesignTimeDbContextHelper
    {
        /// <summary>
        /// A mediator for design time: publishing does nothing, and nothing can be sent.
        /// </summary>
        public class NoMediator : IMediator
        {
            /// <summary>
            /// Returns an already completed task, so a save that awaits publishing at design time
            /// carries on straight away.
            /// </summary>
            public Task Publish(object notification, CancellationToken cancellationToken = default) => Task.CompletedTask;

            public Task Publish<TNotification>(TNotification notification, CancellationToken cancellationToken = default)
                where TNotification : INotification => Task.CompletedTask;

            /// <summary>
            /// No request has a handler here, so this throws NotSupportedException when called,
            /// before any task is returned.
            /// </summary>
            public Task<TResponse> Send<TResponse>(IRequest<TResponse> request, CancellationToken cancellationToken = default)
                => throw new NotSupportedException();

            public Task Send<TRequest>(TRequest request, CancellationToken cancellationToken = default) where TRequest : IRequest
                => throw new NotSupportedException();

            public Task<object> Send(object request, CancellationToken cancellationToken = default)
                => throw new NotSupportedException();

            public IAsyncEnumerable<TResponse> CreateStream<TResponse>(IStreamRequest<TResponse> request, CancellationToken cancellationToken = default)
                => throw new NotSupportedException();

            public IAsyncEnumerable<object> CreateStream(object request, CancellationToken cancellationToken = default)
                => throw new NotSupportedException();
        }
    }
}
