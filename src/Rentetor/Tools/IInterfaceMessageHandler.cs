namespace Rentetor.Tools
{
    /// <summary>
    /// Marks the components that InterfaceMessage sends its messages to.
    /// </summary>
    public interface IInterfaceMessageHandler
    {
    }
}
