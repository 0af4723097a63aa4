/*
 * Carries translations from an existing CSV into a newly generated CSV with the same layout,
 * writing the result over the translated file. Main first has ParseOriginal read the translated
 * file into a map keyed by the first two comma-separated fields, holding the seventh field of each
 * row IsTranslatableLine accepts. MergeOriginalAndNew then streams the new file, swaps in the
 * mapped text for accepted rows and writes every line to the translated path. The order matters
 * because the merge truncates the translated file, so its old content must already be in the map.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;

namespace MergeLocBamlCsv
{
    class Program
    {
        // From MS documentation
        static string[] _ValidTypes = new string[] { "Title", "ToolTip", "$Content", "Header", "Content", "Text" };

        static void Main(string[] args)
        {
            // With fewer than two arguments only the usage text is printed; arguments past the
            // second are ignored.
            if(args.Length < 2)
            {
                Console.WriteLine("MergeLocBamlCsv V 1.00");
                Console.WriteLine("Usage: MergeLocBamlCsv <translated csv> <new csv>");
                Console.WriteLine("  <translated csv> CSV translated in the new language.");
                Console.WriteLine("  <new csv>        CSV generated from the current app.");
                return;
            }

            Console.WriteLine(string.Format("Merging {0} with {1}", args[0], args[1]));

            Dictionary<string, string> languageParts = null;
            try
            {
                languageParts = ParseOriginal(args[0]);
            }
            catch (Exception e)
            {
                Console.WriteLine("The file could not be read:");
                Console.WriteLine(e.Message);
                Console.WriteLine(e.StackTrace);
                return;
            }
            // This runs only when parsing succeeded, so a read failure or a duplicate key leaves
            // the translated file untouched.
            try
            {
                MergeOriginalAndNew(args[0], args[1], languageParts);
            }
            catch (Exception e)
            {
                Console.WriteLine("The file could not be merged:");
                Console.WriteLine(e.Message);
                Console.WriteLine(e.StackTrace);
            }
        }

        static Dictionary<string, string> ParseOriginal(string fileOriginal)
        {
            Dictionary<string, string> relation = new Dictionary<string, string>();
            using(StreamReader reader = new StreamReader(fileOriginal))
            {
                string line;
                while((line = reader.ReadLine()) != null)
                {
                    // A limit of 7 keeps any further commas inside the seventh field, so
                    // "a,b,c,d,e,f,g,h" yields "g,h" as the text; rows with fewer than seven
                    // fields are skipped.
                    string[] parts = line.Split(new char[] { ',' }, 7);
                    if (parts.Length == 7)
                    {
                        if (IsTranslatableLine(parts))
                        {
                            // Add throws on a repeated key, which ends the run in Main's catch
                            // before anything is merged.
                            relation.Add(parts[0] + "," + parts[1], parts[6]);
                        }
                    }
                }
            }
            return relation;
        }

        private static bool IsTranslatableLine(string[] parts)
        {
            string[] keyParts = parts[1].Split(new char[] { '.' });
            string lastPart = keyParts[keyParts.Length - 1];
            // Because && binds tighter than ||, a key ending in ".Image.Source" is accepted
            // whatever its other fields hold. Any other row needs fields 4 and 5 to read true,
            // ignoring case, and non-empty text that does not start with '#'. The last
            // dot-separated part of its key must also appear in _ValidTypes.
            return string.Compare(parts[3], "true", true) == 0 // comment visible
                && string.Compare(parts[4], "true", true) == 0 // modifiable
                && !string.IsNullOrEmpty(parts[6])  // text present
                && parts[6][0] != '#'               // not comment line
                && _ValidTypes.Contains(lastPart)              // valid itenfication for translation
                // special case: images
                ||  parts[1].EndsWith(".Image.Source");
        }

        /// <summary>
        /// Overwrites fileTranslated with a copy of fileNew where translatable entries take their
        /// text from languageParts; every other line is copied unchanged.
        /// </summary>
        static void MergeOriginalAndNew(string fileTranslated, string fileNew, Dictionary<string, string> languageParts)
        {
            // readonly?
            FileAttributes att =  File.GetAttributes(fileTranslated);
            // The read-only flag is cleared so that the writer below can truncate and rewrite the
            // file.
            if((att & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                 att -= FileAttributes.ReadOnly;
                 File.SetAttributes(fileTranslated, att);
            }

            // The new file is opened first, so a missing one leaves the translated file as it was;
            // opening that with append false truncates it, so its old content survives only in languageParts.
            using (StreamReader newFile = new StreamReader(fileNew))
            {
                using (StreamWriter translatedFile = new StreamWriter(fileTranslated, false, System.Text.Encoding.Unicode))
                {
                    string line;
                    while ((line = newFile.ReadLine()) != null)
                    {
                        string[] parts = line.Split(new char[] { ',' }, 7);
                        if (parts.Length == 7) 
                        {
                            if (IsTranslatableLine(parts))
                            {
                                string newValue;
                                if (languageParts.TryGetValue(parts[0] + "," + parts[1], out newValue))
                                {
                                    parts[6] = newValue;
                                    // Rejoining with commas rebuilds the row with only its text
                                    // field replaced.
                                    line = string.Join(",", parts);
                                }
                                else
                                {
                                    // The row is still written, keeping the new file's own text.
                                    Console.WriteLine(string.Format("No tranlsation found for '{0}'.", parts[6]));
                                }
                            }
                        }
                        translatedFile.WriteLine(line);
                    }
                }
            }
        }
    }
}
