/*
 * Colours source text in a RichTextBox by scanning characters and setting the colour of each
 * token's selection. ProcessRange resets a span to ForeColor, then walks it left to right, picking
 * out comments up to end of line, quoted strings, keywords and numbers. ColourRange applies each
 * colour by selecting the span, and the user's selection is restored afterwards. OnTextChanged
 * reruns the scan for the edited line, and ProcessAllLines runs it over the whole text. The
 * fColouring flag makes any call arriving during a scan return at once.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace SolteRia
{
    /// <summary>
    /// Only holds the settings and the text box as nested types.
    /// </summary>
    public class SyntaxHighlighter
    {
        /// <summary>
        /// What is coloured and how
        /// </summary>
        public class SyntaxSettings
        {
            /// <summary>
            /// Matched as whole words, case-sensitively, through List.Contains.
            /// </summary>
            public List<string> Keywords = new List<string>();
            /// <summary>
            /// A prefix matched ordinally at any position, not only at line start; an empty string
            /// turns comment matching off.
            /// </summary>
            public string Comment = "#";
            public char StringDef = '"';
            public Color KeywordColor = Color.Blue;
            public Color CommentColor = Color.Green;
            public Color StringColor = Color.Gray;
            /// <summary>
            /// Used for any token that parses as a number, including decimals such as 3.5.
            /// </summary>
            public Color IntegerColor = Color.Red;
            /// <summary>
            /// All three flags start off, so by default only keywords are coloured.
            /// </summary>
            public bool EnableComments = false;
            public bool EnableStrings = false;
            public bool EnableIntegers = false;
        }

        /// <summary>
        /// RichTextBox that colours keywords, numbers, strings and comments
        /// </summary>
        public class SyntaxRichTextBox : RichTextBox
        {
            private readonly SyntaxSettings settings = new SyntaxSettings();
            private bool fColouring = false;

            public SyntaxSettings Settings
            {
                get { return settings; }
            }

            /// <summary>
            /// Colours the whole text
            /// </summary>
            public void ProcessAllLines()
            {
                ProcessRange(0, TextLength);
            }

            protected override void OnTextChanged(EventArgs e)
            {
                base.OnTextChanged(e);

                // Text changes made while the control lacks focus are not recoloured here;
                // ProcessAllLines covers them.
                if (fColouring || !Focused)
                    return;

                // Colour again the line being edited
                int Line = GetLineFromCharIndex(SelectionStart);
                // A result below zero means the line index is invalid.
                int Start = GetFirstCharIndexFromLine(Line);
                if (Start < 0)
                    return;
                // The range stops before the newline, or at the end of the text on the last line.
                int End = Text.IndexOf('\n', Start);
                ProcessRange(Start, (End < 0 ? TextLength : End) - Start);
            }

            private void ProcessRange(int Start, int Length)
            {
                if (fColouring)
                    return;

                fColouring = true;
                int SelStart = SelectionStart;
                int SelLength = SelectionLength;

                // Resetting the span first removes colours left on words that no longer match.
                ColourRange(Start, Length, ForeColor);

                string Code = Text;
                int End = Start + Length;
                int i = Start;
                while (i < End)
                {
                    char C = Code[i];
                    // Comments are tested first, so a string delimiter inside a comment keeps the
                    // comment colour.
                    if (settings.EnableComments && settings.Comment.Length > 0 && string.CompareOrdinal(Code, i, settings.Comment, 0, settings.Comment.Length) == 0)
                    {
                        int Eol = Code.IndexOf('\n', i);
                        // A comment is clamped to the range end, so the scan never colours past
                        // the span it was given.
                        if (Eol < 0 || Eol > End)
                            Eol = End;
                        ColourRange(i, Eol - i, settings.CommentColor);
                        i = Eol;
                    }
                    else if (settings.EnableStrings && C == settings.StringDef)
                    {
                        int Close = Code.IndexOf(settings.StringDef, i + 1);
                        int Eol = Code.IndexOf('\n', i);
                        if (Eol < 0 || Eol > End)
                            Eol = End;
                        // A closed string includes its closing delimiter, and an unclosed one runs
                        // to end of line. For text a "bc" d with i = 2, Close = 5 gives StrEnd =
                        // 6, colouring the four characters "bc" with their quotes. No escape is
                        // recognised.
                        int StrEnd = (Close < 0 || Close > Eol) ? Eol : Close + 1;
                        ColourRange(i, StrEnd - i, settings.StringColor);
                        i = StrEnd;
                    }
                    else if (char.IsLetterOrDigit(C) || C == '_')
                    {
                        int WordEnd = i;
                        // Dots stay inside a word so that 1.5 is one token; trailing dots are
                        // trimmed next, so "end." still matches keyword end.
                        while (WordEnd < End && (char.IsLetterOrDigit(Code[WordEnd]) || Code[WordEnd] == '_' || Code[WordEnd] == '.'))
                            WordEnd++;
                        string Word = Code.Substring(i, WordEnd - i).TrimEnd('.');
                        double Number;

                        if (settings.Keywords.Contains(Word))
                            ColourRange(i, Word.Length, settings.KeywordColor);
                        else if (settings.EnableIntegers && char.IsDigit(C) && double.TryParse(Word, NumberStyles.Float, CultureInfo.InvariantCulture, out Number))
                            ColourRange(i, Word.Length, settings.IntegerColor);
                        // The scan skips the whole token, trailing dots included.
                        i = WordEnd;
                    }
                    else
                        i++;
                }

                // Restores the caret and selection the user had before the spans were selected.
                Select(SelStart, SelLength);
                fColouring = false;
            }

            private void ColourRange(int Start, int Length, Color Colour)
            {
                // Empty spans are skipped, since selecting them would only move the caret.
                if (Length <= 0)
                    return;
                Select(Start, Length);
                SelectionColor = Colour;
            }
        }
    }
}
