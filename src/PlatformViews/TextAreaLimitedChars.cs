namespace ElleVel.PlatformViews
{
    class TextAreaLimitedChars : Eto.Forms.TextArea
    {
        public int MaxLength { get => _maxLength; set => _maxLength = value; }
        protected int _maxLength = 20;
        public TextAreaLimitedChars() : base()
        {
            TextInput += textArea_TextInput;
        }
        private void textArea_TextInput(object sender, Eto.Forms.TextInputEventArgs e)
        {
            // The limit read here is _maxLength, set by the constructor argument, MaxLength or 20 by
            // default.
            if (Text.Length + e.Text.Length > _maxLength)
            {
                // Needs to be done so the user can't input more than allowed :-)
                Text = Text.Substring(0, System.Math.Min(Text.Length, _maxLength));
                e.Cancel = true;
            }
        }
        public TextAreaLimitedChars(int maxLength) : this()
        {
            _maxLength = maxLength;
        }
    }
}
