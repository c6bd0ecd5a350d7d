using Eto.Forms;
using Eto.Drawing;

namespace ElleVel.UIClasses
{
    internal class TextAreaLimitedChars : TextArea
    {
        /// <summary>
        /// A lower limit trims existing text only on the next typed input.
        /// </summary>
        public int MaxLength {
            get { return _maxLength; }
            set { _maxLength = value; }
        }

        protected int _maxLength = 20;

        public TextAreaLimitedChars()
        {
            this.TextInput += TextAreaLimitedChars_TextInput;
        }

        private void TextAreaLimitedChars_TextInput(object sender, TextInputEventArgs e)
        {
            // Keeps the first _maxLength characters and refuses input, typed or pasted, that would
            // go past them; a negative limit makes Substring throw.
            if (this.Text.Length + e.Text.Length > _maxLength)
            {
                this.Text = this.Text.Substring(0, System.Math.Min(this.Text.Length, _maxLength));
                e.Cancel = true;
            }
        }

        /// <summary>
        /// this() attaches the input handler first.
        /// </summary>
        public TextAreaLimitedChars(int maxLength) : this()
        {
            this._maxLength = maxLength;
        }
    }
}
