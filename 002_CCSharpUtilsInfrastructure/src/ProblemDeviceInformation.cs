namespace CCSharpUtils.Infrastructure
{
    /// <summary>
    /// This class contains a problem device's information.
    /// </summary>
    public class ProblemDeviceInformation
    {
        /// <summary>
        /// Every field starts empty except ProblemCode, which defaults to the text "No Problem"
        /// instead of empty or null.
        /// </summary>
        public ProblemDeviceInformation()
        {
            InstanceID = string.Empty;
            Description = string.Empty;
            Status = string.Empty;
            ProblemCode = "No Problem";
        }

        /// <summary>
        /// Constructor of class ProblemDeviceInformation.
        /// </summary>
        /// <param name="instanceID">String. Initialize member variable instanceID.</param>
        /// <param name="description">String. Initialize member variable description.</param>
        /// <param name="status">String. Initialize member variable status.</param>
        /// <param name="problemCode">String. Initialize member variable problemCode.</param>
        public ProblemDeviceInformation(string instanceID, string description, string status, string problemCode)
        {
            InstanceID = instanceID;
            Description = description;
            Status = status;
            ProblemCode = problemCode;
        }

        /// <summary>
        /// The InstanceID of device
        /// </summary>
        public string InstanceID { get; set; }

        /// <summary>
        /// Device description
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Device status
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// The problem code of device.
        /// </summary>
        public string ProblemCode { get; set; }
    }
}
