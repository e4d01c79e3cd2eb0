using System;
using System.Collections.Generic;

namespace MivaVex.Point.Voyager.Dtos
{
    /// <summary>
    /// The Description attributes hold display text, so ScreenSharing shows as "Screen Sharing".
    /// Members have implicit values 0 to 3. Newtonsoft.Json writes enums as numbers by default, so
    /// reordering them changes the serialized values.
    /// </summary>
    public enum CallModalities
    {
        [System.ComponentModel.Description("Audio")]
        Audio,
        [System.ComponentModel.Description("Video")]
        Video,
        [System.ComponentModel.Description("Screen Sharing")]
        ScreenSharing,
        /// <summary>
        /// Kept for modalities that match none of the other members.
        /// </summary>
        [System.ComponentModel.Description("Unknown")]
        Unknown
    }

    /// <summary>
    /// Represents a Teams voice or video call.
    /// </summary>
    public class TeamsCallRecord
    {
        /// <summary>
        /// When the call started.
        /// </summary>
        public DateTime StartTime { get; set; }

        /// <summary>
        /// The duration of the call in seconds.
        /// </summary>
        public double Duration { get; set; }

        /// <summary>
        /// Whether this was a private call between 2 people or a conference call.
        /// </summary>
        public bool PrivateCall { get; set; }

        /// <summary>
        /// List of call participants.
        /// </summary>
        public List<CallParticipant> Participants { get; set; }

        /// <summary>
        /// List of call modalities used.
        /// </summary>
        public List<CallModalities> Modalities { get; set; }
    }

    /// <summary>
    /// Represents a call participant.
    /// </summary>
    public class CallParticipant
    {
        /// <summary>
        /// The user ID of the participant.
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// Whether the participant's device OS is Windows.
        /// </summary>
        public bool WindowsPlatform { get; set; }
    }
}
