namespace Rentetor.Tools
{
    /// <summary>
    /// A wait that can be ended early.
    /// </summary>
    public interface ISkipableYieldInstruction
    {
        void Skip();
    }
}
