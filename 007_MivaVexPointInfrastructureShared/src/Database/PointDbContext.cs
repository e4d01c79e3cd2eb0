/*
 * Entity Framework context that carries an optional scope id for integration events, which
 * UnitOfWork.Commit opens before saving and closes afterwards. Starting a scope keeps any id
 * already set, and ending a scope clears it.
 */
using System;
using System.Data.Entity;
using MivaVex.SecurityManager.DataLayer;

namespace MivaVex.Point.Infrastructure.Shared.Database
{
	[DbConfigurationType(typeof(ResilientDbConfiguration))]
	public class PointDbContext : SSMEntities
	{
		public Guid? IntegrationEventsScope { get; private set; }

		public void StartIntegrationEventsScope()
		{
			// A nested start keeps the outer scope's id.
			if (IntegrationEventsScope != null)
			{
				return;
			}

			IntegrationEventsScope = Guid.NewGuid();
		}

		public void EndIntegrationEventsScope()
		{
			IntegrationEventsScope = null;
		}
	}
}
