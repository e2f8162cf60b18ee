namespace MiteVo.DRABETRO.DriverClient
{
    /// <summary>
    /// Carries a progress value for photo upload; starts at 0.
    /// </summary>
    public class ProgressEventArgs
    {
        public ProgressEventArgs()
        {
            this.Value = 0;
        }

        public int Value { get; set; }
    }

}
