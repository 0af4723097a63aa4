/*
 * Tests the StripLocBamlCsv and MergeLocBamlCsv tools end to end by calling their entry points
 * in-process on CSV files in a temporary folder. Each test builds rows from the shared prefixes,
 * writes them with Write and runs a tool through Run, which captures what the tool prints. It then
 * checks the rewritten file through ReadRewritten, or compares raw bytes to show that a file was
 * left untouched. xUnit creates a new instance for every test, so each test gets its own folder,
 * and Dispose deletes it.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using Xunit;

// The tools write to Console, which the tests redirect, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LocBamlCsvTests
{
    public class ToolTests : IDisposable
    {
        /// <summary>
        /// Each prefix holds the resource and BAML name with its comma, so a row continues with the
        /// element key and the remaining fields.
        /// </summary>
        const string Dialog = "WpfLocalize.g.resources:dialoglogin.baml,";
        const string Strings = "WpfLocalize.g.resources:stringresources.baml,";
        /// <summary>
        /// Tests use this row as the translated source, or as file content that must stay
        /// byte-for-byte unchanged.
        /// </summary>
        const string TranslatedLogin = Dialog + "btLogin:System.Windows.Controls.Button.Content,Button,True,True,,Anmelden";

        readonly string _folder = Directory.CreateTempSubdirectory("locbamlcsv").FullName;

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        /// <summary>Runs a tool's Main, as its built program does, and returns what it printed.</summary>
        static string Run(string tool, params string[] args)
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                // EntryPoint is the assembly's Main and receives args as its single parameter, so
                // each tool must be loadable by its simple name. Reflection wraps any exception
                // the tool throws in a TargetInvocationException.
                Assembly.Load(tool).EntryPoint.Invoke(null, new object[] { args });
            }
            finally
            {
                // Console.Out is swapped for the whole process. Restoring it in finally keeps
                // later tests printing normally even after a tool throws.
                Console.SetOut(console);
            }
            return output.ToString();
        }

        string Write(string name, params string[] lines)
        {
            string path = Path.Combine(_folder, name);
            // WriteAllLines writes UTF-8 without a byte order mark, so inputs never pass the BOM
            // check in ReadRewritten by accident.
            File.WriteAllLines(path, lines);
            return path;
        }

        static string[] ReadRewritten(string path)
        {
            byte[] bytes = File.ReadAllBytes(path);
            // FF FE is the UTF-16 little-endian byte order mark, so the tool must have written the
            // file with Encoding.Unicode and its preamble.
            Assert.Equal(new byte[] { 0xFF, 0xFE }, bytes[..2]);
            // Inputs are made read-only before each run, so this shows the tool cleared the
            // attribute when it rewrote the file.
            Assert.False(File.GetAttributes(path).HasFlag(FileAttributes.ReadOnly));
            return File.ReadAllLines(path, Encoding.Unicode);
        }

        [Fact]
        public void StripKeepsOnlyTranslatableRowsInPlace()
        {
            string button = Dialog + "btLogin:System.Windows.Controls.Button.Content,Button,True,True,,Login";
            string text = Strings + "Congratulations:System.String.$Content,Text,True,True,,\"Congratulations, you are logged in.\"";
            string image = Dialog + "imgLanguage:System.Windows.Controls.Image.Source,None,False,True,,Images/gb.png";
            string csv = Write("app.csv",
                button,
                Dialog + "tbUser:System.Windows.Controls.TextBox.Text,Text,True,True,,#Text;",
                text,
                Dialog + "btCancel:System.Windows.Controls.Button.Content,Button,False,True,,Cancel",
                Dialog + "btLogin:System.Windows.Controls.Button.Width,None,True,True,,75",
                image,
                "too,few,fields");
            File.SetAttributes(csv, FileAttributes.ReadOnly);

            Run("StripLocBamlCsv", csv);

            // Kept rows stay in input order. The dropped rows are the one valued #Text;, Cancel
            // with readable False, the Width row and the three-field line.
            Assert.Equal(new[] { button, text, image }, ReadRewritten(csv));
        }

        [Fact]
        public void MergeCarriesTranslationsIntoTheNewCsv()
        {
            string congratulations = Strings + "Congratulations:System.String.$Content,Text,True,True,,\"Glückwunsch, Sie sind angemeldet.\"";
            string translated = Write("de.csv", TranslatedLogin, congratulations);
            string width = Dialog + "btLogin:System.Windows.Controls.Button.Width,None,True,True,,75";
            string cancel = Dialog + "btCancel:System.Windows.Controls.Button.Content,Button,True,True,,Cancel";
            string parsed = Write("new.csv",
                Dialog + "btLogin:System.Windows.Controls.Button.Content,Button,True,True,,Login",
                width,
                Strings + "Congratulations:System.String.$Content,Text,True,True,,\"Congratulations, you are logged in.\"",
                cancel);
            File.SetAttributes(translated, FileAttributes.ReadOnly);

            string output = Run("MergeLocBamlCsv", translated, parsed);

            // The result follows new.csv's order. Login and Congratulations take their de.csv
            // values, while Width and Cancel keep their new text.
            Assert.Equal(new[] { TranslatedLogin, width, congratulations, cancel }, ReadRewritten(translated));
            // Cancel has no counterpart in de.csv, so the tool names it in its output.
            Assert.Contains("No tranlsation found for 'Cancel'.", output);
        }

        [Fact]
        public void ReadErrorStopsBeforeAnyFileIsWritten()
        {
            string translated = Write("de.csv", TranslatedLogin);
            string repeated = Write("twice.csv", TranslatedLogin, TranslatedLogin);
            string parsed = Write("new.csv", Dialog + "btLogin:System.Windows.Controls.Button.Content,Button,True,True,,Login");
            byte[] translatedBefore = File.ReadAllBytes(translated);
            byte[] repeatedBefore = File.ReadAllBytes(repeated);
            string missing = Path.Combine(_folder, "missing.csv");

            // A missing new file makes the merge fail, and the translated file must still match
            // its snapshot.
            Assert.Contains("The file could not be merged:", Run("MergeLocBamlCsv", translated, missing));
            Assert.Equal(translatedBefore, File.ReadAllBytes(translated));

            // Listing the same row twice fails while reading, before any merge or write.
            string output = Run("MergeLocBamlCsv", repeated, parsed);
            Assert.Contains("The file could not be read:", output);
            Assert.DoesNotContain("The file could not be merged:", output);
            Assert.Equal(repeatedBefore, File.ReadAllBytes(repeated));

            // For a path that does not exist, Strip reports only the read failure and never
            // attempts a write.
            output = Run("StripLocBamlCsv", missing);
            Assert.Contains("The file could not be read:", output);
            Assert.DoesNotContain("The file could not be written:", output);
        }

        [Fact]
        public void TooFewArgumentsPrintUsageAndTouchNoFile()
        {
            string csv = Write("de.csv", TranslatedLogin);
            byte[] before = File.ReadAllBytes(csv);

            // Merge needs two paths and Strip needs one. Given fewer, each prints its usage and
            // leaves the CSV as it was.
            Assert.Contains("Usage: MergeLocBamlCsv", Run("MergeLocBamlCsv", csv));
            Assert.Contains("Usage: StripLocBamlCsv", Run("StripLocBamlCsv"));

            Assert.Equal(before, File.ReadAllBytes(csv));
        }
    }
}
