using System;
using MediatR;

namespace MivaVex.Point.Domain.SeedWork
{
    /// <summary>
    /// Something that happened in the domain. Published through MediatR as a notification.
    /// </summary>
    public interface IDomainEvent : INotification
    {
        Guid Id { get; }
        DateTime OccurredOn { get; }
    }
}
