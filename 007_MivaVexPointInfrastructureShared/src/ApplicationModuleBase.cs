/*
 * Runs commands and queries through MediatR, resolving a fresh mediator from a child container for
 * every execution, so objects registered with hierarchical lifetime are new for each attempt and
 * are disposed with it. A command is retried when it fails with ApplicationConcurrencyException,
 * up to the retry count the command carries. Queries run once, with no retry.
 */
using System;
using System.Threading.Tasks;
using MediatR;
using MivaVex.Point.Application.SeedWork.Commands;
using MivaVex.Point.Application.SeedWork.Exceptions;
using MivaVex.Point.Application.SeedWork.Queries;
using Unity;
using Unity.Resolution;

namespace MivaVex.Point.Infrastructure.Shared
{
    public abstract class ApplicationModuleBase
    {
        private readonly IUnityContainer _container;

        protected ApplicationModuleBase(IUnityContainer container)
        {
            _container = container;
        }

        /// <summary>
        /// Each loop pass creates and disposes its own child container, so a retry does not reuse
        /// state from the failed attempt. Any exception other than ApplicationConcurrencyException
        /// leaves the method at once.
        /// </summary>
        protected async Task executeCommand(ICommand command)
        {
            int executionTriesLeft = getExecutionCountWithConcurrencyRetries(command);

            while (true)
            {
                try
                {
                    using var childContainer = _container.CreateChildContainer();
                    IMediator mediatR = childContainer.Resolve<IMediator>();
                    await mediatR.Send(command);

                    break;
                }
                catch (ApplicationConcurrencyException)
                {
                    // With 2 supported retries the budget starts at 3: the first failure leaves 2,
                    // the second leaves 1, and the third reaches 0 and rethrows the original
                    // exception.
                    executionTriesLeft--;

                    if (executionTriesLeft <= 0)
                    {
                        throw;
                    }
                }
            }
        }

        protected async Task<TResult> executeCommand<TResult>(ICommand<TResult> command)
        {
            int executionTriesLeft = getExecutionCountWithConcurrencyRetries(command);

            while (true)
            {
                try
                {
                    using var childContainer = _container.CreateChildContainer();
                    IMediator mediatR = childContainer.Resolve<IMediator>();
                    var commandResult = await mediatR.Send(command);

                    return commandResult;
                }
                catch (ApplicationConcurrencyException)
                {
                    executionTriesLeft--;

                    if (executionTriesLeft <= 0)
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// A command not derived from CommandBase gets 0 retries, so the total is 1 and its first
        /// concurrency failure is rethrown.
        /// </summary>
        private static int getExecutionCountWithConcurrencyRetries(object command)
        {
            return
                ((command as CommandBase)?.ConcurrencyErrorsSupportedRetries ?? 0) +
                1; // one execution and retries
        }


        protected async Task<TResult> executeQuery<TResult>(IQuery<TResult> command)
        {
            using var childContainer = _container.CreateChildContainer();
            IMediator mediatR = childContainer.Resolve<IMediator>();
            var commandResult = await mediatR.Send(command);

            return commandResult;
        }
    }
}
