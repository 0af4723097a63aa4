/*
 * Filters the CSV file named by the first argument down to its translatable rows and overwrites
 * that same file with them. ParseOriginal reads every kept line into a list before WriteLines
 * truncates the path, so nothing is written if reading fails.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace StripLocBamlCsv
{
    class Program
    {
        static void Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("StripLocBamlCsv V 1.00");
                Console.WriteLine("Usage: StripLocBamlCsv <csv>");
                Console.WriteLine("  <csv> CSV to strip.");
                return;
            }
            Console.WriteLine(String.Format("Stripping csv {0}", args[0]));
            IEnumerable<string> lines = null;
            try
            {
                lines = ParseOriginal(args[0]);
            }
            catch (Exception ex)
            {
                Console.WriteLine("The file could not be read:");
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
                return;
            }
            try
            {
                WriteLines(args[0], lines);
            }
            catch (Exception ex)
            {
                Console.WriteLine("The file could not be written:");
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
            }            
        }

        /// <summary>
        /// Matched case-sensitively against the last dot-separated segment of field 1.
        /// </summary>
        private static string[] _ValidTypes = { "Title", "ToolTip", "$Content", "Header", "Content", "Text" };

        static IEnumerable<string> ParseOriginal(string fileOriginal)
        {
            List<String> lineList = new List<string>();
            using (StreamReader reader = new StreamReader(fileOriginal))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    // A limit of 7 keeps any commas inside the final field in parts[6]. Lines with
                    // fewer fields are dropped.
                    String[] parts = line.Split(new Char[] { ',' }, 7);
                    if (parts.Length != 7) continue;
                    if (IsTranslatableLine(parts))
                    {
                        lineList.Add(line);
                    }
                }
            }
            // The list is fully built and the reader closed here, which matters because WriteLines
            // reopens and truncates this same file.
            return lineList;
        }
        static bool IsTranslatableLine(string[] parts)
        { 
            // Field 3 and field 4 must be "true" (any case), and field 6 must be non-empty and not
            // start with '#'. Because && binds tighter than ||, a field 1 ending in
            // ".Image.Source" is kept regardless of those checks. For example, "a:B.Content"
            // splits to {"a:B", "Content"}, and its last segment matches.
            return String.Compare(parts[3], "true", true) == 0 && String.Compare(parts[4], "true", true) == 0 && !String.IsNullOrEmpty(parts[6]) && parts[6][0] != '#'
                && _ValidTypes.Contains(parts[1].Split('.')[parts[1].Split('.').Length - 1]) || parts[1].EndsWith(".Image.Source");


        }
        static void WriteLines(string fileName, IEnumerable<String> lines)
        {
            // Only the read-only bit is removed; other attributes are kept.
            FileAttributes attributes = File.GetAttributes(fileName);
            if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                attributes = attributes & ~FileAttributes.ReadOnly;
                File.SetAttributes(fileName, attributes);
            }
            // Passing false truncates the file, and Encoding.Unicode writes UTF-16 little-endian
            // with a byte order mark.
            using (StreamWriter writer = new StreamWriter(fileName, false, Encoding.Unicode))
            {
                foreach (var line in lines)
                {
                    writer.WriteLine(line);
                }
            }
        }
    }
}
