using Eto.Drawing;
using Eto.Forms;
using ElleVel.Resources;
using ElleVel.Classes;
using Rhino;
using System.Drawing.Text;
using Color = Eto.Drawing.Color;
using Rectangle = Eto.Drawing.Rectangle;

namespace ElleVel.UIClasses
{
    /// <summary>
    /// A NumericStepper that has stored an index.
    /// </summary>
    internal class IndexedStepper : NumericStepper, IIndexedControl
    {
        /// <summary>
        /// Stored index of the stepper.
        /// </summary>
        private int _index;

        /// <summary>
        /// Returns the index of this IndexedStepper instance.
        /// </summary>
        /// <returns>The instance's stored index.</returns>
        public int GetIndex()
        {
            // IIndexedControl lets handlers tell which row's stepper raised an event.
            return _index;
        }

        /// <summary>
        /// Sets the stored index with a provided value.
        /// </summary>
        /// <param name="value">The value to store for the index.</param>
        public void SetIndex(int value)
        {
            _index = value;
        }
        /// <summary>
        /// Constructor that sets the stored index as the provided value.
        /// </summary>
        /// <param name="index">The index to set for the instance.</param>
        public IndexedStepper(int index)
        {
            // Only the index is set; range and increment keep the NumericStepper defaults.
            this._index = index;
        }
    }
}
