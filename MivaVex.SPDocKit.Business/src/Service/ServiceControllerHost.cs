using System;
using System.ServiceProcess;

namespace MivaVex.SPDocKit.Business.Service
{
    /// <summary>
    /// Starts and stops a Windows service through the service control manager.
    /// </summary>
    public class ServiceControllerHost
    {
        private static readonly TimeSpan _timeout = TimeSpan.FromMinutes(2);

        /// <summary>
        /// Brings the service up: a running service is stopped first, so it starts afresh. A
        /// failure is given in the result, not thrown.
        /// </summary>
        public ServiceOperationResult StartService(string serviceName)
        {
            try
            {
                using (var controller = new ServiceController(serviceName))
                {
                    if (controller.Status == ServiceControllerStatus.Running)
                    {
                        controller.Stop();
                    }
                    if (controller.Status != ServiceControllerStatus.Stopped)
                    {
                        controller.WaitForStatus(ServiceControllerStatus.Stopped, _timeout);
                    }

                    controller.Start();
                    controller.WaitForStatus(ServiceControllerStatus.Running, _timeout);
                }
                return new ServiceOperationResult { Success = true };
            }
            catch (Exception ex)
            {
                return new ServiceOperationResult { Success = false, ErrorMessage = ex.Message };
            }
        }

        /// <summary>
        /// Stops the service and waits until it has stopped; throws where it cannot.
        /// </summary>
        public void StopService(string serviceName)
        {
            using (var controller = new ServiceController(serviceName))
            {
                if (controller.Status == ServiceControllerStatus.Stopped)
                {
                    return;
                }
                if (controller.Status != ServiceControllerStatus.StopPending)
                {
                    controller.Stop();
                }
                controller.WaitForStatus(ServiceControllerStatus.Stopped, _timeout);
            }
        }
    }
}
