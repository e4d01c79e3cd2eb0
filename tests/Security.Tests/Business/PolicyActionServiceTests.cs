/*
 * Tests PolicyActionService's orphaned-groups vote and its ignore action against a mocked
 * enforcement repository, policy-manager factory and security context. The constructor builds one
 * fixture: any principal maps to a context whose user in tenant 1 has id 5, and violation 7 is an
 * OrphanedGroupsAndTeams violation on resource 30 with 5 days to resolve. The clock is fixed at
 * _now. Each test calls one service method and then inspects what reached the repository or the
 * shared policy manager.
 */
using System;
using System.Collections.Generic;
using System.Security.Principal;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.DTO.Policies.Actions;
using MivaVex.SecurityManager.Base.DTO.Users;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Policies;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Policies;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Email;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Policies;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Business.Email;
using MivaVex.SecurityManager.Business.Policies.Actions.Services;
using MivaVex.SecurityManager.Business.Policies.Interfaces;
using Moq;
using Xunit;

namespace Security.Tests.Business
{
    public class PolicyActionServiceTests
    {
        /// <summary>
        /// A fixed instant lets the dates the service computes be compared exactly; the ignore test
        /// counts working days from this Friday.
        /// </summary>
        private static readonly DateTime _now = new DateTime(2024, 3, 1, 9, 0, 0, DateTimeKind.Utc); // a Friday

        private readonly Mock<IPolicyEnforcementRepository> _repository = new Mock<IPolicyEnforcementRepository>();
        private readonly Mock<IPolicyManager> _policyManager = new Mock<IPolicyManager>();
        private readonly PolicyActionService _service;

        public PolicyActionServiceTests()
        {
            var userContext = new Mock<IPointSecurityContext>();
            userContext.Setup(c => c.GetUser(1)).Returns(new UserDto { Id = 5, Name = "user" });
            userContext.Setup(c => c.GetBasePermissions(1)).Returns(new PointUserPermissionsBase { PointRolePermissions = PointRBSBasePermissionsEnum.None });
            var contextFactory = new Mock<IPointSecurityContextFactory>();
            contextFactory.Setup(f => f.CreateSecurityContext(It.IsAny<IPrincipal>())).Returns(userContext.Object);
            // User 5 holds task 11 on violation 7, so the service finds a task for the voter.
            _repository.Setup(r => r.GetUserTaskForPolicyViolation(7, 5)).ReturnsAsync(11);
            _repository.Setup(r => r.GetPolicyViolation(7)).ReturnsAsync(new PolicyViolationInfo
            {
                Id = 7, Type = PolicyTypeEnum.OrphanedGroupsAndTeams, ResourceId = 30, PolicyOptions = new PolicyOptions { DaysToResolvePolicy = 5 }
            });
            var managerFactory = new Mock<IPolicyManagerFactory>();
            // Every manager the factory builds for tenant 1 is the shared _policyManager, so its
            // verifications observe the service's calls.
            managerFactory.Setup(f => f.CreatePolicyManager(1, It.IsAny<PolicyViolationInfo>())).Returns(_policyManager.Object);
            // An empty email list means no emails come back for the service to send.
            _policyManager.Setup(m => m.CompletePolicyViolation(It.IsAny<int?>(), It.IsAny<PolicyViolationInfo>(), It.IsAny<string>(), It.IsAny<bool>()))
                .ReturnsAsync(new List<EmailRequestDTO>());
            // Mock.Of with a predicate sets up UtcNow to return _now.
            var clock = Mock.Of<IDateTimeProvider>(c => c.UtcNow == _now);

            _service = new PolicyActionService(_repository.Object, managerFactory.Object, contextFactory.Object, Mock.Of<IEmailSenderFactory>(), clock);
        }

        // The vote is kept on the violation's log in the form its timeline reads back, and the
        // voter's own task is done.
        [Fact]
        public async Task VoteIsLoggedAndTheVotersTaskCompleted()
        {
            NewPolicyViolationActionLogInfo log = null;
            // The callback captures the log entry the service builds, so its fields can be
            // checked.
            _repository.Setup(r => r.CreatePolicyViolationActionLog(It.IsAny<NewPolicyViolationActionLogInfo>()))
                .Callback<NewPolicyViolationActionLogInfo>(l => log = l).Returns(Task.CompletedTask);

            await _service.VoteOrphanedGroupsAndTeams(new GenericPrincipal(new GenericIdentity("user"), null), new OrphanedPolicyVoteActionDTO
            {
                TenantId = 1, PolicyViolationId = 7, VoteType = OrphanedGroupsAndTeamsVoteActionTypeEnum.KeepInGroup, VoteForExistingMemberId = 9
            });

            Assert.Equal(PolicyLogTypeEnum.Vote, log.LogType);
            Assert.Equal(5, log.PrincipalId);
            // Reading InfoJson back through GetVoteFromJson confirms that the stored JSON
            // round-trips to the same vote type and member.
            var vote = OrphanedPolicyVoteActionDTO.GetVoteFromJson(log.InfoJson);
            Assert.Equal(OrphanedGroupsAndTeamsVoteActionTypeEnum.KeepInGroup, vote.VoteType);
            Assert.Equal(9, vote.VoteForExistingMemberId);
            _repository.Verify(r => r.CompletePolicyViolationUserTask(1, 7, 5, _now));
        }

        // An ignored violation is completed without a compliance check, and its resource is left
        // out of detection for the policy's working days to resolve.
        [Fact]
        public async Task IgnoreCompletesWithoutComplianceCheckAndIgnoresTheResourceForOnePeriod()
        {
            await _service.IgnorePolicyViolation(new GenericPrincipal(new GenericIdentity("user"), null),
                new PolicyBaseActionDTO { TenantId = 1, PolicyViolationId = 7, Comment = "known" });

            // Five working days from Friday 1 March skip the weekend: Mon 4, Tue 5, Wed 6, Thu 7,
            // Fri 8. The ignore therefore ends on 8 March, which is _now plus seven calendar days.
            _repository.Verify(r => r.InsertOrUpdateIgnoredPolicy(1, PolicyTypeEnum.OrphanedGroupsAndTeams, 30, _now.AddDays(7)));
            // The manager is called with the acting user's id 5, the violation loaded for id 7,
            // the action's comment and false.
            _policyManager.Verify(m => m.CompletePolicyViolation(5, It.Is<PolicyViolationInfo>(p => p.Id == 7), "known", false));
        }
    }
}
