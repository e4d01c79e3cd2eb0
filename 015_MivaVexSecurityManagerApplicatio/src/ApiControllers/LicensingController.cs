/*
 * Exposes license activation and deactivation over HTTP under the "licenses" prefix. Each action
 * calls the licensing service first and returns its result. Only after that call returns does it
 * publish a ResetLicenseCommand to the backend sync queue, so other components can pick up the
 * changed license state.
 */
using System.Threading.Tasks;
using System.Web.Http;
using MivaVex.SecurityManager.Base.DTO;
using MivaVex.SecurityManager.Base.SaaSComponents;
using MivaVex.SecurityManager.Business.Bus.Commands;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.ServiceBus.Abstractions;

namespace MivaVex.SecurityManager.Application.ApiControllers
{
	[RoutePrefix("licenses")]
	public class LicensingController : ApiController
	{
		private readonly ILicensingService _licensingService;
		private readonly ICommandBus _bus;

		public LicensingController(ILicensingService licensingService, ICommandBus bus)
		{
			_licensingService = licensingService;
			_bus = bus;
		}

		/// <summary>
		/// This is the only anonymous action here. A product can be activated before anyone is
		/// signed in.
		/// </summary>
		[AllowAnonymous]
		[HttpPost]
		[Route("online-activation")]
		public async Task<IHttpActionResult> OnlineActivation([FromBody] OnlineActivationDTO credentials)
		{
			await new SynchronizationContextRemover();

			// The final argument is always an empty string. A null body makes the property reads
			// throw before any service call.
			ActivationResultDTO activationResult = _licensingService.ActivateProduct(credentials.Name, credentials.Email, credentials.Key, credentials.Company ,"");
			// Publishing happens whatever the activation result says. If ActivateProduct throws,
			// nothing is published.
			await _bus.Publish(new ResetLicenseCommand(), TaskMaster.Parameters.BackendSyncQueueName);

			return Ok(activationResult);
		}

		[HttpPost]
		[Route("deactivate")]
		public async Task<IHttpActionResult> DeactivateLicense()
		{
			await new SynchronizationContextRemover();

			LicenseDeactivationDTO result = _licensingService.DeactivateProduct();
			await _bus.Publish(new ResetLicenseCommand(), TaskMaster.Parameters.BackendSyncQueueName);

			return Ok(result);
		}
	}
}
