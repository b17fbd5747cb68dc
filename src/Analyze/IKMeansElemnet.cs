namespace Lanrovia.Common.Analyze
{
    /// <summary>
    /// An item K_Means can cluster: a point given element by element, and the id of the cluster it
    /// is assigned to, which K_Means rewrites on every step.
    /// </summary>
    public interface IKMeansElemnet
    {
        int ElementID { get; set; }
        int ElementCount { get; }
        double GetElement(int index);
    }
}
