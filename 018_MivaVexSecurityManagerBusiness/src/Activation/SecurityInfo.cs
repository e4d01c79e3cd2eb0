using MivaVex.SecurityManager.Business.SecurityService;
using SecurityStatusEnum = MivaVex.SecurityManager.Business.SecurityService.SecurityStatus;

namespace MivaVex.SecurityManager.Business.Activation
{
    /// <summary>
    /// Class representing information about security and license.
    /// </summary>
    public class SecurityInfo
    {
        /// <summary>
        /// Backing fields for the properties below. Only the four-argument constructor sets any of
        /// them directly.
        /// </summary>
        private string _description;
        private string _guid;
        private string _name;
        /// <summary>
        /// The SecurityStatusEnum alias keeps the type name distinct from the SecurityStatus
        /// property declared in this class.
        /// </summary>
        private SecurityStatusEnum _securityStatus;
        /// <summary>
        /// License, license status and deactivation status have no constructor parameter. They stay
        /// null or the enum's default value until set through their properties.
        /// </summary>
        private string _license;
        private LicenseStatusEnum _licenseStatus;
        private DeactivationStatusEnum _deactivationStatus;

        /// <summary>
        /// Gets or sets description.
        /// </summary>
        public string Description
        {
            get
            {
                return _description;
            }

            set
            {
                _description = value;
            }
        }

        /// <summary>
        /// Gets or sets GUID of computer.
        /// </summary>
        public string Guid
        {
            get
            {
                return _guid;
            }

            set
            {
                _guid = value;
            }
        }

        /// <summary>
        /// Gets or sets name that is get by connecting to computer.
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                _name = value;
            }
        }

        /// <summary>
        /// Gets or sets security status.
        /// </summary>
        public SecurityStatusEnum SecurityStatus
        {
            get
            {
                return _securityStatus;
            }

            set
            {
                _securityStatus = value;
            }
        }

        /// <summary>
        /// Gets or sets license.
        /// </summary>
        public string License
        {
            get
            {
                return _license;
            }

            set
            {
                _license = value;
            }
        }

        /// <summary>
        /// Gets or sets license status.
        /// </summary>
        public LicenseStatusEnum LicenseStatus
        {
            get
            {
                return _licenseStatus;
            }

            set
            {
                _licenseStatus = value;
            }
        }

        /// <summary>
        /// Gets or sets deactivation status.
        /// </summary>
        public DeactivationStatusEnum DeactivationStatus
        {
            get
            {
                return _deactivationStatus;
            }

            set
            {
                _deactivationStatus = value;
            }
        }

        /// <summary>
        /// Gets or sets the DeliveryContactId.
        /// </summary>
        public string DeliveryContactId { get; set; }

        /// <summary>
        /// Gets or sets the BillingContactId.
        /// </summary>
        public string BillingContactId { get; set; }

        /// <summary>
        /// Gets or sets the OrderRefNumber.
        /// </summary>
        public string OrderRefNumber { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        public SecurityInfo()
        {

        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public SecurityInfo(string Description, string Guid, string Name, SecurityStatusEnum SecurityStatus)
        {
            // The parameters share the property names, so the fields are assigned directly.
            // DeliveryContactId, BillingContactId and OrderRefNumber remain null after this
            // constructor.
            _description = Description;
            _guid = Guid;
            _name = Name;
            _securityStatus = SecurityStatus;
        }
    }
}
