namespace Rentetor.Tools.Inputs
{
    public partial class InputControlHelperTable
    {
        /// <summary>
        /// True when the table has at least one condition, so the AND/OR choice matters.
        /// </summary>
        private bool HasConditions => _conditions != null && _conditions.Count > 0;
    }
}
