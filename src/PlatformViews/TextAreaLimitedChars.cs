namespace ElleVel.PlatformViews
{
    class TextAreaLimitedChars : Eto.Forms.TextArea
    {
        public int MaxLength { get; set; }
        protected int _maxLength = 20;
        public TextAreaLimitedChars() : base()
        {
            TextInput += textArea_TextInput;
        }
        private void textArea_TextInput(object sender, Eto.Forms.TextInputEventArgs e)
        {
            // The limit read here is _maxLength, set by the constructor argument or 20 by default;
            // the MaxLength property is not consulted.
            if (Text.Length > _maxLength)
            {
                // Needs to be done so the user can't input more than allowed :-)
                Text = Text.Substring(0, _maxLength);
            }
        }
        public TextAreaLimitedChars(int maxLength) : this()
        {
            _maxLength = maxLength;
        }
    }
}
