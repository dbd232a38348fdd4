namespace Enterprise.Common.Threading
{
    /// <summary>
    /// A piece of work handed to an IJobExecuter.
    /// </summary>
    public delegate void Job();
}
