namespace Lanrovia.Common.Analyze
{
    /// <summary>Receives the progress of a long computation such as the Jacobi method.</summary>
    public delegate void ComputeEventHandler(object sender, ComputeEventArg e);
}
