namespace Rentetor.Tools.Navigation.Internal
{
    /// <summary>
    /// Group that receives the context messages of its own life: select, deselect, update, submit,
    /// cancel, suspend, resume, push and pop.
    /// </summary>
    public interface INavigableGroupHandler : INavigableGroup,
        INavigableSelect, INavigableDeselect, INavigableUpdate,
        INavigableSubmit, INavigableCancel,
        INavigableSuspend, INavigableResume,
        INavigableGroupPush, INavigableGroupPop
    {
    }
}
