/*
 * Runs every publisher on a timer while L.Stat returns one of three LSE values. StartService arms
 * the first pass after 15 seconds. Each pass calls ProcessAndPublishCommands on the six publishers
 * in a fixed order, and the next pass is scheduled 60 seconds after the current one ends, so
 * passes never overlap.
 */
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Activation;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using MivaVex.SecurityManager.TaskMaster.Publishers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;

namespace MivaVex.SecurityManager.TaskMaster
{
    public class TaskMasterPublisher
    {
        private readonly Timer _timer;
        private readonly ICommandBus _commandBus;
        private readonly List<IPublisher> _publishers;

        public TaskMasterPublisher(ICommandBus commandBus, ISiteCollectionPublisher siteCollectionPublisher, ISecurityGroupsPublisher groupsPublisher, IUsersRefreshPublisher usersRefreshPublisher, IAutodiscoverPublisher autodiscoverPublisher, IGlobalAdminsPublisher globalAdminsPublisher, IUnusedContentPublisher unusedContentPublisher)
        {
            _commandBus = commandBus;

            _publishers = new List<IPublisher>
            {
                siteCollectionPublisher,
                groupsPublisher,
                usersRefreshPublisher,
                autodiscoverPublisher,
                globalAdminsPublisher,
                unusedContentPublisher
            };

            _timer = new Timer();
            // With AutoReset off, the timer fires once, and it is rearmed only in the finally
            // block of the handler.
            _timer.AutoReset = false;
            _timer.Elapsed += _timer_Elapsed;
        }

        private void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                if (!shouldProcessCommands())
                {
                    return;
                }

                foreach (var publisher in _publishers)
                {
                    // Each publisher has its own try/catch, so a failing publisher is logged and
                    // the others still run in this pass.
                    try
                    {
                        publisher.ProcessAndPublishCommands(_commandBus);
                    }
                    catch (Exception ex)
                    {

                        Console.WriteLine($"Publish command error, Publisher: {publisher.GetType()} Error: {ex}");
                        LogManager.WriteException(ex, $"Publish command error, Publisher: {publisher.GetType()}", true);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                LogManager.WriteException(ex, "", false);
            }
            finally
            {
                // This runs even when the status check returns early or an exception escapes, so
                // the loop keeps going.
                ScheduleNextRuntime(60);
            }
        }

        public void ScheduleNextRuntime(int secondsDelay)
        {
            // Interval is in milliseconds, so 60 seconds becomes 60000.
            _timer.Interval = secondsDelay * 1000;
            _timer.Start();
        }

        public void StartService()
        {
            ScheduleNextRuntime(15);
        }


        static bool shouldProcessCommands()
        {
            var status = L.Stat();
            // Passes only for LSE.Valid, LSE.AutoActivate or LSE.StandardOfflineGrace. Any other
            // value skips the pass, but the timer is still rearmed.
            return new[] { Base.Enums.LSE.Valid, Base.Enums.LSE.AutoActivate, Base.Enums.LSE.StandardOfflineGrace}.Contains(status);
        }
    }
}
