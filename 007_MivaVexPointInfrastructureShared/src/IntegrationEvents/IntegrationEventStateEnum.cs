/*
 * Publishing states of an integration event, each with a fixed numeric value.
 */
namespace MivaVex.Point.Infrastructure.Shared.IntegrationEvents
{
    public enum IntegrationEventStateEnum
    {
        NotPublished = 0,
        Publishing = 1,
        Published = 2,
        PublishedFailed = 3
    }
}
