using Eto.Drawing;
using Eto.Forms;
using ElleVel.Resources;
using ElleVel.Classes;
using Rhino;
using System;
using System.Drawing.Text;
using Color = Eto.Drawing.Color;
using Rectangle = Eto.Drawing.Rectangle;

namespace ElleVel.UIClasses
{
    /// <summary>
    /// A NumericMaskedTextBox that has stored an index and applies a minimum/maximum value check for its text value.
    /// </summary>
    internal partial class IndexedCountNumberBox : NumericMaskedTextBox<int>, IIndexedControl
    {
        /// <summary>
        /// Stored index of the textbox.
        /// </summary>
        private int _index;

        /// <summary>
        /// Minimum value of the textbox.
        /// </summary>
        private int _min;

        /// <summary>
        /// Maximum value of the textbox.
        /// </summary>
        private int _max;

        /// <summary>
        /// Setting Min or Max does not re-clamp the current value; it takes effect on the next
        /// check.
        /// </summary>
        public int Min
        {
            get { return _min; }
            set { _min = value; }
        }

        public int Max
        {
            get { return _max; }
            set { _max = value; }
        }

        /// <summary>
        /// Returns the index of this IndexedCountNumberBox instance.
        /// </summary>
        /// <returns>The instance's stored index.</returns>
        public int GetIndex()
        {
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
        /// Constructor that sets the stored index as the provided value along with default min and max values.
        /// </summary>
        /// <param name="index">The index to set for the instance.</param>
        public IndexedCountNumberBox(int index) : this()
        {
            // Defaults allow any non-negative count: min 0, max int.MaxValue.
            this._index = index;
            this._min = 0;
            this._max = int.MaxValue;
        }

        /// <summary>
        /// Constructor that sets the stored index and min/max values with the provided values.
        /// </summary>
        /// <param name="index">The index to set for the instance.</param>
        /// <param name="min">The minimum value to set for the instance.</param>
        /// <param name="max">The maximum value to set for the instance.</param>
        public IndexedCountNumberBox(int index, int min, int max) : this()
        {
            // No check that min <= max; if min > max, low values end up at min and high values at
            // max.
            this._index = index;
            this._min = min;
            this._max = max;
        }

        /// <summary>
        /// Clamps Value into [_min, _max]; with defaults 0 and int.MaxValue only negatives are
        /// raised, e.g. -5 becomes 0. It has no caller in this file, so it only runs where another
        /// part of the partial class attaches it.
        /// </summary>
        private void CheckForMinMaxValue(object sender, System.EventArgs e)
        {
            if (this.Value < this._min)
            {
                this.Value = this._min;
            }
            else if (this.Value > this._max)
            {
                this.Value = this._max;
            }

            // Strips leading zeros so "007" shows as "7"; a value of exactly 0 becomes an empty
            // string.
            this.Text = this.Text.TrimStart('0');
        }
    }
}
