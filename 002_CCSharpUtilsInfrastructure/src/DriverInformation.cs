namespace CCSharpUtils.Infrastructure
{
    /// <summary>
    /// This class contatin Device driver's name and version.
    /// </summary>
    public class DriverInformation
    {
        /// <summary>
        /// Constructor of class DriverInformation.
        /// </summary>
        /// <param name="driverName">String. Initialize member variable driverName.</param>
        /// <param name="version">String. Initialize member variable version.</param>
        /// <param name="publishName">String. Initialize member variable publishName.</param>
        public DriverInformation(string driverName, string version, string publishName = null)
        {
            this.DriverName = driverName;
            this.Version = version;
            this.PublishName = publishName;
        }

        /// <summary>
        /// The name of device driver.
        /// </summary>
        public string DriverName { get; private set; }

        /// <summary>
        /// The version of device driver.
        /// </summary>
        public string Version { get; private set; }

        /// <summary>
        /// The publish name of device driver.
        /// </summary>
        public string PublishName { get; private set; }

        /// <summary>
        /// Equality ignores PublishName, so two entries with the same name and version are
        /// duplicates even if their publish names differ. GetHashCode follows the same two values.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as DriverInformation;
            return other != null && this.DriverName == other.DriverName && this.Version == other.Version;
        }

        public override int GetHashCode()
        {
            return (this.DriverName, this.Version).GetHashCode();
        }

        public int CompareTo(DriverInformation other)
        {
            var nameResult = DriverName.CompareTo(other.DriverName);
            if (nameResult == 0)
            {
                // Versions are compared numerically, so "10.0" sorts after "9.5" where a string
                // comparison would put it first.
                var version1 = new System.Version(this.Version);
                return version1.CompareTo(new System.Version(other.Version));
            }
            return nameResult;
        }
    }
}
