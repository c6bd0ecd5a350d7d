namespace ElleVel.UIClasses
{
    internal partial class IndexedCountNumberBox
    {
        /// <summary>
        /// Checks the value against the minimum and maximum when the box loses focus.
        /// </summary>
        public IndexedCountNumberBox()
        {
            this.LostFocus += CheckForMinMaxValue;
        }
    }
}
