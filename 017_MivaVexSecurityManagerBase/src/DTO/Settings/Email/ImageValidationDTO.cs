namespace MivaVex.SecurityManager.Base.DTO.Settings.Email
{
    /// <summary>
    /// Whether an uploaded email logo has an accepted format and size.
    /// </summary>
    public class ImageValidationDTO
    {
        public bool IsValidFormat { get; set; }
        public bool isValidSize { get; set; }
    }
}
