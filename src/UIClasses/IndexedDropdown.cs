/*
 * An Eto drop-down that stores an integer index, set at construction and replaceable with
 * SetIndex, and read back through IIndexedControl.
 */
using Eto.Forms;

namespace ElleVel.UIClasses
{
    class IndexedDropdown:Eto.Forms.DropDown,IIndexedControl
    {
        private int _index;

        public IndexedDropdown(int index)
        {
            this._index = index;
        }

        public int GetIndex()
        {
            return this._index;
        }

        public void SetIndex(int value)
        {
            this._index = value;
        }
    }
}
