/*
 * Checks that PolicyActionProgressNotifierService.ExecuteActionWithResult gets a policy-violation
 * notifier for the given initial state and hands it to the action. The action's success or
 * exception becomes an (executed, result) pair, and the notifier is started and then finished as
 * Completed or Error.
 */
using System;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Notifier;
using MivaVex.SecurityManager.Business.Policies.Actions.Services;
using Moq;
using Xunit;

namespace Security.Tests.Business
{
    public class PolicyActionProgressNotifierServiceTests
    {
        // The action runs under the violation's notifier, which is started and then finished with
        // the outcome; a failing action is not thrown on but answered as not executed.
        [Theory]
        [InlineData(false, true, ProgressActionStateEnum.Completed)]
        [InlineData(true, false, ProgressActionStateEnum.Error)]
        public async Task ActionOutcomeIsReportedThroughTheViolationsNotifier(bool fails, bool expectedExecuted, ProgressActionStateEnum expectedState)
        {
            var notifier = new Mock<IProgressNotifier>();
            var initialState = new PolicyViolationProgressNotifierInitialState(1, 7, ProgressJobTypeEnum.SiteArchive, null, Mock.Of<IPointSecurityContext>());
            var notifiers = new Mock<IUserActionsProgressNotifierService>();
            // The notifier factory answers this initial state with the one mock notifier, so the
            // action and the verifications below see the same object.
            notifiers.Setup(n => n.CreatePolicyViolationProgressNotifier(initialState)).Returns(notifier.Object);
            var service = new PolicyActionProgressNotifierService(notifiers.Object);

            var (executed, result) = await service.ExecuteActionWithResult<int, string>(3, initialState, (parameter, progressNotifier) =>
            {
                Assert.Same(notifier.Object, progressNotifier);
                // The throw expression raises synchronously inside the delegate rather than
                // returning a faulted task, and the service still reports it as not executed.
                return fails ? throw new InvalidOperationException("failed") : Task.FromResult("done " + parameter);
            });

            Assert.Equal(expectedExecuted, executed);
            // A failed action yields the default result, which is null for string.
            Assert.Equal(fails ? null : "done 3", result);
            notifier.Verify(n => n.OnJobStarted(null));
            notifier.Verify(n => n.OnJobFinished(null, expectedState));
        }
    }
}
