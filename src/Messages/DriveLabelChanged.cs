namespace MainApp.Messages
{
    /// <summary>
    /// The shell reports that the drive at this mount point was renamed or had media inserted.
    /// </summary>
    class DriveLabelChanged
    {
        public DriveLabelChanged(string mountPoint)
        {
            this.MountPoint = mountPoint;
        }

        public string MountPoint { get; }
    }
}
