using System;

namespace MivaVex.SecurityManager.ServiceBus.Abstractions
{
    /// <summary>
    /// Base for commands sent over the command bus to a named queue. The sender and the receiver
    /// may be different classes: a command reaches the handler subscribed for the class whose
    /// Name it carries, and its values travel as JSON.
    /// </summary>
    public abstract class ServiceBusCommand
    {
        /// <summary>
        /// The name the command travels under; a subscription for a command class receives the
        /// commands sent under that class's name.
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// When the object the command is about was last refreshed, as the sender knew it.
        /// </summary>
        public DateTime? LastRefresh { get; set; }

        /// <summary>
        /// True when a user asked for the work, false when a schedule did.
        /// </summary>
        public bool IsManualTriggered { get; set; }
    }
}
