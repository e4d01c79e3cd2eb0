/*
 * Converts email requests between the DTO used by callers and the entry stored by the data layer,
 * in both directions. The forward map turns the priority enum into a byte and the message data
 * object into a JSON string. The reverse map undoes both steps, and the two maps share one set of
 * serializer settings.
 */
using AutoMapper;
using Newtonsoft.Json;
using MivaVex.SecurityManager.Base.DTO.Email;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Email;
using MivaVex.SecurityManager.DataLayer;

namespace MivaVex.SecurityManager.Business.Utilities.AutoMapper.Profiles
{
    /// <summary>
    /// This is the profile for the EmailRequestEntry class
    /// </summary>
    public class EmailProfile : Profile
    {
        #region Members

        /// <summary>
        /// TypeNameHandling.All writes type names into the JSON, so message data keeps its concrete
        /// types when it is read back.
        /// </summary>
        private readonly JsonSerializerSettings _jsonSerializerSettings = new JsonSerializerSettings()
        {
            TypeNameHandling = TypeNameHandling.All,
            Formatting = Formatting.None,
        };

        #endregion

        #region Constructors

        /// <summary>
        /// Class constructor
        /// </summary>
        public EmailProfile()
        {
            //  Declare
            this.CreateMap<EmailRequestDTO, EmailRequestEntry>()
                .ForMember(dest => dest.Priority, opt => opt.MapFrom(src => (byte)src.Priority))
                .ForMember(dest => dest.MessageData, opt => opt.MapFrom(src => JsonConvert.SerializeObject(src.MessageData, this._jsonSerializerSettings)));

            // Reverse of the map above: the stored byte is cast back to EmailPriorityEnum. The
            // JSON text is deserialized as MessageDataDTO with the same settings used to write it.
            this.CreateMap<EmailRequestEntry, EmailRequestDTO>()
                .ConstructUsing(x => new EmailRequestDTO())
                .ForMember(dest => dest.Priority, opt => opt.MapFrom(src => (EmailPriorityEnum)src.Priority))
                .ForMember(dest => dest.MessageData, opt => opt.MapFrom(src => JsonConvert.DeserializeObject<MessageDataDTO>(src.MessageData, this._jsonSerializerSettings)));
        }
        #endregion
    }
}
