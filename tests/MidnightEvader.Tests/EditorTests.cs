/*
 * Drives the level editor through TestEditor one key press at a time, then checks the outfile it
 * writes once Esc ends its loop. Each test passes a fresh temp path to TestEditor.Writing and
 * reads the file back after the editor is disposed.
 */
using System.Globalization;
using System.IO;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace MidnightEvader.Tests
{
    public class EditorTests
    {
        /// <summary>
        /// Holds the keys for one frame and releases them for the next, so each call is one press
        /// followed by one release.
        /// </summary>
        static void Press(TestEditor editor, params Keys[] keys)
        {
            editor.Step(1, keys);
            editor.Step(1);
        }

        [Fact]
        public void EditorWritesMarksAndLabelsToTheOutfile()
        {
            string path = Path.GetTempFileName();
            CultureInfo culture = CultureInfo.CurrentCulture;
            // In de-DE the decimal separator is a comma, but the first line's pattern accepts only
            // a dot, so the time in the mark must not follow the current culture. The finally
            // block restores the culture for the tests that follow.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                using (TestEditor editor = TestEditor.Writing(path))
                {
                    editor.Step(30);
                    Press(editor, Keys.Down);
                    Press(editor, Keys.Right);
                    Press(editor, Keys.Space);
                    Press(editor, Keys.I);
                    Press(editor, Keys.N);
                    Press(editor, Keys.Space);
                    Press(editor, Keys.Right);
                    Driver.RunUntilExit(editor, Keys.Escape);
                }
            }
            finally { CultureInfo.CurrentCulture = culture; }

            string[] lines = File.ReadAllLines(path);
            Assert.Equal(3, lines.Length);
            Assert.Matches(@"^\d+(\.\d+)?;t;p$", lines[0]);
            Assert.Matches(@"^# <<<<<<<<<< Default: [\d.,]+ >>>>>>>>>>$", lines[1]);
            Assert.Matches(@"^# <<<<<<<<<< IN: [\d.,]+ >>>>>>>>>>$", lines[2]);
        }

        [Fact]
        public void KeysActOncePerPressAndTheLabelTakesOnlyLetters()
        {
            string path = Path.GetTempFileName();
            using (TestEditor editor = TestEditor.Writing(path))
            {
                editor.Step(20, Keys.Down);
                editor.Step(1);
                Press(editor, Keys.Down);
                Press(editor, Keys.Space);
                Press(editor, Keys.Space);
                Press(editor, Keys.Right);
                Press(editor, Keys.Space);
                Press(editor, Keys.D1);
                // Holding A and B together for three frames must add each letter only once: the
                // expected label is AB, and the digit from D1 is left out.
                editor.Step(3, Keys.A, Keys.B);
                Press(editor, Keys.Space);
                Press(editor, Keys.C);
                Press(editor, Keys.Right);
                Driver.RunUntilExit(editor, Keys.Escape);
            }

            string[] lines = File.ReadAllLines(path);
            Assert.Equal(4, lines.Length);
            Assert.StartsWith("# <<<<<<<<<< Default: ", lines[2]);
            Assert.StartsWith("# <<<<<<<<<< AB: ", lines[3]);
        }
    }
}
