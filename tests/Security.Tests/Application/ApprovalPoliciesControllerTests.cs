/*
 * Checks the tenant guard on approval policy actions: a policy whose details name a tenant other
 * than the caller's is reported as not found by both Delete and GetPolicyDetails, and no command
 * reaches the approvals module. The controller sees the tenant, the policy and the caller only
 * through the mock setups below.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Http.Results;
using AutoMapper;
using MivaVex.Point.Approvals.Application.ApprovalPolicies;
using MivaVex.Point.Approvals.Application.ApprovalPolicies.GetApprovalPolicyDetails;
using MivaVex.Point.Approvals.Application.Configuration;
using MivaVex.SecurityManager.Application.Approvals;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.SPO.Authentication;
using Moq;
using Xunit;

namespace Security.Tests.Application
{
    public class ApprovalPoliciesControllerTests
    {
        // A policy of another tenant is answered as not found by delete and details, and delete runs no command.
        [Fact]
        public async Task DeleteAndGetPolicyDetails_AnswerNotFoundForAPolicyOfAnotherTenant()
        {
            var tenantGuid = Guid.NewGuid();
            var tenantService = new Mock<ITenantService>();
            // The caller's tenant guid resolves to database id 4, while policy 7 below reports
            // tenant id 5, so the two ids never match.
            tenantService.Setup(t => t.GetTenantCachedInfo(tenantGuid)).Returns(new TenantCachedInfo { DatabaseId = 4 });
            var approvalsModule = new Mock<IApprovalsModule>();
            approvalsModule.Setup(m => m.ExecuteQuery(It.Is<GetApprovalPolicyDetailsQuery>(q => q.PolicyId == 7)))
                .ReturnsAsync(new ApprovalPolicyDetailsDto { PolicyId = 7, TenantId = 5, StageDefinitions = new List<ApprovalStageDefinitionDto>() });
            var controller = new ApprovalPoliciesController(tenantService.Object, approvalsModule.Object, Mock.Of<IPrincipalService>(), Mock.Of<IMapper>());
            var authenticationContext = Mock.Of<IPointAuthenticationContext>(a => a.TenantGuid == tenantGuid);

            Assert.IsType<NotFoundResult>(await controller.Delete(7, authenticationContext));
            Assert.IsType<NotFoundResult>(await controller.GetPolicyDetails(7, authenticationContext));
            // Times.Never fails the test if Delete sent any command at all, even though it still
            // answered NotFound.
            approvalsModule.Verify(m => m.ExecuteCommand(It.IsAny<IApprovalsCommand>()), Times.Never);
        }
    }
}
